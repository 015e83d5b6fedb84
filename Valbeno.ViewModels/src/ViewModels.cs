/*
 * Plain data classes for a reporting view layer; none of them calls another, and only FirmaModel
 * nests another type through its Subeler list. Many decimal properties keep the raw value in a
 * private field and round it to two places each time it is read. SubeIZIModel goes further: its
 * count total and its two detail strings are computed from the individual counts and amounts, not
 * taken from what was assigned.
 */
using System;
using System.Collections.Generic;

namespace Valbeno.ViewModels
{
    public class AvailableMobileReportModel
    {
        public String Title { get; set; }
        public int MobileReportId { get; set; }
        public String PageName { get; set; }
    }

    public class FirmaKullaniciYetkiModel
    {
        /// <summary>
        /// The defaults match what the CLR would assign anyway; SubeKullaniciYetkiler has no
        /// initializer and stays null until assigned.
        /// </summary>
        public int FirmaId { get; set; } = 0;
        public String FirmaAdi { get; set; } = null;
        public List<SubeKullaniciYetkiModel> SubeKullaniciYetkiler { get; set; }
    }

    public class SubeKullaniciYetkiModel
    {
        public int SubeId { get; set; } = 0;
        public String SubeAdi { get; set; }
        public bool HasRole { get; set; } = false;
    }

    public class SignalRMessageModel
    {
        public String Name { get; set; }
        public String Message { get; set; }
    }

    /// <summary>
    /// RequestGetModel and RequestPostModel share RequestId, the only field that can link a
    /// response to its request.
    /// </summary>
    public class RequestGetModel
    {
        public long RequestId { get; set; }
        public String ReportScript { get; set; }
    }
    
    public class RequestPostModel
    {
        public long RequestId { get; set; }
        /// <summary>
        /// ResponseObj and ResponseException are both plain strings, so IsValidResponse is the only
        /// field here that tells which outcome was recorded.
        /// </summary>
        public bool IsValidResponse { get; set; }
        public String ResponseObj { get; set; }
        public String ResponseException { get; set; }
    }

    public class SubeHasilatPersonelOdemeModel
    {
        public String PERSONEL_ID { get; set; }
        public String PERSONEL_ADSOYAD { get; set; }
        public String ODEME_SEKLI { get; set; }
        public decimal TOPLAM { get; set; }
        public bool ODENMEZ { get; set; }
    }

    public class SubeHasilatSaatlikModel
    {
        public int GUN { get; set; }
        public int SAAT { get; set; }
        public decimal TOPLAM { get; set; }

        public String ARALIK { get; set; }
    }

    public class SubeHasilatSaatlikMobilModel
    {
        /// <summary>
        /// ORDER is a separate field from ARALIK, so ordering does not depend on sorting the ARALIK
        /// strings.
        /// </summary>
        public int ORDER { get; set; }

        public String ARALIK { get; set; }
        public decimal TOPLAM { get; set; }
        public decimal ARA_TOPLAM { get; set; }
    }


    public class SubeIZIDetayModel
    {
        private decimal adet;
        private decimal fiyat;
        public String IZI_DURUM { get; set; }
        public String URUN_ADI { get; set; }
        /// <summary>
        /// The raw value is stored unchanged and rounded only when read, with midpoint values moved
        /// away from zero: 2.345 reads as 2.35 and -2.345 as -2.35, where banker's rounding would
        /// give 2.34.
        /// </summary>
        public decimal ADET
        {
            get => decimal.Round(adet, 2, MidpointRounding.AwayFromZero);
            set { adet = value; }
        }
        public decimal FIYAT
        {
            get => decimal.Round(fiyat, 2, MidpointRounding.AwayFromZero);
            set { fiyat = value; }
        }
        public String TARIH { get; set; }
        public String ACIKLAMA { get; set; }
        public String PERSONEL { get; set; }
    }

    public class SubePerformansModel
    {
        public int AdsSayi { get; set; }
        public int MüsteriSay { get; set; }
        public decimal Hasilat { get; set; }
        public decimal Rasyo1 { get; set; }
        public decimal Rasyo2 { get; set; }
        public decimal Rasyo3 { get; set; }
    }

    public class SubeSalonDetayModel
    {
        private decimal toplam_adet;
        private decimal toplam_fiyat;
        public String URUN_ADI { get; set; }
        /// <summary>
        /// Same read-time two-place rounding as SubeIZIDetayModel.ADET; the stored field keeps full
        /// precision.
        /// </summary>
        public decimal TOPLAM_ADET
        {
            get => decimal.Round(toplam_adet, 2, MidpointRounding.AwayFromZero);
            set { toplam_adet = value; }
        }
        public decimal TOPLAM_FIYAT
        {
            get => decimal.Round(toplam_fiyat, 2, MidpointRounding.AwayFromZero);
            set { toplam_fiyat = value; }
        }
        public bool IKRAM { get; set; }
    }

    public class SubeIZIModel
    {
        private decimal ikramTutar;
        private decimal iadeTutar;
        private decimal zayiTutar;
        private decimal toplamTutar;
        private decimal toplamAdet;
        private String adetDetay;
        private String tutarDetay;

        public int SubeId { get; set; }
        public String ADISYON_ID { get; set; }
        public String ADISYON_AD { get; set; }
        public String ACILIS_ZAMAN { get; set; }
        public String KAPANIS_ZAMAN { get; set; }

