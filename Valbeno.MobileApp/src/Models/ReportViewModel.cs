/*
 * Exposes a command that fetches firma data through ApiServices.
 */
using Valbeno.MobileApp.Services;
using Valbeno.MobileApp.Views;
using Valbeno.MobileApp.Views.Reports;
using Valbeno.ViewModels;

using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Valbeno.MobileApp.Models
{
    class ReportViewModel
    {
        ApiServices _apiServices = new ApiServices();

        public ReportViewModel()
        {
        }

        public ObservableCollection<SubeHasilatModel> Subeler { get; set; }

        /// <summary>
        /// Each read of SendCommand builds a new Command. Running it awaits GetFirmaBilgileri, and
        /// the returned FirmaModel is not kept anywhere.
        /// </summary>
        public ICommand SendCommand => new Command(async () =>
        {
            await _apiServices.GetFirmaBilgileri();
        });
    }
}
