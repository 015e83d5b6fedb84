/*
 * Shows a branch performance report for a date range, with a picker for switching branch and
 * buttons for requerying. GetSubePerformansDetay does the fetch for every trigger: the page
 * appearing, a new branch being picked, the query button and both date buttons. It takes the
 * report id and branch id from _model and the range from Settings, then binds the one result list
 * to two list views. The constructor that takes a model is what supplies the report and branch the
 * fetch needs.
 */
using Acr.UserDialogs;
using Valbeno.MobileApp.Helpers;
using Valbeno.MobileApp.Services;
using Valbeno.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailSubePerformans : ContentPage
    {
        ApiServices _apiServices = new ApiServices();
        SubeDetayPageModel _model = new SubeDetayPageModel();
        List<SubePerformansModel> data = new List<SubePerformansModel>();

        public DetailSubePerformans()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            // Runs on every appearance, so the report is fetched again before the picker is
            // refilled.
            await GetSubePerformansDetay();
            try
            {
                var firmaBilgileri = await _apiServices.GetFirmaBilgileri();
                // Only branches flagged online can be chosen.
                SubePicker.ItemsSource = firmaBilgileri.Subeler.Where(x => x.Online == true).ToList();
                SubePicker.ItemDisplayBinding = new Binding("SubeAdi");
            }
            catch (Exception ex)
            {
                await DisplayAlert("HATA", ex.ToString(), "Tamam");
            }
        }
        public DetailSubePerformans(SubeDetayPageModel model)
        {
            InitializeComponent();
            _model = model;
            this.Title = model.SubeHasilatModel.SubeAdi.ToUpper();
            lblRaporBaslik.Text = model.ReportModel.Title.ToUpper();
        }
        private async Task<bool> GetSubePerformansDetay()
        {
            // The loading dialog is disposed when the block exits, whether the request succeeded
            // or failed.
            using (UserDialogs.Instance.Loading("Şubeden Rapor Bekleniyor..."))
            {
                try
                {
                    var startDate = Settings.FilterStart;
                    var endDate = Settings.FilterEnd;
                    data = await _apiServices.GetMobileReportResult<List<SubePerformansModel>>(new CreateRequestWAModel
                    {
                        MobileReportId = _model.ReportModel.Id,
                        Parameters = $"{startDate.Date.ToString("yyyy-MM-dd 00:00:00")}|{endDate.Date.ToString("yyyy-MM-dd 23:59:59")}",
                        SubeId = _model.SubeHasilatModel.SubeId,
                    });
                    lblHeader.Text = "DEĞERLER";
                    lblHeaderYeni.Text = "ORANLAR";
                    // The same list feeds both views; one shows the values and the other the
                    // ratios.
                    lstData.ItemsSource = data;
                    lstDataYeni.ItemsSource = data;
                }
                catch (Exception ex)
                {
                    await DisplayAlert("HATA", ex.ToString(), "Tamam"); ;
                }
            }
            // The result is true whether or not the request succeeded.
            return true;
        }

        private async void SubePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selected = (Picker)sender;
            SubeHasilatModel subeHasilatModel = selected.SelectedItem as SubeHasilatModel;
            // Replacing ItemsSource on a later appearance clears the selection with no item.
            if (subeHasilatModel == null)
                return;
            // Later fetches send this branch id.
            _model.SubeHasilatModel.SubeId = subeHasilatModel.SubeId;
            this.Title = subeHasilatModel.SubeAdi.ToUpper();
            await GetSubePerformansDetay();
        }

        private async void BtnSorgula_Clicked(object sender, EventArgs e)
        {
            await GetSubePerformansDetay();
        }
        private async void BtnDun_Clicked(object sender, EventArgs e)
        {
            DateFilter.Dun();
            // The fetch reads the filter dates again from Settings after the date filter call.
            await GetSubePerformansDetay();
        }
        private async void BtnBugun_Clicked(object sender, EventArgs e)
        {
            DateFilter.Bugun();
            await GetSubePerformansDetay();
        }
    }
}
