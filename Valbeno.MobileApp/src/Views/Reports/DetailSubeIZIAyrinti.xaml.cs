/*
 * Shows a list of IziAyrintiModel rows; callers pass the rows to Bind, which makes them the XAML
 * list's source.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailSubeIZIAyrinti : ContentView
    {

        public DetailSubeIZIAyrinti()
        {
            InitializeComponent();
        }


        public void Bind(List<IziAyrintiModel> data)
        {
            // Replaces any rows bound earlier; the list shows the caller's own list object.
            lstAyrinti.ItemsSource = data;
        }
    }
}
