/*
 * Shows IziOzetModel items in a compiled-XAML content view; callers create it, then pass the data
 * through Bind.
 */
using System.Collections.Generic;
using Valbeno.MobileApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views.Reports
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetailSubeIZIOzet : ContentView
	{
        
        public DetailSubeIZIOzet ()
		{
			InitializeComponent ();
		}

        public void Bind(List<IziOzetModel> data)
        {
            // A plain List sends no change notices, so later edits need another Bind call.
            lstOzet.ItemsSource = data;
        }
    }
}
