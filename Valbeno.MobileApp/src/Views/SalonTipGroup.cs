/*
 * Holds a list of AdisyonDetay rows together with a Tip label and summary totals, so one object
 * carries both the rows and their aggregate values.
 */
using System.Collections.Generic;

namespace Valbeno.MobileApp.Views
{
    public class SalonTipGroup : List<AdisyonDetay>
    {
        public string Tip { get; set; }
        public decimal ToplamAdisyonAdet { get; set; }
        public decimal ToplamAdisyonTutar { get; set; }
        public int ToplamMusteri { get; set; }
        public string SubeId { get; set; }

        /// <summary>
        /// Takes the totals as given instead of computing them from the items, and the list itself
        /// starts empty; SubeId stays null until set separately.
        /// </summary>
        public SalonTipGroup(string tip, decimal toplamAdisyonAdet, decimal toplamAdisyonTutar, int toplamMusteri)
        {
            Tip = tip;
            ToplamAdisyonAdet = toplamAdisyonAdet;
            ToplamAdisyonTutar = toplamAdisyonTutar;
            ToplamMusteri = toplamMusteri;
        }
    }
    public class AdisyonDetay
    {
        public string AdisyonId { get; set; }
        public string AdisyonAd { get; set; }
        public string AcilisZamani { get; set; }
        public decimal Tutar { get; set; }
        public string Personel { get; set; }
        public string SubeId { get; set; }
        public int Oturan { get; set; }
    }
}
