/*
 * Pairs a SubeHasilatModel with the report menu item chosen for it.
 */
using Valbeno.MobileApp.Views;
using Valbeno.ViewModels;


namespace Valbeno.MobileApp.Services
{
    public class SubeDetayPageModel
    {
        public SubeHasilatModel SubeHasilatModel { get; set; }
        public SubeDetayPageMenuItem ReportModel { get; set; }
    }
}
