/*
 * Lists the firms the user has rights to and lets them pick one. GetFirmalar fetches the list from
 * ApiServices under a loading dialog and binds it to lstFirmalar; InitPage and pull-to-refresh
 * both call it. Picking an item stores its FirmaId in Settings and swaps the app's main page for a
 * RootPage wrapped in a NavigationPage.
 */
using Acr.UserDialogs;
using Valbeno.MobileApp.Helpers;
using Valbeno.MobileApp.Models;
using Valbeno.MobileApp.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirmalarPage : ContentPage, Lib.IValbenoPage
    {
        ApiServices _apiServices = new ApiServices();
        public FirmalarPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true after binding the fetched list and false after showing the exception text
        /// in an alert; the loading dialog closes when the using block exits either way.
        /// </summary>
        async Task<bool> GetFirmalar()
        {
            using (UserDialogs.Instance.Loading("Firmalar Yükleniyor..."))
            {
                try
                {
                    List<UserFirmaYetkiViewModel> firmalar = await _apiServices.GetYetkiliFirmalar();
                    lstFirmalar.ItemsSource = firmalar;
                    return true;
                }
                catch (Exception ex)
                {
                    await DisplayAlert("HATA", ex.ToString(), "Tamam");
                    return false;
                }
            }
        }

        private void lstFirmalar_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection at the end raises this handler again with null, which this
            // check ignores.
            if (e.SelectedItem == null)
            {
                return;
            }

            UserFirmaYetkiViewModel FirmaYetki = e.SelectedItem as UserFirmaYetkiViewModel;

            Settings.FirmaId = FirmaYetki.FirmaId;
             
            RootPage rootPage = new RootPage();
            // Replacing MainPage drops this page from the navigation stack.
            Application.Current.MainPage = new NavigationPage(rootPage);
            lstFirmalar.SelectedItem = null;
        }

        private async void lstFirmalar_Refreshing(object sender, EventArgs e)
        {
            await GetFirmalar();
            // EndRefresh runs only after the reload finishes; a failed reload is shown as an alert
            // first.
            lstFirmalar.EndRefresh();
        }

        public async void InitPage()
        {
            await GetFirmalar();
        }
    }
}
