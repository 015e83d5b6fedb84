/*
 * A page that fetches one branch's revenue report for the date range in the saved filter settings
 * and groups its rows by time range with a running total. The report loads on each appearance, on
 * the query and date buttons, and when a branch is picked; every load reads the report id and
 * branch id from the shared page model. The branch picker is filled with online branches after the
 * first report load on each appearance, and picking one writes its id back into the model before
 * reloading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Valbeno.MobileApp.Services;
using Valbeno.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailSubeSaatlikHasilat : ContentPage
    {
        private ApiServices _apiServices = new ApiServices();
        /// <summary>
        /// The second constructor replaces this default; the report load reads ReportModel and
        /// SubeHasilatModel from it.
        /// </summary>
        private SubeDetayPageModel _model = new SubeDetayPageModel();

        public DetailSubeSaatlikHasilat()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // The report loads before the picker is filled, and its own errors are shown by its
            // own catch.
            await GetSubeSaatlikHasilatDetay();
            try
            {
                var values = await _apiServices.GetFirmaBilgileri();
                SubePicker.ItemsSource = values.Subeler.Where(x => x.Online).ToList();
                SubePicker.ItemDisplayBinding = new Binding("SubeAdi");
            }
            catch (Exception ex)
            {
                await DisplayAlert("HATA", ex.ToString(), "Tamam");
            }
        }

        public DetailSubeSaatlikHasilat(SubeDetayPageModel model)
        {
            InitializeComponent();
            _model = model;
            // The branch name and report title must be set on the passed model, or the constructor
            // throws.
            this.Title = model.SubeHasilatModel.SubeAdi.ToUpper();
            lblRaporBaslik.Text = model.ReportModel.Title.ToUpper();
        }

        async Task<bool> GetSubeSaatlikHasilatDetay()
        {
            // The loading dialog is disposed when this block ends, including after a caught error.
            using (UserDialogs.Instance.Loading("Şubeden Rapor Bekleniyor...", null, null, true))
            {
                try
                {
                    var start = Helpers.Settings.FilterStart;
                    var end = Helpers.Settings.FilterEnd;

                    var data = new List<SubeHasilatSaatlikMobilModel>();

                    // The parameter string is the start date at 00:00:00 and the end date at
                    // 23:59:59, in yyyy-MM-dd format and joined by a pipe.
                    var values = await _apiServices.GetMobileReportResult<List<SubeHasilatSaatlikModel>>(new CreateRequestWAModel()
                    {
                        MobileReportId = _model.ReportModel.Id,
                        Parameters = string.Format("{0}|{1}", start.Date.ToString("yyyy-MM-dd 00:00:00"), end.Date.ToString("yyyy-MM-dd 23:59:59")),
                        SubeId = _model.SubeHasilatModel.SubeId
                    });

                    // ORDER records the position at which each range was first seen.
                    int order = 0;

                    decimal ara_toplam = 0;
                    // ara_toplam runs over all rows in day and hour order. For rows A=10, B=5,
                    // A=3, range A ends with TOPLAM 13 and ARA_TOPLAM 18, and range B with TOPLAM
                    // 5 and ARA_TOPLAM 15.
                    foreach (var item in values.OrderBy(x => x.GUN).ThenBy(x => x.SAAT).ToList())
                    {
                        ara_toplam += item.TOPLAM;
                        if (!data.Any(x => x.ARALIK == item.ARALIK))
                        {
                            data.Add(new SubeHasilatSaatlikMobilModel
                            {
                                ARALIK = item.ARALIK,
                                ORDER = order,
                                TOPLAM = item.TOPLAM,
                                ARA_TOPLAM = ara_toplam
                            });
                            order++;
                        }
                        else
                        {
                            var model = data.FirstOrDefault(x => x.ARALIK == item.ARALIK);
                            model.TOPLAM += item.TOPLAM;
                            model.ARA_TOPLAM = ara_toplam;
                        }
                    }

                    lstData.ItemsSource = data;
                    // This shows the sum of every row, formatted with the current culture.
                    lblToplam.Text = string.Format("{0:n} ₺", ara_toplam);
                }
                catch (Exception ex)
                {
                    await DisplayAlert("HATA", ex.ToString(), "Tamam");
                }
            }
            // It returns true even when the load failed.
            return true;
        }

        private async void BtnSorgula_Clicked(object sender, EventArgs e)
        {
            await GetSubeSaatlikHasilatDetay();
        }

        private async void BtnDun_Clicked(object sender, EventArgs e)
        {
            DateFilter.Dun();
            await GetSubeSaatlikHasilatDetay();
        }

        private async void BtnBugun_Clicked(object sender, EventArgs e)
        {
            DateFilter.Bugun();
            await GetSubeSaatlikHasilatDetay();
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            SubePicker.Focus();
        }

        private async void SubePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            var subeModel = picker.SelectedItem as SubeHasilatModel;
            // Replacing ItemsSource on a later appearance clears the selection with no item.
            if (subeModel == null)
                return;
            // This changes the shared model, so later loads from any button use the chosen branch.
            _model.SubeHasilatModel.SubeId = subeModel.SubeId;
            this.Title = subeModel.SubeAdi.ToUpper();
            await GetSubeSaatlikHasilatDetay();
        }
    }
}
