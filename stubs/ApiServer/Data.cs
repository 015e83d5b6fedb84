// Stand-in for the web service's database and the branches' sales: the shape of stubs/ApiServer/data.json.
// Times are a day offset from today (Gun) plus a time of day, so the data is always current.
namespace Valbeno.ApiServer;

public class ServerData
{
    public List<Kullanici> Kullanicilar { get; set; }
    public List<Rapor> Raporlar { get; set; }
    public List<Firma> Firmalar { get; set; }
}

public class Kullanici
{
    public string KullaniciAdi { get; set; }
    public string Sifre { get; set; }
    public string Telefon { get; set; }
    public List<int> Firmalar { get; set; }
    public List<int> Raporlar { get; set; }
}

public class Rapor
{
    public int MobileReportId { get; set; }
    public string Title { get; set; }
    public string PageName { get; set; }
}

public class Firma
{
    public int FirmaId { get; set; }
    public string FirmaAdi { get; set; }
    public List<Sube> Subeler { get; set; }
}

public class Sube
{
    public int SubeId { get; set; }
    public string SubeAdi { get; set; }
    public bool Online { get; set; }
    public List<Adisyon> Adisyonlar { get; set; }
}

public class Adisyon
{
    public string Id { get; set; }
    public string Ad { get; set; }
    public string Tip { get; set; }
    public int Oturan { get; set; }
    public string Personel { get; set; }
    public int Gun { get; set; }
    public string Acilis { get; set; }
    public string Kapanis { get; set; }
    public List<Satir> Urunler { get; set; }
    public List<Odeme> Odemeler { get; set; }

    public bool Acik => Kapanis == null;
    public DateTime AcilisZamani => Zaman(Gun, Acilis);
    public DateTime KapanisZamani => Zaman(Gun, Kapanis);
    /// <summary>Ödenmez when every payment of the check is ödenmez.</summary>
    public bool Odenmez => Odemeler.Count > 0 && Odemeler.All(x => x.Odenmez);

    public static DateTime Zaman(int gun, string saat) => DateTime.Today.AddDays(gun).Add(TimeSpan.Parse(saat));
}

public class Satir
{
    public string Urun { get; set; }
    public string Tip { get; set; }
    public decimal Adet { get; set; }
    public decimal Fiyat { get; set; }
    /// <summary>İADE, ZAYİ or İKRAM; null for a plain line.</summary>
    public string IZI { get; set; }
    public string Aciklama { get; set; }
    public string IZIPersonel { get; set; }
    public string IZISaat { get; set; }

    public decimal Tutar => Adet * Fiyat;
}

public class Odeme
{
    public string Sekli { get; set; }
    public decimal Tutar { get; set; }
    public bool Odenmez { get; set; }
}
