/*
 * Defines a blue label that opens a detail page when tapped. Adisyon is a bindable property,
 * two-way by default, holding an AdisyonDetay. The constructor attaches one tap recognizer, which
 * pushes a modal NavigationPage wrapping SalonAdisyonDetayPage. Adisyon is read at tap time, so
 * whatever value the binding holds at that moment is passed to the page.
 */
using Valbeno.MobileApp.Services;
using Valbeno.MobileApp.Views;
using Valbeno.MobileApp.Views.Reports;
using Valbeno.ViewModels;
using System;
using Xamarin.Forms;

namespace Valbeno.MobileApp.Lib
{
    public class SimpleLinkLabel : Label
    {
        public static readonly BindableProperty AdisyonProperty = BindableProperty.Create(propertyName: "Adisyon",
         returnType: typeof(AdisyonDetay),
         declaringType: typeof(SimpleLinkLabel),
         defaultValue: null,
         defaultBindingMode: BindingMode.TwoWay);

        public AdisyonDetay Adisyon
        {
            get
            {
                return (AdisyonDetay)GetValue(AdisyonProperty);
            }
            set
            {
                SetValue(AdisyonProperty, value);
            }
        }

        public SimpleLinkLabel()
        {
            TextColor = Color.Blue;

            var TapGestureRecognizer = new TapGestureRecognizer();
            TapGestureRecognizer.Tapped += async (s, e) =>
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(new SalonAdisyonDetayPage(Adisyon)));
            };
            GestureRecognizers.Add(TapGestureRecognizer);
        }
    }
}
