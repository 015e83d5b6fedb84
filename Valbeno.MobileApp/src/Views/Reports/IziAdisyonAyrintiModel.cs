/*
 * Holds one row of data for display. Quantity and price keep their raw values but are rounded to
 * two decimals each time they are read. Any non-blank IZI_DURUM turns the row's text color red.
 */
using System;
using Xamarin.Forms;
using Acr.UserDialogs;
using Plugin.Settings;

namespace Valbeno.MobileApp.Views.Reports
{
    #region model
    public class IziAdisyonAyrintiModel
    {
        private decimal adet;

        public decimal ADET
        {
            // The stored value stays unrounded, so reads are rounded but never change it; for
            // example, 2.345 reads as 2.35 and -2.345 reads as -2.35.
            get { return decimal.Round(adet, 2, MidpointRounding.AwayFromZero); }
            set { this.adet = value; }
        }

        private decimal fiyat;

        public decimal FIYAT
        {
            get { return decimal.Round(fiyat, 2, MidpointRounding.AwayFromZero); }
            set { this.fiyat = value; }
        }

        public string IZI_DURUM { get; set; }
        public string URUN_ADI { get; set; }
        public string TARIH { get; set; }
        public string ACIKLAMA { get; set; }

        public bool HasIZI
        {
            get
            {
                // Text made only of whitespace counts as absent, so "  " gives false.
                return !String.IsNullOrWhiteSpace(this.IZI_DURUM);
            }
        }
        public Color CustomTextColor
        {
            get
            {
                return this.HasIZI ? Color.Red : Color.Default;
            }
        }

        public string PERSONEL { get; set; }
    }
    #endregion
}
