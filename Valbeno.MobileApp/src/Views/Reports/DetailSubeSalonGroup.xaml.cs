/*
 * Report view that fills its list and summary labels from one SalonTipGroup handed to Bind after
 * construction. The group's Tip string decides the column header text and whether the
 * ToplamMusteri count is shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbeno.MobileApp.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetailSubeSalonGroup : ContentView
	{
        public DetailSubeSalonGroup ()
		{
			InitializeComponent ();
		}

        public void Bind(SalonTipGroup group)
        {
            // The group itself is the list source, so its items become the rows while its totals
            // fill the labels.
            lstData.ItemsSource = group;
            lblBaslik.Text = group.Tip;
            lblAdet.Text = $"{group.ToplamAdisyonAdet}";
            lblTutar.Text = $"{group.ToplamAdisyonTutar:n} ₺";
            switch (group.Tip)
            {
                case "MASA":
                    titleMusteri.IsVisible = true;
                    lblMusteri.IsVisible = true;
                    lblMusteri.Text = $"{group.ToplamMusteri}";
                    lblAdsHeader.Text = "MASA/ADS NO";
                    break;
                case "PAKET SATIŞ":
                    titleMusteri.IsVisible = false;
                    lblMusteri.IsVisible = false;
                    lblAdsHeader.Text = "MÜŞTERİ/ADS NO";
                    break;
                case "HIZLI SATIŞ":
                    titleMusteri.IsVisible = false;
                    lblMusteri.IsVisible = false;
                    lblAdsHeader.Text = "ADS NO";
                    break;
                // Any other Tip hides the count and leaves lblAdsHeader with whatever text it
                // already had.
                default:
                    titleMusteri.IsVisible = false;
                    lblMusteri.IsVisible = false;
                    break;
            }
        }
    }
}
