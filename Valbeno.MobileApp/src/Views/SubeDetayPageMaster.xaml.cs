/*
 * Builds the side menu page of a master-detail layout, exposing its XAML list through the public
 * ListView field for other code to use. A nested view model seeds the menu with a fixed entry
 * leading to SubelerPage, then blocks while it fetches the reports the user may open. It appends
 * one entry per report whose page name resolves to a type in this assembly.
 */
using Valbeno.MobileApp.Helpers;
using Valbeno.MobileApp.Lib;
using Valbeno.MobileApp.Services;
using Valbeno.MobileApp.Views;
using Valbeno.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubeDetayPageMaster : ContentPage
    {
        public ListView ListView;

        public SubeDetayPageMaster()
        {
            InitializeComponent();

            BindingContext = new SubeDetayPageMasterViewModel();
            // MenuItemsListView is created by the XAML, so this must run after InitializeComponent
            // or the field would hold null.
            ListView = MenuItemsListView;

            this.IconImageSource = ImageSource.FromResource("Valbeno.MobileApp.Images.Hamburger.png");
        }

        class SubeDetayPageMasterViewModel : INotifyPropertyChanged
        {
            public ObservableCollection<SubeDetayPageMenuItem> MenuItems { get; set; }

            ApiServices _apiServices = new ApiServices();

            public SubeDetayPageMasterViewModel()
            {
                // The fixed back entry uses Id 0; report entries take their MobileReportId
                // instead.
                MenuItems = new ObservableCollection<SubeDetayPageMenuItem>(new[]
                {
                    new SubeDetayPageMenuItem { Id = 0, Title = "<< ŞUBELER", TargetType = typeof(SubelerPage) },
                });

                FillReports();
            }

            private void FillReports()
            {
                // Blocks the constructor until the fetch finishes; the list is read from the shared
                // AuthorizedReports.Reports that the call fills.
                AsyncHelpers.RunSync(() => _apiServices.GetAuthorizedReports());

                foreach (AvailableMobileReportModel authorizedReport in AuthorizedReports.Reports)
                {
                    var page = authorizedReport.PageName;
                    if (string.IsNullOrWhiteSpace(page)) continue;
                    // A null result covers both names matching no type here and types whose
                    // construction throws, so such reports stay out of the menu.
                    if (GetInstance(page) == null) continue;

                    // The type is resolved a second time here, constructing another instance of
                    // the page.
                    MenuItems.Add(new SubeDetayPageMenuItem { Id = authorizedReport.MobileReportId, Title = authorizedReport.Title, TargetType = GetInstance(page) });
                }
            }

            #region INotifyPropertyChanged Implementation
            public event PropertyChangedEventHandler PropertyChanged;
            void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                if (PropertyChanged == null)
                    return;

                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public Type GetInstance(string strFullyQualifiedName)
            {
                try
                {
                    // This needs the namespace-qualified name and a public parameterless
                    // constructor. When no type matches, CreateInstance returns null, GetType then
                    // throws, and the catch turns that into null.
                    var instance = Assembly.GetExecutingAssembly().CreateInstance(strFullyQualifiedName);
                    return instance.GetType();
                }
                catch
                {
                    return null;
                }
            }
            #endregion
        }
    }

    public class SubeDetayPageMenuItem
    {
        public SubeDetayPageMenuItem()
        {
            // Entries whose TargetType is not set afterwards open DetailSubeHome.
            TargetType = typeof(DetailSubeHome);
        }
        public int Id { get; set; }
        public string Title { get; set; }

        public Type TargetType { get; set; }
    }
}
