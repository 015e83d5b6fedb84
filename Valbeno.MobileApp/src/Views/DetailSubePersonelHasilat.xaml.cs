/*
 * Shows one branch's personnel revenue report for the saved date filter, grouped per person, and
 * lets the user change branch, narrow to one person, or switch between regular rows and rows
 * flagged ODENMEZ. Every server refresh goes through GetRapor, which stores all fetched rows in
 * data and binds the non-ODENMEZ ones. The two toggle buttons rebind from that cached list without
 * a new request. BindTable rebuilds groupList, which the list view and the person picker share, so
 * filtering by person always works on the last bound groups.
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

namespace Valbeno.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailSubePersonelHasilat : ContentPage
    {
        ApiServices _apiServices = new ApiServices();
        SubeDetayPageModel _model = new SubeDetayPageModel();
        /// <summary>
        /// Last fetched rows of both kinds; the toggle buttons filter this list.
        /// </summary>
        List<SubeHasilatPersonelOdemeModel> data = new List<SubeHasilatPersonelOdemeModel>();
        /// <summary>
        /// Groups currently bound; the person filter selects from these by name.
        /// </summary>
        List<PersonelOdenmezGroup> groupList = new List<PersonelOdenmezGroup>();
        public DetailSubePersonelHasilat()
        {
            InitializeComponent();
        }

        public DetailSubePersonelHasilat(SubeDetayPageModel model)
        {
            InitializeComponent();
            _model = model;
            Title = model.SubeHasilatModel.SubeAdi.ToUpper();
            lblRaporBaslik.Text = _model.ReportModel.Title.ToUpper();
        }

        protected async override void OnAppearing()
        {
            // The report loads before the branch list and reports its own errors, so it still
            // appears if fetching the branch list fails.
            await GetRapor();

            try
            {
                var firmaDetail = await _apiServices.GetFirmaBilgileri();
                // Only branches marked Online are offered for switching.
                SubePicker.ItemsSource = firmaDetail.Subeler.Where(x => x.Online).ToList();
                SubePicker.ItemDisplayBinding = new Binding("SubeAdi");
            }
            catch (Exception ex)
            {
                await DisplayAlert("HATA", ex.ToString(), "Tamam");
            }

        }

        private async Task<bool> GetRapor()
        {
            // The loading dialog is disposed when the block exits, which is after any error alert
            // has been closed.
            using (UserDialogs.Instance.Loading("Şubeden Rapor Bekleniyor..."))
            {
                try
                {
                    var filterStart = Helpers.Settings.FilterStart;
                    var filterEnd = Helpers.Settings.FilterEnd;

                    // Whole days are requested: the time of day in both filter dates is dropped,
                    // and the range runs from midnight of the start date to 23:59:59 of the end
                    // date, joined by a pipe.
                    var request = new CreateRequestWAModel()
                    {
                        MobileReportId = _model.ReportModel.Id,
                        Parameters = $"{filterStart.Date.ToString("yyyy-MM-dd 00:00:00")}|{filterEnd.Date.ToString("yyyy-MM-dd 23:59:59")}",
                        SubeId = this._model.SubeHasilatModel.SubeId,
                    };
                    this.data = await _apiServices.GetMobileReportResult<List<SubeHasilatPersonelOdemeModel>>(request);
                    this.lblRaporBaslik.Text = _model.ReportModel.Title.ToUpper();
                    this.BindTable(this.data.Where(x => !x.ODENMEZ).ToList());


                    // The toggle panel is shown only when an ODENMEZ row exists, and the regular
                    // button starts disabled because the regular view is already bound.
                    this.pnlButtons.IsVisible = false;
                    if (this.data.Any(x => x.ODENMEZ))
                    {
                        this.pnlButtons.IsVisible = true;
                        this.btnOdenmez.IsVisible = true;
                        this.btnHasilat.IsVisible = true;

                        this.btnHasilat.IsEnabled = false;
                        this.btnOdenmez.IsEnabled = true;
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("HATA", ex.ToString(), "Tamam");
                }
            }
            return true;
        }

        private void BindTable(List<SubeHasilatPersonelOdemeModel> list)
        {
            // One group is made per distinct PERSONEL_ID, in order of first appearance, and each
            // is named after that person's first row.
            var results = list.Select(x => x.PERSONEL_ID).Distinct();

            this.groupList = new List<PersonelOdenmezGroup>();

            // The grand total is passed to every group. For example, rows of 100 and 50 for one
            // person and 50 for another give groups of 150 and 50, each holding 200.
            var genelToplam = list.Sum(x => x.TOPLAM);

            foreach (var personelId in results)
            {
                var personelGrup = new PersonelOdenmezGroup(
                    list.FirstOrDefault(a => a.PERSONEL_ID == personelId).PERSONEL_ADSOYAD,
                    list.Where(a => a.PERSONEL_ID == personelId).Sum(a => a.TOPLAM),
                    genelToplam);

                personelGrup.AddRange(list.Where(a => a.PERSONEL_ID == personelId).ToList());

                this.groupList.Add(personelGrup);
            }

            this.lstData.ItemsSource = groupList;


            // The "n" format uses the current culture's separators and two decimals.
            this.lblMiktarToplam.Text = $"{genelToplam:n} ₺";

            this.picker.ItemsSource = groupList;
            this.picker.ItemDisplayBinding = new Binding("PersonelAdi");
        }

        async void BtnSorgula_Clicked(System.Object sender, System.EventArgs e)
        {
            await GetRapor();
        }

        async void BtnDun_Clicked(System.Object sender, System.EventArgs e)
        {
            DateFilter.Dun();
            await GetRapor();
        }

        async void BtnBugun_Clicked(System.Object sender, System.EventArgs e)
        {
            DateFilter.Bugun();
            await GetRapor();
        }

        void btnFilter_Clicked(System.Object sender, System.EventArgs e)
        {
            this.picker.Focus();
        }

        void Picker_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            var picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;

            // An index of -1 means nothing is selected, so all groups are shown again.
            if (selectedIndex != -1)
            {
                // Groups are matched by display name, so people who share a name are shown
                // together.
                string selectedGroup = picker.Items[selectedIndex];
                this.lstData.ItemsSource = groupList.Where(x => x.PersonelAdi == selectedGroup);
            }

            else
                this.lstData.ItemsSource = groupList;
        }

        void ToolbarItem_Clicked(System.Object sender, System.EventArgs e)
        {
            this.SubePicker.Focus();
        }

        async void SubePicker_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            var picker = (Picker)sender;

            SubeHasilatModel selectedItem = picker.SelectedItem as SubeHasilatModel;
            if (selectedItem == null)
                return;
            // Changing SubeId on the stored model makes every later refresh query the newly chosen
            // branch.
            this._model.SubeHasilatModel.SubeId = selectedItem.SubeId;
            this.Title = selectedItem.SubeAdi.ToUpper();

            await GetRapor();
        }

        void btnHasilat_Clicked(System.Object sender, System.EventArgs e)
        {
            lblRaporBaslik.Text = _model.ReportModel.Title.ToUpper();
            // Rebinding from cached data sends no request and replaces the person picker's items.
            BindTable(this.data.Where(x => !x.ODENMEZ).ToList());

            btnHasilat.IsEnabled = false;
            btnOdenmez.IsEnabled = true;
        }

        void btnOdenmez_Clicked(System.Object sender, System.EventArgs e)
        {
            // The title suffix marks the ODENMEZ view, and btnHasilat resets it.
            lblRaporBaslik.Text = _model.ReportModel.Title.ToUpper() + " (ÖDENMEZ)";
            BindTable(this.data.Where(x => x.ODENMEZ).ToList());

            btnHasilat.IsEnabled = true;
            btnOdenmez.IsEnabled = false;
        }
    }
}
