/*
 * Shows the line items of one bill by asking the branch for a mobile report and binding the rows
 * to a list. The constructor stores the bill summary and recolours the navigation bar. Each time
 * the page appears, GetRapor requests the report with the bill's ID and branch, maps the rows into
 * display models and fills lstData. The toolbar button closes the page as a modal.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Valbeno.MobileApp.Services;
using Valbeno.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IZIAdisyonDetayPage : ContentPage
    {
        public IziAyrintiModel Adisyon { get; set; }
        ApiServices _apiServices = new ApiServices();

        public IZIAdisyonDetayPage(IziAyrintiModel adisyon)
        {
            InitializeComponent();
            // The main page must be a NavigationPage; otherwise the cast yields null and the next
            // line throws.
            var navigationPage = Application.Current.MainPage as NavigationPage;
            navigationPage.BarBackgroundColor = Color.FromHex("#003366");
            this.Adisyon = adisyon;
        }

        /// <summary>
        /// Runs on every appearance, so the report is fetched again each time the page returns to
        /// view.
        /// </summary>
        protected override async void OnAppearing()
        {
            await GetRapor();
        }

        async Task<bool> GetRapor()
        {

            // The loading dialog closes when the using block ends, after either success or the
            // error alert.
            using (UserDialogs.Instance.Loading("Şubeden Rapor Bekleniyor..."))
            {
                try
                {
                    var sonuc = await _apiServices.GetMobileReportResult<List<SubeIZIDetayModel>>(new CreateRequestWAModel()
                    {
                        MobileReportId = 10,
                        Parameters = this.Adisyon.ADISYON_ID,
                        SubeId = this.Adisyon.SubeId
                    });

                    // Copies seven fields from each report row into the display model bound to the
                    // list.
                    var itemSource = sonuc.Select(x => new IziAdisyonAyrintiModel()
                    {
                        ACIKLAMA = x.ACIKLAMA,
                        ADET = x.ADET,
                        FIYAT = x.FIYAT,
                        IZI_DURUM = x.IZI_DURUM,
                        PERSONEL = x.PERSONEL,
                        TARIH = x.TARIH,
                        URUN_ADI = x.URUN_ADI,
                    }).ToList();

                    lstData.ItemsSource = itemSource;
                }
                catch (Exception ex)
                {
                    // Any failure, including a network or mapping error, shows the full exception
                    // text.
                    await DisplayAlert("HATA", ex.ToString(), "Tamam");
                }
            }
            // The result is true whether or not the request succeeded.
            return true;
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
