/*
 * Plain data row with UrunAdi, decimal ToplamAdet and ToplamFiyat, and an Ikram flag, with no
 * behavior.
 */
using Valbeno.MobileApp.Services;
using Valbeno.MobileApp.Views;
using Xamarin.Forms;

namespace Valbeno.MobileApp.Views.Reports
{
    public class SubeSalonDetayUrunModel
    {
        public string UrunAdi { get; set; }
        public decimal ToplamAdet { get; set; }
        public decimal ToplamFiyat { get; set; }
        public bool Ikram { get; set; }
    }
}
