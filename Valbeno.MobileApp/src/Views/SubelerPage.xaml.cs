using Acr.UserDialogs;
using Valbeno.MobileApp.Lib;
using Valbeno.MobileApp.Services;
using Valbeno.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubelerPage : ContentPage, IValbenoPage
    {
        readonly ApiServices _apiServices = new ApiServices();

        public SubelerPage()
        {
            InitializeComponent();
        }
        private async Task<bool> GetSubeler()
        {
            // Disposing the loading dialog hides it, even when the call throws.
            using (UserDialogs.Instance.Loading("Şubeler Yükleniyor..."))
            {
                try
                {
                    var data = await _apiServices.GetFirmaBilgileri();
                    lstSubeler.ItemsSource = data.Subeler;
                    FirmaAdi.Text = data.FirmaAdi.ToUpper();
                    // A null ToplamHasilat is shown as 0.
                    HasilatBilgi.Text = $"{data.Subeler.Count} Şube - {data.ToplamHasilat ?? 0:n} ₺";
                    return true;
                }
                catch (Exception ex)
                {
                    await DisplayAlert("HATA", ex.ToString(), "Tamam");
                    return false;
                }
            }
        }


        private async void LstSubeler_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is SubeHasilatModel selSube))
            {
                return;
            }

            if (!selSube.Online)
            {
                await DisplayAlert("ŞUBE KAPALI", "Şube kapalı olduğundan gerçek zamanlı rapor sorgulaması yapılamaz!", "Tamam");
            }
            else
            {
                await Navigation.PushModalAsync(new SubeDetayPage(selSube));
            }
            // Clearing the selection lets the same branch be chosen again, after the modal closes
            // or after the alert.
            lstSubeler.SelectedItem = null;

        }

        /// <summary>
        /// Also wired to the YENİLE button's Clicked event; EndRefresh then only clears the pull
        /// spinner if one is showing. GetSubeler shows its own failure, so EndRefresh always runs.
        /// </summary>
        private async void LstSubeler_Refreshing(object sender, EventArgs e)
        {
            await GetSubeler();
            lstSubeler.EndRefresh();

        }

        public async void InitPage() {
            await GetSubeler();
        }
    }
}
