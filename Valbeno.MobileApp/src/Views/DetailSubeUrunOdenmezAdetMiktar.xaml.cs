/*
 * Code-behind for a page that shows one branch's product report for the date range in Settings,
 * grouped by product type with count and amount totals. OnAppearing loads the report into the data
 * field and then fills the branch picker. BindTable rebuilds the grouped list, the totals and the
 * type filter picker from whichever slice of data is passed in. The regular and "Ödenmez" buttons
 * only re-slice data without calling the service again. The date buttons and the branch picker
 * change the request inputs and reload.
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
    public partial class DetailSubeUrunOdenmezAdetMiktar : ContentPage
    {
        private readonly ApiServices _apiServices = new ApiServices();
        /// <summary>
        /// Replaced by the constructor argument; later loads read the report id and branch id from
        /// it.
        /// </summary>
        private SubeDetayPageModel _model = new SubeDetayPageModel();
        /// <summary>
        /// The last report result. The two view buttons slice this list, so a failed reload leaves
        /// the previous result in use.
        /// </summary>
        List<SubeUrunOdenmezAdetMiktarModel> data = new List<SubeUrunOdenmezAdetMiktarModel>();
        /// <summary>
        /// Groups currently bound. The type filter narrows this list instead of regrouping.
        /// </summary>
        List<UrunTipiOdenmezGroup> groupList = new List<UrunTipiOdenmezGroup>();

        public DetailSubeUrunOdenmezAdetMiktar()
        {
            InitializeComponent();
        }

        public DetailSubeUrunOdenmezAdetMiktar(SubeDetayPageModel model)
        {
            InitializeComponent();
            _model = model;
            // The title starts as the passed branch's name, and SubePicker_SelectedIndexChanged
            // replaces it when the branch changes.
            Title = model.SubeHasilatModel.SubeAdi.ToUpper();
            lblRaporBaslik.Text = _model.ReportModel.Title.ToUpper();
        }

        protected async override void OnAppearing()
        {
            // The report is loaded before the branch list. A failure in GetFirmaBilgileri
            // therefore leaves the report shown but the branch picker empty, after an alert.
            await GetSubeUrunOdenmezAdetMiktar();

            try
            {
                var firma = await _apiServices.GetFirmaBilgileri();
                // Only branches flagged Online are offered. SubeAdi is used as the display text.
                SubePicker.ItemsSource = firma.Subeler.Where(x => x.Online).ToList();
                SubePicker.ItemDisplayBinding = new Binding("SubeAdi");
            }
            catch (Exception ex)
            {
                await DisplayAlert("HATA", ex.ToString(), "Tamam");
            }
        }

        /// <summary>
        /// Always returns true, even after an error alert, so callers cannot tell a failed load
        /// from a successful one.
        /// </summary>
        private async Task<bool> GetSubeUrunOdenmezAdetMiktar()
        {
            // The loading dialog is disposed when the using block ends, whether the request
            // succeeds or fails.
            using (UserDialogs.Instance.Loading("Şubeden Rapor Bekleniyor...", null, null, true))
            {
                try
                {
                    var start = Settings.FilterStart;
                    var end = Settings.FilterEnd;

                    // Parameters is "start|end", with the start date at 00:00:00 and the end date
                    // at 23:59:59, so both whole days are covered.
                    data = await _apiServices.GetMobileReportResult<List<SubeUrunOdenmezAdetMiktarModel>>(new CreateRequestWAModel { MobileReportId = _model.ReportModel.Id, Parameters = string.Format("{0}|{1}", start.Date.ToString("yyyy-MM-dd 00:00:00"), end.Date.ToString("yyyy-MM-dd 23:59:59")), SubeId = _model.SubeHasilatModel.SubeId });

                    lblRaporBaslik.Text = _model.ReportModel.Title.ToUpper();
                    // Each load opens on the regular view, with the "Ödenmez" rows left out.
                    BindTable(data.Where(x => !x.DURUM.Contains("Ödenmez")).ToList());

                    // The button panel is hidden first, so it shows only for a result with
                    // complimentary rows, and then in the regular view's state.
                    pnlButtons.IsVisible = false;
                    if (data.Any(x => x.DURUM.Contains("Ödenmez")))
                    {
                        pnlButtons.IsVisible = true;
                        btnOdenmez.IsVisible = true;
                        btnHasilat.IsVisible = true;
                        btnHasilat.IsEnabled = false;
                        btnOdenmez.IsEnabled = true;
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("HATA", ex.ToString(), "Tamam");
                }
            }

            return true;
        }

        private void BindTable(List<SubeUrunOdenmezAdetMiktarModel> list)
        {
            // Distinct is case-sensitive, but titles are upper-cased. Types that differ only in
            // case become separate groups with the same title.
            var groups = list.Select(x => x.URUN_TIPI).Distinct();
            groupList = new List<UrunTipiOdenmezGroup>();

            // Example: rows (A, 2, 10), (A, 1, 5) and (B, 3, 15) give group A with subtotals 3 and
            // 15 and group B with 3 and 15. The grand amount total is 30 and the count total is 6.
            var toplamMiktar = list.Sum(x => x.MIKTAR);

            foreach (var urunTipi in groups)
            {
                // Each group gets the grand amount total toplamMiktar as well as its own count and
                // amount subtotals. toplamMiktar is summed over the list passed in, so the
                // complimentary view uses the complimentary total.
                var group = new UrunTipiOdenmezGroup(urunTipi.ToUpper(), list.Where(a => a.URUN_TIPI == urunTipi).Sum(a => a.ADET), list.Where(a => a.URUN_TIPI == urunTipi).Sum(a => a.MIKTAR), toplamMiktar);
                group.AddRange(list.Where(a => a.URUN_TIPI == urunTipi).ToList());
                groupList.Add(group);
            }

            lstData.ItemsSource = groupList;

            // The n format adds group separators and decimals following the current culture.
            lblAdetToplam.Text = string.Format("{0:n}", list.Sum(x => x.ADET));
            lblMiktarToplam.Text = string.Format("{0:n} ₺", toplamMiktar);

            // Rebinding also replaces the items the filter picker shows, so a filter chosen
            // earlier may not match the new groups.
            picker.ItemsSource = groupList;
            picker.ItemDisplayBinding = new Binding("UrunTipiAdi");
        }

        private async void BtnSorgula_Clicked(object sender, EventArgs e)
        {
            await GetSubeUrunOdenmezAdetMiktar();
        }

        private async void BtnDun_Clicked(object sender, EventArgs e)
        {
            DateFilter.Dun();
            await GetSubeUrunOdenmezAdetMiktar();
        }

        private async void BtnBugun_Clicked(object sender, EventArgs e)
        {
            DateFilter.Bugun();
            await GetSubeUrunOdenmezAdetMiktar();
        }

        private void btnFilter_Clicked(object sender, EventArgs e)
        {
            picker.Focus();
        }

        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var senderPicker = (Picker)sender;

            var selectedIndex = senderPicker.SelectedIndex;
            if (selectedIndex != -1)
            {
                // Items holds the display strings produced by the UrunTipiAdi binding. Matching on
                // that name shows every group that has it.
                string selectedGroup = senderPicker.Items[selectedIndex];
                lstData.ItemsSource = groupList.Where(x => x.UrunTipiAdi == selectedGroup);
            }
            else
            {
                // An index of -1 means no selection, so all groups are shown again.
                lstData.ItemsSource = groupList;
            }
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            SubePicker.Focus();
        }

        private async void SubePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var senderPicker = (Picker)sender;

            var item = senderPicker.SelectedItem as SubeHasilatModel;
            if (item == null)
                return;
            // This writes to the model object, so later loads and reloads use the chosen branch.
            _model.SubeHasilatModel.SubeId = item.SubeId;
            Title = item.SubeAdi.ToUpper();

            await GetSubeUrunOdenmezAdetMiktar();
        }

        private void btnHasilat_Clicked(object sender, EventArgs e)
        {
            // Repeats the regular view set by a load but keeps the current data. Disabling the
            // active button marks which slice is shown.
            lblRaporBaslik.Text = _model.ReportModel.Title.ToUpper();
            BindTable(data.Where(x => !x.DURUM.Contains("Ödenmez")).ToList());
            btnHasilat.IsEnabled = false;
            btnOdenmez.IsEnabled = true;
        }

        private void btnOdenmez_Clicked(object sender, EventArgs e)
        {
            // The suffix marks the complimentary view. Totals and groups are then computed from
            // those rows only.
            lblRaporBaslik.Text = _model.ReportModel.Title.ToUpper() + " (ÖDENMEZ)";
            BindTable(data.Where(x => x.DURUM.Contains("Ödenmez")).ToList());
            btnHasilat.IsEnabled = true;
            btnOdenmez.IsEnabled = false;
        }
    }
}
