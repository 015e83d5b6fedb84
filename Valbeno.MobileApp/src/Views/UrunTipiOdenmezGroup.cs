/*
 * Holds SubeUrunOdenmezAdetMiktarModel rows of one product type as a list group, with count and
 * quantity subtotals and a header showing the group's share of a grand quantity total.
 */
using Valbeno.MobileApp.Lib;
using Valbeno.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Acr.UserDialogs;
using System.Collections.Generic;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using System;

namespace Valbeno.MobileApp.Views
{
    public class UrunTipiOdenmezGroup : List<SubeUrunOdenmezAdetMiktarModel>
    {
        public string UrunTipiAdi { get; set; }
        public string Baslik { get { return string.Format("{0} (%{1})", UrunTipiAdi, YuzdePay); } }
        public decimal AraAdetToplam { get; set; }
        public decimal AraMiktarToplam { get; set; }
        public int YuzdePay { get; set; }

        public UrunTipiOdenmezGroup(string urunTipiAdi, decimal araToplam, decimal araMiktarToplam, decimal toplamMiktar) : base()
        {
            UrunTipiAdi = urunTipiAdi;
            AraAdetToplam = araToplam;
            AraMiktarToplam = araMiktarToplam;
            // Rounds to the nearest whole percent, halves to even: 25 of 80 gives 31.25, so 31 and
            // a header of "name (%31)"; a toplamMiktar of zero throws DivideByZeroException.
            YuzdePay = Convert.ToInt32(((araMiktarToplam * 100) / toplamMiktar));
        }
    }
}
