using Acr.UserDialogs;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Valbeno.MobileApp.Helpers;
using Valbeno.MobileApp.Lib;
using Valbeno.MobileApp.Services;
using Valbeno.MobileApp.Views;
using System;
using Xamarin.Forms;

namespace Valbeno.MobileApp
{
    public partial class App : Application
    {
        ApiServices _apiServices = new ApiServices();

        /// <summary>
        /// Uygulama sınıfını yapılandırır.
        /// </summary>
        public App()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Uygulamanın başlatılırken gerçekleştirməsi gereken işlemler.
        /// </summary>
        protected override void OnStart()
        {
            // MainPage is set before InitPage runs, so whatever InitPage does happens on a page
            // that is already the application's root.
            var loginPage = new LoginPage();
            MainPage = loginPage;
            loginPage.InitPage();
            // Both filter bounds start at the current moment, so reports open limited to today
            // until the user changes the range.
            Settings.FilterStart = DateTime.Now;
            Settings.FilterEnd = DateTime.Now;
        }

        /// <summary>
        /// Uygulamanın durdurulması işleminde gerçekleştirməsi gereken işlemler var ise buraya yazılabilir.
        /// </summary>
        protected override void OnSleep()
        {
        }

        /// <summary>
        /// Uygulamanın yeniden başlatılması işleminde gerçekleştirməsi gereken işlemler var ise buraya yazılabilir.
        /// </summary>
        protected override void OnResume()
        {
        }
    }
}
