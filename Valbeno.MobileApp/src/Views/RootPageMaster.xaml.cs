/*
 * Builds the drawer menu for the master-detail root page. A nested view model holds three menu
 * items, each pairing a title with the page type it opens. The list view is published through a
 * public field so RootPage can subscribe to its selection and create the chosen page.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPageMaster : ContentPage
    {
        /// <summary>
        /// Exposed so RootPage can handle item selection.
        /// </summary>
        public ListView ListView;

        public RootPageMaster()
        {
            InitializeComponent();

            BindingContext = new RootPageMasterViewModel();
            // This must follow InitializeComponent, which creates MenuItemsListView; before that
            // call the field would be null.
            ListView = MenuItemsListView;

            this.IconImageSource = ImageSource.FromResource("Valbeno.MobileApp.Images.Hamburger.png");
        }

        class RootPageMasterViewModel : INotifyPropertyChanged
        {
            public ObservableCollection<RootPageMenuItem> MenuItems { get; set; }

            public RootPageMasterViewModel()
            {
                // Items without a ColorCode keep the constructor default.
                MenuItems = new ObservableCollection<RootPageMenuItem>(new[]
                {
                    new RootPageMenuItem { Id = 0, Title = "FİRMALAR", TargetType = typeof(FirmalarPage) },
                    new RootPageMenuItem { Id = 1, Title = "ŞUBELER", TargetType = typeof(SubelerPage) },
                    new RootPageMenuItem { Id = 2, Title = "ÇIKIŞ", TargetType = typeof(LogoutPage), ColorCode = "#FF0000"},
                });
            }

            #region INotifyPropertyChanged Implementation
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// CallerMemberName fills in the calling member's name, so a property setter can raise
            /// its own change notice without passing a name.
            /// </summary>
            void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                if (PropertyChanged == null)
                    return;

                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }
    }
}
