using Valbeno.MobileApp.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views
{
    /// <summary>
    /// Şube karti içerisindeki şube anasayfası için sayfa tasarımdır
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailSubeHome : ContentPage
    {
        /// <summary>
        /// Şube anasayfasını sınıfını yapılandırır
        /// </summary>
        /// <param name="model">Şube detay sınıfı</param>
        public DetailSubeHome(SubeDetayPageModel model)
        {
            InitializeComponent();
            Title = model.SubeHasilatModel.SubeAdi;
            // A missing revenue shows 0; the "n" format adds group separators and two decimals.
            lblHasilat.Text = $"MİKTAR : {model.SubeHasilatModel.Hasilat ?? 0:n} ₺";
            // A missing last-update time shows "-" and not an empty date.
            lblSonGuncelleme.Text = $"SON VERİ TARİHİ : {(model.SubeHasilatModel.SonGuncelleme.HasValue ? model.SubeHasilatModel.SonGuncelleme.Value.ToString("dd.MM.yyyy HH:mm") : "-")}";
        }
    }
}
