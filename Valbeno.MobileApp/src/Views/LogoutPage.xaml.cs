/*
 * Code-behind for a page whose logout button marks the user logged out and shows a new login page,
 * while its other button shows a login page without changing state.
 */
using System;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Valbeno.MobileApp.Lib;

namespace Valbeno.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogoutPage : IValbenoPage
    {
        public LogoutPage()
        {
            InitializeComponent();
        }

        public void InitPage()
        {
        }

        private void BtnLogout_Clicked(object sender, EventArgs e)
        {
            // Set before the login page is created and initialised, so that page sees the
            // logged-out state.
            StateProvider.UserState = UserStates.LoggedOut;
            var loginPage = new LoginPage();
            Application.Current.MainPage = loginPage;
            loginPage.InitPage();
        }

        /// <summary>
        /// Leaves StateProvider.UserState unchanged.
        /// </summary>
        private void BtnGeriDon_Clicked(object sender, EventArgs e)
        {
            var loginPage = new LoginPage();
            Application.Current.MainPage = loginPage;
            loginPage.InitPage();
        }

    }
}
