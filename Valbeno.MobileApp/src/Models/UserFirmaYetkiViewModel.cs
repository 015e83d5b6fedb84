/*
 * A selectable firma row built by ApiServices.GetYetkiliFirmalar, with SubeSayisi counting its
 * branch permissions.
 */
using Valbeno.MobileApp.Helpers;
using Xamarin.Forms;

namespace Valbeno.MobileApp.Models
{
    public class UserFirmaYetkiViewModel
    {
        public int FirmaId { get; set; }
        public string FirmaAdi { get; set; }
        public int SubeSayisi { get; set; }
        public bool IsSelected { get; set; }
    }
}
