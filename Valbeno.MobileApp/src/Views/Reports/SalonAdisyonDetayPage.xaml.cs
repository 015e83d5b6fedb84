/*
 * Shows the detail of the AdisyonDetay passed to the constructor. Each time the page appears, it
 * sends a report request through ApiServices, maps the returned rows into SubeSalonDetayUrunModel
 * items, fills the header labels and the total, and binds the list. A loading dialog covers the
 * whole request, and any exception is shown as an alert.
 */
using Acr.UserDialogs;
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
    public partial class SalonAdisyonDetayPage : ContentPage
    {
        public AdisyonDetay Adisyon { get; set; }
        public List<SubeSalonDetayUrunModel> Urunler { get; set; }

        ApiServices _apiServices = new ApiServices();

        public SalonAdisyonDetayPage(AdisyonDetay adisyon)
        {
            InitializeComponent();
            // The cast assumes MainPage is a NavigationPage; otherwise navbar is null and the next
            // line throws.
            var navbar = Application.Current.MainPage as NavigationPage;
            navbar.BarBackgroundColor = Color.FromHex("#003366");

            Adisyon = adisyon;
        }

        /// <summary>
        /// Runs on every appearance, so the report is requested again whenever the page is shown.
        /// </summary>
        protected override async void OnAppearing()
        {
            await GetSubeSalonDetayRapor();
        }

        private async Task<bool> GetSubeSalonDetayRapor()
        {
            // The loading dialog is disposed only when this block ends, so it stays up until an
            // error alert is dismissed.
            using (UserDialogs.Instance.Loading("Şubeden Rapor Bekleniyor..."))
            {
                try
                {
                    var requestModel = new CreateRequestWAModel
                    {
                        MobileReportId = 5,
                        Parameters = Adisyon.AdisyonId,
                        SubeId = Convert.ToInt32(Adisyon.SubeId)
                    };
                    var sonuc = await _apiServices.GetMobileReportResult<List<SubeSalonDetayModel>>(requestModel);

                    Urunler = sonuc.Select(x => new SubeSalonDetayUrunModel
                    {
                        UrunAdi = x.URUN_ADI,
                        ToplamAdet = x.TOPLAM_ADET,
                        ToplamFiyat = x.TOPLAM_FIYAT,
                        Ikram = x.IKRAM
                    }).ToList();

                    lblAcilisZamani.Text = string.Format("{0}", Adisyon.AcilisZamani);
                    Title = string.Format("{0}", Adisyon.AdisyonAd);
                    lblPersonel.Text = string.Format("{0}", Adisyon.Personel);
                    lblMusteri.Text = string.Format("{0}", Adisyon.Oturan);
                    // With ToplamFiyat values 1000 and 234.5, the label reads "1,234.50 ₺" under
                    // an en-US culture.
                    lblToplamFiyat.Text = string.Format("{0:n} ₺", Urunler.Sum(x => x.ToplamFiyat));

                    lstData.ItemsSource = Urunler;
                }
                catch (Exception ex)
                {
                    await DisplayAlert("HATA", ex.ToString(), "Tamam");
                }
            }
            // Returns true whether or not the request succeeded.
            return true;
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
