/*
 * Sets up the app's master-detail shell. The constructor opens SubelerPage in a navigation stack.
 * Picking an entry in MasterPage's list builds that entry's page from its type, wraps it in a new
 * navigation stack as the detail and closes the menu. Each new detail page gets its title before
 * InitPage is called on it, and the bar colors are set again each time because every switch
 * creates a fresh NavigationPage.
 */
using Valbeno.MobileApp.Lib;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPage : MasterDetailPage
    {
        public RootPage()
        {
            InitializeComponent();
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;

            var page = new SubelerPage();

            page.Title = "ŞUBELER";
            Detail = new NavigationPage(page);
            IsPresented = false;
            page.InitPage();

            var navigationPage = Detail as NavigationPage;
            navigationPage.BarBackgroundColor = Color.FromHex("#003366");
            navigationPage.BarTextColor = Color.White;
            navigationPage.IconImageSource = ImageSource.FromResource("Valbeno.MobileApp.Images.Hamburger.png");
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as RootPageMenuItem;
            if (item == null)
                return;

            // TargetType needs a public parameterless constructor, and the created page must
            // implement IValbenoPage for the cast below.
            var page = (Page)Activator.CreateInstance(item.TargetType);
            page.Title = item.Title;

            Detail = new NavigationPage(page);
            IsPresented = false;
            ((IValbenoPage)page).InitPage();

            // Clearing the selection lets the same entry be picked again; the null-selection event
            // this raises is ignored by the check above.
            MasterPage.ListView.SelectedItem = null;

            var navigationPage = Detail as NavigationPage;
            navigationPage.BarBackgroundColor = Color.FromHex("#003366");
            navigationPage.BarTextColor = Color.White;
        }

        public void NavigateTo(ContentPage TargetPage)
        {
            // Unlike the menu path, the page becomes the detail directly, with no NavigationPage
            // around it.
            Detail = TargetPage;
            this.Title = TargetPage.Title;
            IsPresented = false;
        }
    }
}
