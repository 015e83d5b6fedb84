/*
 * Runs a two-step login screen: typed credentials are exchanged for a token, an SMS code is
 * requested, and the code the user enters is compared with a stored value before the app moves to
 * its main navigation. Each button handler first updates the shared StateProvider.UserState and
 * then calls OperatePage, which turns that state into panel visibility, message text or
 * navigation. Each wrong code lowers Settings.TryCount, and reaching zero locks the account and
 * sends an SMS notice.
 */
using Valbeno.MobileApp;
using Valbeno.MobileApp.Helpers;
using Valbeno.MobileApp.Lib;
using Valbeno.MobileApp.Services;
using Valbeno.MobileApp.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage, IValbenoPage 
    {
        /// <summary>
        /// Created once in the constructor and reused by every handler for the token, SMS-request
        /// and SMS-send calls.
        /// </summary>
        ApiServices _apiServices;
        
        public LoginPage()
        {
            _apiServices = new ApiServices();
            InitializeComponent();
            // The image is loaded from an embedded resource, so this string must match the
            // resource's name in the assembly.
            image.Source = ImageSource.FromResource("Valbeno.MobileApp.Images.MobileGiris.png");
            lblVersionNumber.Text = string.Format("v{0}", DependencyService.Get<IAppVersionAndBuild>().GetVersionNumber());
        }

        async void BtnGiris_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Empty or whitespace input stops here, before any API call, and OperatePage is
                // not run, so the panels stay as they are.
                if (string.IsNullOrWhiteSpace(Email.Text) || string.IsNullOrWhiteSpace(Password.Text))
                {
                    lblHata.Text = "Kullanıcı adı ve/veya şifre boş geçilemez!";
                    return;
                }

                TokenModel tokenModel = _apiServices.GetToken(Email.Text, Password.Text);
                // Only an active token goes on to the SMS request, with PassSmsControl passed
                // through.
                if (tokenModel != null && tokenModel.IsActive)
                {
                    await _apiServices.GetSMSVeriy(tokenModel.PassSmsControl);
                    // The awaited call reports its outcome through the static
                    // SMSResult.SmsResultModel instead of a return value, so this reads that
                    // shared result.
                    if (SMSResult.SmsResultModel.IsSuccess == false)
                    {
                        // Text from the result is shown when present, and a generic message is
                        // used otherwise.
                        if (string.IsNullOrWhiteSpace(SMSResult.SmsResultModel.Result) == false)
                        {
                            lblHata.Text = SMSResult.SmsResultModel.Result;
                        }
                        else
                        {
                            lblHata.Text = "SMS Gönderimi başarısız!";
                        }
                    }
                    else
                    {
                        // Only a successful send changes the state; after a failure OperatePage
                        // redraws the same panels.
                        StateProvider.UserState = UserStates.SmsCodeSent;
                    }
                }
                else
                {
                    lblHata.Text = tokenModel.Hata;
                }
                // Runs after every branch so the screen reflects the resulting state.
                OperatePage();
            }
            catch (Exception ex)
            {
                // Any exception is shown in full in an alert.
                await DisplayAlert("HATA", ex.ToString(), "Tamam");
            }
           
        }

        async void BtnDogrula_Clicked(System.Object sender, System.EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(SmsCode.Text))
            {
                lblHata.Text = "Lütfen gönderilen SMS kodunu giriniz!";
            }
            else
            {
                if (SmsCode.Text != Settings.SMSCode)
                {
                    // With TryCount at 3, three wrong codes lower it to 2, 1 and then 0. The third
                    // one locks the account, and the earlier ones only redraw the screen with the
                    // remaining count.
                    Settings.TryCount--;

                    if (Settings.TryCount <= 0)
                    {
                        StateProvider.UserState = Lib.UserStates.Locked;
                        // The notice includes the local time of the failed attempt.
                        await _apiServices.SendSMS(string.Format("{0} Tarihinde Şefim Mobil Raprlama uygulamasına yetkisiz giriş denemesi olmuştur. Eğer bu giriş bilginiz dahilinde değil ise lütfen sistem yöneticileri ile irtibata geçin!", DateTime.Now.ToLocalTime().ToString()));
                    }
                }
                else
                {
                    StateProvider.UserState = Lib.UserStates.LoggedIn;
                }
                OperatePage();
            }
        }

        async void BtnTekrarGonder_Clicked(System.Object sender, System.EventArgs e)
        {
            TokenModel tokenModel = _apiServices.GetToken(null, null);
            if (tokenModel.IsActive)
            {
                await _apiServices.GetSMSVeriy(tokenModel.PassSmsControl);
                if (SMSResult.SmsResultModel.IsSuccess == false)
                {
                    if (string.IsNullOrWhiteSpace(SMSResult.SmsResultModel.Result) == false)
                    {
                        lblHata.Text = SMSResult.SmsResultModel.Result;
                    }
                    else
                    {
                        lblHata.Text = "SMS Gönderimi başarısız!";
                    }
                }
                else
                {
                    // A resend moves to SmsCodeResent, which hides the resend button, so a single
                    // resend is offered after the first code.
                    StateProvider.UserState = Lib.UserStates.SmsCodeResent;
                }
               
            }
            OperatePage();
        }

        private void OperatePage()
        {
            switch (StateProvider.UserState)
            {
                case UserStates.LoggedOut:
                    pnlLogin.IsVisible = true;
                    pnlSmsVerify.IsVisible = false;
                    BtnTekrarGonder.IsVisible = false;
                    break;
                case UserStates.SmsCodeSent:
                    pnlLogin.IsVisible = false;
                    pnlSmsVerify.IsVisible = true;
                    BtnTekrarGonder.IsVisible = true;
                    lblHata.Text = string.Format("Kalan hak: {0}", Settings.TryCount);
                    break;
                case UserStates.SmsCodeResent:
                    pnlLogin.IsVisible = false;
                    pnlSmsVerify.IsVisible = true;
                    BtnTekrarGonder.IsVisible = false;
                    lblHata.Text = string.Format("Kalan hak: {0}", Settings.TryCount);
                    break;
                case UserStates.Locked:
                    pnlLogin.IsVisible = false;
                    pnlSmsVerify.IsVisible = false;
                    BtnTekrarGonder.IsVisible = false;
                    // Settings.LockedUntil is shown in local time.
                    lblHata.Text = string.Format("{0} e kadar hesap girişe kapatılmıştır!", Settings.LockedUntil.ToLocalTime().ToString());
                    break;
                case UserStates.LoggedIn:
                    lblHata.Text = "";
                    // The NavigationPage rooted at RootPage replaces Application.Current.MainPage,
                    // so this page is no longer in the navigation stack.
                    RootPage rootPage = new RootPage();
                    Application.Current.MainPage = new NavigationPage(rootPage);
                    break;

                default:
                    break;
            }

            // Clears the code entry after every render, including the default case, so a rejected
            // code must be typed again.
            SmsCode.Text = "";
        }

        /// <summary>
        /// Public entry through IValbenoPage that renders the current state without calling any
        /// API.
        /// </summary>
        public void InitPage()
        {
            OperatePage();
        }
    }
}
