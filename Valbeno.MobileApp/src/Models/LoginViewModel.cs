/*
 * Pre-fills the login fields from stored settings.
 */
using Valbeno.MobileApp.Helpers;
using Valbeno.MobileApp.Services;
using Valbeno.MobileApp.Views;
using Valbeno.ViewModels;

using Xamarin.Forms;

namespace Valbeno.MobileApp.Models
{
    class LoginViewModel
    {
        /// <summary>
        /// Each field is copied only when the stored value is not blank; otherwise it stays null.
        /// </summary>
        public LoginViewModel()
        {
            if (!string.IsNullOrWhiteSpace(Settings.Username))
            {
                UserName = Settings.Username;
            }

            if (!string.IsNullOrWhiteSpace(Settings.Password))
            {
                Password = Settings.Password;
            }
        }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
