/*
 * Defines a blue label that opens a detail page when tapped. Adisyon is a bindable property,
 * two-way by default, holding an IziAyrintiModel. The constructor attaches one tap recognizer,
 * which pushes a modal NavigationPage wrapping IZIAdisyonDetayPage. Adisyon is read when the tap
 * happens rather than when the label is built, so later binding updates decide which model the
 * page receives.
 */
using Valbeno.MobileApp.Services;
using Valbeno.MobileApp.Views;
using Valbeno.MobileApp.Views.Reports;
using Valbeno.ViewModels;
using System;
using Xamarin.Forms;

namespace Valbeno.MobileApp.Lib
{
    public class IZILinkLabel : Label
    {
        public static readonly BindableProperty AdisyonProperty = BindableProperty.Create(propertyName: "Adisyon",
         returnType: typeof(IziAyrintiModel),
         declaringType: typeof(IZILinkLabel),
         defaultValue: null,
         defaultBindingMode: BindingMode.TwoWay);

        public IziAyrintiModel Adisyon
        {
            get
            {
                return (IziAyrintiModel)GetValue(AdisyonProperty);
            }
            set
            {
                SetValue(AdisyonProperty, value);
            }
        }

        public IZILinkLabel()
        {
            TextColor = Color.Blue;

            var TapGestureRecognizer = new TapGestureRecognizer();
            TapGestureRecognizer.Tapped += async (s, e) =>
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(new IZIAdisyonDetayPage(Adisyon)));
            };
            GestureRecognizers.Add(TapGestureRecognizer);
        }
    }
}
