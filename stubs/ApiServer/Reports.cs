// Stand-in for a branch machine: computes each mobile report's rows from the branch's sales in data.json.
using System.Globalization;
using Valbeno.ViewModels;

namespace Valbeno.ApiServer;

public static class Reports
{
    const string ZamanFormat = "dd.MM.yyyy HH:mm";

    public static object Run(ServerData data, Sube sube, CreateRequestWAModel request)
    {
        if (request.MobileReportId == 5)
            return SalonDetay(AdisyonBul(sube, request.Parameters));
        if (request.MobileReportId == 10)
            return IZIDetay(AdisyonBul(sube, request.Parameters));

        var rapor = data.Raporlar.FirstOrDefault(x => x.MobileReportId == request.MobileReportId);
        var sayfa = rapor?.PageName?.Split('.').Last();
        if (sayfa == "DetailSubeSalon")
            return Salon(sube);

        var kapananlar = Kapananlar(sube, request.Parameters);
        return sayfa switch
        {
            "DetailSubeHasilat" => Hasilat(kapananlar),
            "DetailSubePersonelHasilat" => PersonelHasilat(kapananlar),
            "DetailSubeSaatlikHasilat" => SaatlikHasilat(kapananlar),
            "DetailSubePerformans" => Performans(kapananlar),
            "DetailSubeUrunOdenmezAdetMiktar" => UrunAdetMiktar(kapananlar),
            "DetailSubeIZI" => IZI(sube, kapananlar),
            _ => null
        };
    }

    /// <summary>Revenue of the branch today: the paid (not ödenmez) payments of the checks closed today.</summary>
    public static decimal BugunkuHasilat(Sube sube) =>
        sube.Adisyonlar.Where(x => !x.Acik && x.KapanisZamani.Date == DateTime.Today).Sum(Hasilat);

    static decimal Hasilat(Adisyon adisyon) => adisyon.Odemeler.Where(x => !x.Odenmez).Sum(x => x.Tutar);

    static Adisyon AdisyonBul(Sube sube, string id) => sube.Adisyonlar.FirstOrDefault(x => x.Id == id);

    /// <summary>The closed checks whose closing time lies in "start|end".</summary>
    static List<Adisyon> Kapananlar(Sube sube, string parameters)
    {
        var parts = (parameters ?? "").Split('|');
        if (parts.Length != 2
            || !DateTime.TryParseExact(parts[0], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var start)
            || !DateTime.TryParseExact(parts[1], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var end))
            return new List<Adisyon>();

        return sube.Adisyonlar.Where(x => !x.Acik && x.KapanisZamani >= start && x.KapanisZamani <= end).ToList();
    }

    static List<SubeHasilatOdemeModel> Hasilat(List<Adisyon> adisyonlar) =>
        adisyonlar.SelectMany(x => x.Odemeler)
            .GroupBy(x => (x.Sekli, x.Odenmez))
            .Select(g => new SubeHasilatOdemeModel { ODEME_SEKLI = g.Key.Sekli, ODENMEZ = g.Key.Odenmez, TOPLAM = g.Sum(x => x.Tutar) })
            .ToList();

    static List<SubeHasilatPersonelOdemeModel> PersonelHasilat(List<Adisyon> adisyonlar) =>
        adisyonlar.SelectMany(a => a.Odemeler.Select(o => (a.Personel, o)))
            .GroupBy(x => (x.Personel, x.o.Sekli, x.o.Odenmez))
            .Select(g => new SubeHasilatPersonelOdemeModel
            {
                PERSONEL_ID = g.Key.Personel,
                PERSONEL_ADSOYAD = g.Key.Personel,
                ODEME_SEKLI = g.Key.Sekli,
                ODENMEZ = g.Key.Odenmez,
                TOPLAM = g.Sum(x => x.o.Tutar)
            })
            .ToList();

    static List<SubeHasilatSaatlikModel> SaatlikHasilat(List<Adisyon> adisyonlar) =>
        adisyonlar.GroupBy(x => (x.KapanisZamani.Date, x.KapanisZamani.Hour))
            .Select(g => new SubeHasilatSaatlikModel
            {
                GUN = int.Parse(g.Key.Date.ToString("yyyyMMdd")),
                SAAT = g.Key.Hour,
                ARALIK = $"{g.Key.Hour:00}:00-{(g.Key.Hour + 1) % 24:00}:00",
                TOPLAM = g.Sum(Hasilat)
            })
            .ToList();

