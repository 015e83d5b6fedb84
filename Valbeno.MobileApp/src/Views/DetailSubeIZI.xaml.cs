/*
 * Shows one report for one branch over the saved filter date range, as either a summary or a
 * detail list. The model constructor sets the page title and report heading, then starts Init
 * without awaiting it; Init fetches the report and then fills the branch picker. GetRapor
 * downloads rows into the shared data list and shows the summary panel. The date buttons, the
 * query button and a picker change each fetch again, while the summary and detail buttons rebuild
 * their panel from data already in memory and swap which panel is visible.
 */
using Acr.UserDialogs;
using Valbeno.MobileApp.Helpers;
using Valbeno.MobileApp.Models;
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
    public partial class DetailSubeIZI : ContentPage
    {
        ApiServices _apiServices = new ApiServices();
        /// <summary>
        /// GetRapor reads ReportModel.Id and SubeHasilatModel.SubeId from this model; the
        /// parameterless constructor keeps this default instance and starts no fetch.
        /// </summary>
        SubeDetayPageModel _model = new SubeDetayPageModel();
        /// <summary>
        /// Runs from the constructor as async void, so the report is fetched before the branch list
        /// loads and the constructor returns before either finishes; no caller observes an
        /// exception here, so a failure is shown as an alert.
        /// </summary>
        private async void Init()
        {
            await GetRapor();
            try
            {
                var firmaBilgileri = await _apiServices.GetFirmaBilgileri();
                // Only branches flagged Online are offered; the picker is filled after the first
                // report fetch has finished.
                SubePicker.ItemsSource = firmaBilgileri.Subeler.Where(x => x.Online).ToList();
                SubePicker.ItemDisplayBinding = new Binding("SubeAdi");
            }
            catch (Exception ex)
            {
                await DisplayAlert("HATA", ex.ToString(), "Tamam");
            }
        }

        public DetailSubeIZI()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The model's SubeHasilatModel.SubeAdi and ReportModel.Title must be non-null, because
        /// ToUpper is called on both.
        /// </summary>
        public DetailSubeIZI(SubeDetayPageModel model)
        {
            InitializeComponent();
            _model = model;
            Title = model.SubeHasilatModel.SubeAdi.ToUpper();
            lblRaporBaslik.Text = model.ReportModel.Title.ToUpper();
            Init();
        }

        /// <summary>
        /// Rows from the last successful fetch, shared with both panel buttons; a fetch that throws
        /// before assignment leaves the previous rows in place.
        /// </summary>
        List<SubeIZIModel> data = new List<SubeIZIModel>();
        private async Task<bool> GetRapor()
        {
            // DisplayAlert is awaited inside the using block, so the loading dialog is disposed
            // only after any error alert is dismissed.
            using (UserDialogs.Instance.Loading("Şubeden Rapor Bekleniyor..."))
            {
                try
                {
                    var start = Settings.FilterStart;
                    var end = Settings.FilterEnd;
                    // Parameters joins the two dates with '|', stretching the end date to
                    // 23:59:59; when start and end are the same day, the range covers that whole
                    // day from 00:00:00.
                    data = await _apiServices.GetMobileReportResult<List<SubeIZIModel>>(
                        new CreateRequestWAModel
                        {
                            MobileReportId = _model.ReportModel.Id,
                            Parameters = $"{start.Date.ToString("yyyy-MM-dd 00:00:00")}|{end.Date.ToString("yyyy-MM-dd 23:59:59")}",
                            SubeId = _model.SubeHasilatModel.SubeId,
                        });
                    // Each of the three summary rows sums one count column and one amount column
                    // over all rows; an empty result gives zeros.
                    pnlOzet.Bind(new List<IziOzetModel>
                    {
                        new IziOzetModel
                        {
                         TIP="İADE",
                         ADET=data.Sum(x=>x.IADE_ADET),
                         TUTAR=data.Sum(x=>x.IADE_TUTAR),
                        },
                        new IziOzetModel
                        {
                         TIP="ZAYİYAT",
                         ADET=data.Sum(x=>x.ZAYI_ADET),
                         TUTAR=data.Sum(x=>x.ZAYI_TUTAR),
                        },
                        new IziOzetModel
                        {
                         TIP="İKRAM",
                         ADET=data.Sum(x=>x.IKRAM_ADET),
                         TUTAR=data.Sum(x=>x.IKRAM_TUTAR),
                        },
                    });
                    // Every successful fetch returns the page to the summary view, even if the
                    // detail panel was showing.
                    btnAyrinti.IsEnabled = true;
                    btnOzet.IsEnabled = false;
                    pnlAyrinti.IsVisible = false;
                    pnlOzet.IsVisible = true;
                }
                catch (Exception e)
                {
                   await DisplayAlert("HATA", e.ToString(), "Tamam");
                }
            }

            // Returns true whether or not the fetch succeeded; none of the callers here use the
            // result.
            return true;
        }
        private async void BtnSorgula_Clicked(object sender, EventArgs e)
        {
            await GetRapor();
        }

        private async void BtnDun_Clicked(object sender, EventArgs e)
        {
            // Runs before GetRapor so that any date change it makes is in place when GetRapor
            // reads Settings.FilterStart and FilterEnd.
            DateFilter.Dun();
            await GetRapor();
        }

        private async void BtnBugun_Clicked(object sender, EventArgs e)
        {
            DateFilter.Bugun();
            await GetRapor();
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Focusing the picker opens its selection list, letting the toolbar item switch
            // branches.
            SubePicker.Focus();
        }

        private async void SubePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            var subeHasilatModel = picker.SelectedItem as SubeHasilatModel;
            // This writes into the SubeHasilatModel object passed to the constructor, and both
            // GetRapor and the detail rows read the branch id from it.
            _model.SubeHasilatModel.SubeId = subeHasilatModel.SubeId;
            Title = subeHasilatModel.SubeAdi.ToUpper();
            await GetRapor();
        }

        private void btnOzet_Clicked(object sender, EventArgs e)
        {
            // Rebuilds the same three-row summary as GetRapor from the cached rows, without a
            // network call.
            pnlOzet.Bind(new List<IziOzetModel>
                    {
                        new IziOzetModel
                        {
                         TIP="İADE",
                         ADET=data.Sum(x=>x.IADE_ADET),
                         TUTAR=data.Sum(x=>x.IADE_TUTAR),
                        },
                        new IziOzetModel
                        {
                         TIP="ZAYİYAT",
                         ADET=data.Sum(x=>x.ZAYI_ADET),
                         TUTAR=data.Sum(x=>x.ZAYI_TUTAR),
                        },
                        new IziOzetModel
                        {
                         TIP="İKRAM",
                         ADET=data.Sum(x=>x.IKRAM_ADET),
                         TUTAR=data.Sum(x=>x.IKRAM_TUTAR),
                        },
                    });
            btnAyrinti.IsEnabled = true;
            btnOzet.IsEnabled = false;
            pnlAyrinti.IsVisible = false;
            pnlOzet.IsVisible = true;
        }

        private void btnAyrinti_Clicked(object sender, EventArgs e)
        {
            // One detail row per report row; SubeId is taken from the model at click time, not
            // from the row.
            pnlAyrinti.Bind(data.Select(x => new IziAyrintiModel
            {
                ACILIS_ZAMAN = x.ACILIS_ZAMAN,
                ADISYON_AD = x.ADISYON_AD,
                ADISYON_ID = x.ADISYON_ID,
                KAPANIS_ZAMAN = x.KAPANIS_ZAMAN,
                SubeId = _model.SubeHasilatModel.SubeId,
                TOPLAM_ADET = x.TOPLAM_ADET,
                TOPLAM_TUTAR = x.TOPLAM_TUTAR,
                ADET_DETAY = x.ADET_DETAY,
                TUTAR_DETAY = x.TUTAR_DETAY
            }).ToList());
            // The enabled button is always the one that switches to the hidden panel, so each
            // button stays disabled while its own panel is showing.
            btnAyrinti.IsEnabled = false;
            btnOzet.IsEnabled = true;
            pnlAyrinti.IsVisible = true;
            pnlOzet.IsVisible = false;
        }
    }
}
