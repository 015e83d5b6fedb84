/*
 * Plain mutable data holder with public get/set properties and no logic, validation or defaults.
 */
namespace Valbeno.MobileApp.Views
{
    public class IziAyrintiModel
    {
        public int SubeId { get; set; }
        public string ADISYON_ID { get; set; }
        public string ADISYON_AD { get; set; }
        /// <summary>
        /// ACILIS_ZAMAN and KAPANIS_ZAMAN are strings, so no date parsing or format check happens
        /// here.
        /// </summary>
        public string ACILIS_ZAMAN { get; set; }
        public string KAPANIS_ZAMAN { get; set; }
        public string PERSONEL { get; set; }
        public decimal TOPLAM_TUTAR { get; set; }
        public decimal TOPLAM_ADET { get; set; }
        public string ADET_DETAY { get; set; }
        public string TUTAR_DETAY { get; set; }
    }
}