    static List<SubePerformansModel> Performans(List<Adisyon> adisyonlar)
    {
        var adsSayi = adisyonlar.Count;
        var musteri = adisyonlar.Sum(x => x.Oturan);
        var hasilat = adisyonlar.Sum(Hasilat);
        return new List<SubePerformansModel>
        {
            new SubePerformansModel
            {
                AdsSayi = adsSayi,
                MüsteriSay = musteri,
                Hasilat = hasilat,
                Rasyo1 = adsSayi == 0 ? 0 : Math.Round(hasilat / adsSayi, 2),
                Rasyo2 = adsSayi == 0 ? 0 : Math.Round((decimal)musteri / adsSayi, 2),
                Rasyo3 = musteri == 0 ? 0 : Math.Round(hasilat / musteri, 2)
            }
        };
    }

    static List<SubeSalonModel> Salon(Sube sube) =>
        sube.Adisyonlar.Where(x => x.Acik)
            .Select(x => new SubeSalonModel
            {
                TIP = x.Tip,
                ADISYON_ID = x.Id,
                ADISYON_AD = x.Ad,
                ACILIS_ZAMAN = x.AcilisZamani.ToString(ZamanFormat),
                TUTAR = x.Urunler.Where(s => s.IZI == null).Sum(s => s.Tutar),
                OTURAN_SAYI = x.Oturan,
                PERSONEL = x.Personel
            })
            .ToList();

    /// <summary>Report 5: the products on one check; complimentary lines come apart with no charge.</summary>
    static List<SubeSalonDetayModel> SalonDetay(Adisyon adisyon) =>
        (adisyon?.Urunler ?? new List<Satir>()).Where(x => x.IZI == null || x.IZI == "İKRAM")
            .GroupBy(x => (x.Urun, Ikram: x.IZI == "İKRAM"))
            .Select(g => new SubeSalonDetayModel
            {
                URUN_ADI = g.Key.Urun,
                IKRAM = g.Key.Ikram,
                TOPLAM_ADET = g.Sum(x => x.Adet),
                TOPLAM_FIYAT = g.Key.Ikram ? 0 : g.Sum(x => x.Tutar)
            })
            .ToList();

    static List<SubeUrunOdenmezAdetMiktarModel> UrunAdetMiktar(List<Adisyon> adisyonlar) =>
        adisyonlar.SelectMany(a => a.Urunler.Where(s => s.IZI == null).Select(s => (a.Odenmez, s)))
            .GroupBy(x => (x.s.Tip, x.s.Urun, x.Odenmez))
            .Select(g => new SubeUrunOdenmezAdetMiktarModel
            {
                URUN_TIPI = g.Key.Tip,
                URUN_ADI = g.Key.Urun,
                DURUM = g.Key.Odenmez ? "Ödenmez" : "Ödendi",
                ADET = g.Sum(x => x.s.Adet),
                MIKTAR = g.Sum(x => x.s.Tutar)
            })
            .ToList();

    static List<SubeIZIModel> IZI(Sube sube, List<Adisyon> adisyonlar) =>
        adisyonlar.Where(a => a.Urunler.Any(s => s.IZI != null))
            .Select(a =>
            {
                decimal Tutar(string izi) => a.Urunler.Where(s => s.IZI == izi).Sum(s => s.Tutar);
                int Adet(string izi) => (int)a.Urunler.Where(s => s.IZI == izi).Sum(s => s.Adet);
                return new SubeIZIModel
                {
                    SubeId = sube.SubeId,
                    ADISYON_ID = a.Id,
                    ADISYON_AD = a.Ad,
                    ACILIS_ZAMAN = a.AcilisZamani.ToString(ZamanFormat),
                    KAPANIS_ZAMAN = a.KapanisZamani.ToString(ZamanFormat),
                    IADE_ADET = Adet("İADE"),
                    ZAYI_ADET = Adet("ZAYİ"),
                    IKRAM_ADET = Adet("İKRAM"),
                    IADE_TUTAR = Tutar("İADE"),
                    ZAYI_TUTAR = Tutar("ZAYİ"),
                    IKRAM_TUTAR = Tutar("İKRAM"),
                    TOPLAM_TUTAR = Tutar("İADE") + Tutar("ZAYİ") + Tutar("İKRAM")
                };
            })
            .ToList();

    /// <summary>Report 10: every line of one check, İ/Z/İ lines with their status, note, staff and time.</summary>
    static List<SubeIZIDetayModel> IZIDetay(Adisyon adisyon) =>
        (adisyon?.Urunler ?? new List<Satir>())
            .Select(x => new SubeIZIDetayModel
            {
                IZI_DURUM = x.IZI ?? "",
                URUN_ADI = x.Urun,
                ADET = x.Adet,
                FIYAT = x.Fiyat,
                TARIH = x.IZI == null ? "" : Adisyon.Zaman(adisyon.Gun, x.IZISaat).ToString(ZamanFormat),
                ACIKLAMA = x.Aciklama ?? "",
                PERSONEL = x.IZIPersonel ?? ""
            })
            .ToList();
}