        /// <summary>
        /// The four amount properties round on read, so TUTAR_DETAY below shows rounded amounts
        /// while the fields keep their exact values.
        /// </summary>
        public decimal IKRAM_TUTAR
        {
            get => decimal.Round(ikramTutar, 2, MidpointRounding.AwayFromZero);
            set { ikramTutar = value; }
        }
        public decimal IADE_TUTAR
        {
            get => decimal.Round(iadeTutar, 2, MidpointRounding.AwayFromZero);
            set { iadeTutar = value; }
        }
        public decimal ZAYI_TUTAR
        {
            get => decimal.Round(zayiTutar, 2, MidpointRounding.AwayFromZero);
            set { zayiTutar = value; }
        }
        public decimal TOPLAM_TUTAR
        {
            get => decimal.Round(toplamTutar, 2, MidpointRounding.AwayFromZero);
            set { toplamTutar = value; }
        }
        /// <summary>
        /// Counts start at zero, so TOPLAM_ADET and ADET_DETAY give 0 and "(0/0/0)" for a fresh
        /// instance.
        /// </summary>
        public int IKRAM_ADET { get; set; } = 0;
        public int IADE_ADET { get; set; } = 0;
        public int ZAYI_ADET { get; set; } = 0;
        /// <summary>
        /// The getter sums the three int counts (IKRAM 3, IADE 1, ZAYI 2 gives 6); a value passed
        /// to the setter goes into toplamAdet, which nothing reads, so it never changes what is
        /// returned.
        /// </summary>
        public decimal TOPLAM_ADET
        {
            get => IKRAM_ADET + IADE_ADET + ZAYI_ADET;
            set { toplamAdet = value; }
        }
        public String ADET_DETAY
        {
            // The order is IADE/ZAYI/IKRAM, not the declaration order: IADE 1, ZAYI 2, IKRAM 3
            // gives "(1/2/3)". As with TOPLAM_ADET, an assigned string is stored but never
            // returned.
            get => String.Format("({0}/{1}/{2})", IADE_ADET, ZAYI_ADET, IKRAM_ADET);
            set { adetDetay = value; }
        }
        public String TUTAR_DETAY
        {
            // Uses the rounded amounts in the same IADE/ZAYI/IKRAM order; String.Format without a
            // provider uses the current culture, so the decimal separator can be a comma or a
            // point.
            get => String.Format("({0}/{1}/{2})", IADE_TUTAR, ZAYI_TUTAR, IKRAM_TUTAR);
            set { tutarDetay = value; }
        }
    }

    public class SubeSalonModel
    {
        private decimal tutar;
        public String TIP { get; set; }
        public String ADISYON_ID { get; set; }
        public String ADISYON_AD { get; set; }
        public String ACILIS_ZAMAN { get; set; }
        /// <summary>
        /// Same read-time two-place, away-from-zero rounding as the other decimal models.
        /// </summary>
        public decimal TUTAR
        {
            get => decimal.Round(tutar, 2, MidpointRounding.AwayFromZero);
            set { tutar = value; }
        }
        public int OTURAN_SAYI { get; set; }
        public String PERSONEL { get; set; }
    }

    public class SubeUrunAdetMiktarModel
    {
        private decimal adet;
        private decimal miktar;
        public String URUN_TIPI { get; set; }
        public String URUN_ADI { get; set; }
        public decimal ADET
        {
            get => decimal.Round(adet, 2, MidpointRounding.AwayFromZero);
            set { adet = value; }
        }
        public decimal MIKTAR
        {
            get => decimal.Round(miktar, 2, MidpointRounding.AwayFromZero);
            set { miktar = value; }
        }
    }

    public class SubeHasilatOdemeModel
    {
        public string ODEME_SEKLI { get; set; }
        public decimal TOPLAM { get; set; }
        public bool ODENMEZ { get; set; }
    }

    public class SendSMSModel
    {
        public string Message { get; set; }
    }
    public class CreateRequestWAModel
    {
        public int MobileReportId { get; set; }
        public string Parameters { get; set; }
        public int SubeId { get; set; }
    }

    public class SubeHasilatModel
    {
        public string SubeAdi { get; set; }
        public int SubeId { get; set; }
        /// <summary>
        /// Hasilat and the time fields are nullable, so a missing value stays null instead of
        /// becoming 0 or a default date.
        /// </summary>
        public double? Hasilat { get; set; }
        public DateTime? SonGuncelleme { get; set; }
        public bool Online { get; set; }
        public DateTime? LastOnline { get; set; }
    }

    public class FirmaModel
    {
        public FirmaModel()
        {
            // The constructor makes Subeler an empty list so callers can add to it at once; it is
            // null again only if it is explicitly set to null.
            Subeler = new List<SubeHasilatModel>();
        }
        public string FirmaAdi { get; set; }
        public string Kullanici { get; set; }
        /// <summary>
        /// ToplamHasilat is set independently; nothing in this class sums the Hasilat values in
        /// Subeler.
        /// </summary>
        public double? ToplamHasilat { get; set; }
        public List<SubeHasilatModel> Subeler { get; set; }
    }

    public class SubeUrunOdenmezAdetMiktarModel
    {
        private decimal adet;
        private decimal miktar;
        public String URUN_TIPI { get; set; }
        public String URUN_ADI { get; set; }
        /// <summary>
        /// Rounds on read exactly like SubeUrunAdetMiktarModel; this class differs only by the
        /// extra DURUM string.
        /// </summary>
        public decimal ADET
        {
            get => decimal.Round(adet, 2, MidpointRounding.AwayFromZero);
            set { adet = value; }
        }
        public decimal MIKTAR
        {
            get => decimal.Round(miktar, 2, MidpointRounding.AwayFromZero);
            set { miktar = value; }
        }
        public string DURUM { get; set; }
    }
}
