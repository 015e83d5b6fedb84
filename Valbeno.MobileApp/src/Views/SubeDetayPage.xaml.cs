/*
 * Builds a branch master-detail screen around one shared page model that carries the branch
 * revenue data and the chosen report. The branch home page is set first; if the menu has more than
 * one entry, the second entry's page replaces it at once. Menu selections either leave for the
 * root page or create the selected report page by reflection.
 */
using Valbeno.MobileApp.Services;
using Valbeno.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubeDetayPage : MasterDetailPage
    {
        /// <summary>
        /// One instance is handed to every detail page built here; ReportModel is overwritten on
        /// each selection.
        /// </summary>
        SubeDetayPageModel _model;
        /// <summary>
        /// Şube detay sayfasını yapılandırı
        /// </summary>
        /// <param name="model">Şube ekranı verilerini taşıyan model sınıfı.</param>
        public SubeDetayPage(SubeHasilatModel model)
        {
            InitializeComponent();
            _model = new SubeDetayPageModel();
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;

            _model.SubeHasilatModel = model;

            // Setting the home page first keeps Detail non-null for the cast below when the menu
            // has one entry or none.
            Detail = new NavigationPage(new DetailSubeHome(_model));

            var lstMenu = MasterPage.ListView.ItemsSource.Cast<SubeDetayPageMenuItem>().ToList();

            if (lstMenu.Count > 1)
            {
                _model.ReportModel = lstMenu[1];
                // TargetType needs a public constructor taking a SubeDetayPageModel, or
                // CreateInstance throws.
                Page sayfa = (Page)Activator.CreateInstance(lstMenu[1].TargetType, _model);
                Detail = new NavigationPage(sayfa);
                IsPresented = false;
                // Clearing the selection raises ItemSelected with null, which the type check at
                // the top of the handler ignores, and lets the same entry be picked again.
                MasterPage.ListView.SelectedItem = null;
            }

            var navigationPage = Detail as NavigationPage;
            navigationPage.BarBackgroundColor = Color.FromHex("#003366");
            navigationPage.BarTextColor = Color.White;

        }

        /// <summary>
        /// Şube içindeki raporlardan birine seçildiğinde yapılacak işlemleri yönetir.
        /// </summary>
        /// <param name="sender">Nesne kaynakçısı</param>
        /// <param name="e">Seçilen rapor bilgisi</param>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is SubeDetayPageMenuItem item))
                return;

            if (item.Id == 0)
            {
                // Id 0 swaps the whole application main page, leaving this master-detail page.
                RootPage rootPage = new RootPage();
                Application.Current.MainPage = new NavigationPage(rootPage);
                return;
            }

            _model.ReportModel = item;

            Page page = (Page)Activator.CreateInstance(item.TargetType, _model);
            Detail = new NavigationPage(page);
            IsPresented = false;
            MasterPage.ListView.SelectedItem = null;

            var navigationPage = Detail as NavigationPage;
            navigationPage.BarBackgroundColor = Color.FromHex("#003366");
            navigationPage.BarTextColor = Color.White;
        }
    }
}
