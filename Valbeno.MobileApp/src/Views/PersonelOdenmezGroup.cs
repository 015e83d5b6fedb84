/*
 * Groups one staff member's payment rows under a header showing their rounded percentage share of
 * a total.
 */
using System;
using System.Collections.Generic;
using Valbeno.ViewModels;

namespace Valbeno.MobileApp.Views
{
    public class PersonelOdenmezGroup : List<SubeHasilatPersonelOdemeModel>
    {
        public string PersonelAdi { get; set; }

        public string Baslik
        {
            get
            {
                return $"{PersonelAdi} (%{YuzdePay})";
            }
        }

        public decimal AraMiktarToplam { get; set; }

        public int YuzdePay { get; set; }

        public PersonelOdenmezGroup(string personelAdi, decimal araMiktarToplam, decimal toplamMiktar)
        {
            this.PersonelAdi = personelAdi;
            this.AraMiktarToplam = araMiktarToplam;
            // Throws when toplamMiktar is zero; Convert.ToInt32 rounds half to even, so 125 of
            // 1000 gives 12.5, stored as 12.
            this.YuzdePay = Convert.ToInt32((araMiktarToplam * 100) / toplamMiktar);
        }
    }
}
