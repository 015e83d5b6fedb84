/*
 * Shows one branch's revenue report for the filtered date range and lets the user switch between
 * paid and ÖDENMEZ rows or pick another branch. GetSubeHasilatDetay fetches rows into the shared
 * data list, shows the non-ÖDENMEZ view and sets up the toggle buttons. The date buttons and the
 * Sorgula button reuse that same fetch. Choosing a branch in the picker changes the branch id on
 * the page model before fetching again.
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
    public partial class DetailSubeHasilat : ContentPage
    {
        #region Members
        ApiServices _apiServices = new ApiServices();
        /// <summary>
        /// Replaced by the model passed to the second constructor; the fetch reads its
        /// ReportModel.Id and SubeHasilatModel.SubeId.
        /// </summary>
        SubeDetayPageModel _model = new SubeDetayPageModel();
        /// <summary>
        /// Last fetched rows, kept so the two toggle buttons can switch views without another
        /// request.
        /// </summary>
        List<SubeHasilatOdemeModel> data = new List<SubeHasilatOdemeModel>();
        #endregion

        #region Lifecycle
        public DetailSubeHasilat()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // The report is fetched before the branch list, so the branch picker is filled only
            // after the report request ends.
            await GetSubeHasilatDetay();

            try
            {
                var firma = await _apiServices.GetFirmaBilgileri();
                // Only branches marked Online can be chosen.
                SubePicker.ItemsSource = firma.Subeler.Where(x => x.Online).ToList();
                SubePicker.ItemDisplayBinding = new Binding(nameof(SubeHasilatModel.SubeAdi));
            }
            catch (Exception ex)
            {
                await DisplayAlert("HATA", ex.ToString(), "Tamam");
            }
        }

        public DetailSubeHasilat(SubeDetayPageModel model)
        {
            InitializeComponent();
            // The reference is kept, so a branch picked later also changes SubeId on the caller's
            // model.
            _model = model;
            Title = model.SubeHasilatModel.SubeAdi.ToUpper();
            lblRaporBaslik.Text = model.ReportModel.Title.ToUpper();
        }
        #endregion

        #region Methods

        async Task<bool> GetSubeHasilatDetay()
        {
            using (UserDialogs.Instance.Loading("Şubeden Rapor Bekleniyor..."))
            {
                try
                {
                    DateTime start = Settings.FilterStart;
                    DateTime sonu = Settings.FilterEnd;
                    // Parameters joins the start day at 00:00:00 and the end day at 23:59:59 with
                    // a pipe, so the range covers both whole days.
                    data = await _apiServices.GetMobileReportResult<List<SubeHasilatOdemeModel>>(new CreateRequestWAModel
                    {
                        MobileReportId = _model.ReportModel.Id,
                        Parameters = $"{start.Date.ToString("yyyy-MM-dd 00:00:00")}|{sonu.Date.ToString("yyyy-MM-dd 23:59:59")}",
                        SubeId = _model.SubeHasilatModel.SubeId
                    });

                    lblHeader.Text = "HASILAT";
                    lstData.ItemsSource = data.Where(x => !x.ODENMEZ);
                    // The "n" format uses group separators and two decimals, so rows totalling 100
                    // and 250.5 show as 350.50 ₺ in a culture that uses a dot for decimals.
                    lblToplam.Text = $"{data.Where(x => !x.ODENMEZ).Sum(x => x.TOPLAM):n} ₺";
                    // Buttons are hidden first, so they stay hidden when no row is ÖDENMEZ.
                    pnlButtons.IsVisible = false;
                    btnHasilat.IsVisible = false;
                    btnOdenmez.IsVisible = false;
                    if (data.Where(x => x.ODENMEZ).Any())
                    {
                        pnlButtons.IsVisible = true;
                        btnHasilat.IsVisible = true;
                        // The disabled button marks the view that is showing.
                        btnHasilat.IsEnabled = false;
                        btnOdenmez.IsVisible = true;
                        btnOdenmez.IsEnabled = true;
                    }
                }
                catch (Exception exc)
                {
                    await DisplayAlert("HATA", exc.ToString(), "Tamam");
                }
            }

            // The result is always true; errors surface only as an alert.
            return true;
        }

        private async void BtnSorgula_Clicked(object sender, EventArgs e)
        {
            await GetSubeHasilatDetay();
        }

        private async void BtnDun_Clicked(object sender, EventArgs e)
        {
            DateFilter.Dun();
            // The fetch reads Settings.FilterStart and FilterEnd when it runs, so it uses whatever
            // DateFilter.Dun leaves there.
            await GetSubeHasilatDetay();
        }

        private async void BtnBugun_Clicked(object sender, EventArgs e)
        {
            DateFilter.Bugun();
            await GetSubeHasilatDetay();
        }

        private void BtnHasilat_Clicked(object sender, EventArgs e)
        {
            lblHeader.Text = "HASILAT";
            lstData.ItemsSource = data.Where(x => !x.ODENMEZ);
            lblToplam.Text = $"{data.Where(x => !x.ODENMEZ).Sum(x => x.TOPLAM):n} ₺";
            pnlButtons.IsVisible = false;
            // Same rules as after a fetch, so toggling back restores that button state.
            if (data.Where(x => x.ODENMEZ).Any())
            {
                pnlButtons.IsVisible = true;
                btnHasilat.IsVisible = true;
                btnHasilat.IsEnabled = false;
                btnOdenmez.IsVisible = true;
                btnOdenmez.IsEnabled = true;
            }
        }

        private void BtnOdenmez_Clicked(object sender, EventArgs e)
        {
            lblHeader.Text = "ÖDENMEZ";
            lstData.ItemsSource = data.Where(x => x.ODENMEZ);
            lblToplam.Text = $"{data.Where(x => x.ODENMEZ).Sum(x => x.TOPLAM):n} ₺";
            pnlButtons.IsVisible = false;
            if (data.Where(x => x.ODENMEZ).Any())
            {
                pnlButtons.IsVisible = true;
                btnHasilat.IsVisible = true;
                btnHasilat.IsEnabled = true;
                btnOdenmez.IsVisible = true;
                // Here the roles swap: Hasilat becomes clickable while ÖDENMEZ is showing.
                btnOdenmez.IsEnabled = false;
            }
        }
        #endregion

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            SubePicker.Focus();
        }

        private async void SubePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = (Picker)sender;
            SubeHasilatModel subeHasilatModel = picker.SelectedItem as SubeHasilatModel;
            // A null selection, or an item that is not a SubeHasilatModel, leaves the page
            // unchanged.
            if (subeHasilatModel == null)
                return;

            _model.SubeHasilatModel.SubeId = subeHasilatModel.SubeId;
            Title = subeHasilatModel.SubeAdi.ToUpper();
            await GetSubeHasilatDetay();
        }
    }
}
