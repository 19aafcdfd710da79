/*
 * Fetches each bulletin endpoint of the running service and compares chosen columns of the parsed
 * rows with fixed strings. The class is in the xUnit collection "service", so it never runs in
 * parallel with other classes in that collection. Numbers are compared as text with a comma
 * decimal separator, as in "11,5".
 */
using Xunit;

// Bulletins: Bulten, BultenAnlik, BultenAylik, BultenGunluk, BultenGunlukAnlik, UyeIslemHacmi.
[Collection("service")]
public class BultenTests
{
    /// <summary>
    /// Fetches a URL and parses its body into rows keyed by column name. The status code is dropped
    /// here, so tests that check the status call Service.Get themselves.
    /// </summary>
    static List<Dictionary<string, string>> Rows(string url) => Service.Rows(Service.Get(url).Body);

    [Fact]
    public void BultenAylikGivesTheMonthsProductsWithNames()
    {
        var wheat = Rows("BultenAylik.ashx?AY=5&YIL=2026").Single(r => r["MALKOD"] == "101");
        Assert.Equal(new[] { "Cereals", "Trigo", "Bread Wheat", "Trigo Panificable", "10", "12", "11,5", "4000", "46000", "SERBEST", "3" },
            new[] { wheat["ANAGRUP_ENG"], wheat["ALTGRUP_ISP"], wheat["MAL_ENG"], wheat["MAL_ISP"], wheat["MINFIYAT"], wheat["MAXFIYAT"], wheat["ORTFIYAT"], wheat["MIKTAR"], wheat["TUTAR"], wheat["SATIS"], wheat["MUAMELE"] });
    }

    [Fact]
    public void BultenAylikCountsTheLastDayOfDecember()
    {
        var barley = Rows("BultenAylik.ashx?AY=12&YIL=2025").Single();
        Assert.Equal(new[] { "201", "500", "9" }, new[] { barley["MALKOD"], barley["MIKTAR"], barley["ORTFIYAT"] });
    }

    [Theory]
    [InlineData("BultenAylik.ashx?AY=4&YIL=2026")]
    [InlineData("BultenAnlik.ashx?Tarih=17.05.2026")]
    public void ABulletinOfNoTradeGivesTheZeroRow(string url)
    {
        var (status, body) = Service.Get(url);
        // A bulletin with no trades still answers with a body, but with status 400 and a single
        // row whose MINFIYAT is "0".
        Assert.Equal(400, status);
        Assert.Equal("0", Service.Rows(body).Single()["MINFIYAT"]);
    }

    [Fact]
    public void BultenAnlikGivesTheDaysProducts()
    {
        var rows = Rows("BultenAnlik.ashx?Tarih=18.05.2026");
        // The codes are sorted before comparing, so this check does not depend on the order the
        // service returns its rows in.
        Assert.Equal(new[] { "101", "201" }, rows.Select(r => r["KOD"]).OrderBy(k => k));
        var wheat = rows.Single(r => r["KOD"] == "101");
        Assert.Equal(new[] { "Bread Wheat", "10", "12", "11,5", "4000" }, new[] { wheat["MAL_ENG"], wheat["MINFIYAT"], wheat["MAXFIYAT"], wheat["ORTFIYAT"], wheat["MIKTAR"] });
    }

    [Fact]
    public void BultenGunlukAnlikGivesTheGivenDayOrToday()
    {
        var wheat = Rows("BultenGunlukAnlik.ashx?tarih=18.05.2026").Single(r => r["KOD"] == "101");
        Assert.Equal(new[] { "Ekmeklik Buğday", "10", "12", "11,5", "4000", "46000", "SERBEST", "KG", "3", "Hububat" },
            new[] { wheat["UrunAdi"], wheat["MinFiyat"], wheat["MaxFiyat"], wheat["OrtFiyat"], wheat["Miktar"], wheat["IslTut"], wheat["Satis"], wheat["Birimi"], wheat["MuamAd"], wheat["Ust3Adi"] });
        var today = Rows("BultenGunlukAnlik.ashx").Single();
        Assert.Equal(("101", "700"), (today["KOD"], today["Miktar"]));
    }

    [Fact]
    public void BultenGunlukGivesADayAWeekOrAMonth()
    {
        var day = Rows("BultenGunluk.ashx?TARIH=15.06.2019").Single();
        Assert.Equal(new[] { "Ekmeklik Buğday", "9", "2000", "SERBEST", "1" }, new[] { day["UrunAdi"], day["OrtFiyat"], day["Miktar"], day["Satis"], day["id"] });
        Assert.Equal(new[] { "Arpa", "Ekmeklik Buğday" }, Rows("BultenGunluk.ashx?TARIH=15.06.2019&HAFTA=1").Select(r => r["UrunAdi"]));
        Assert.Equal(new[] { "Arpa", "Ekmeklik Buğday" }, Rows("BultenGunluk.ashx?YIL=2019&AY=6").Select(r => r["UrunAdi"]));
        Assert.Equal(new[] { "4" }, Rows("BultenGunluk.ashx?AY=1").Select(r => r["id"]));
    }

    [Fact]
    public void BultenGunlukAfter2020ReadsTheBbsBulletin()
    {
        var rows = Rows("BultenGunluk.ashx?TARIH=18.05.2026");
        // Unlike the day bulletin above, this assertion compares in returned order, so the rows
        // must come back as 101 first and then 201.
        Assert.Equal(new[] { "101", "201" }, rows.Select(r => r["UrunKodu"]));
        // TescilTarihi is expected as day.month.year with the time part, "18.05.2026 00:00:00",
        // even though the query gives only a date.
        Assert.Equal(new[] { "1", "18.05.2026 00:00:00", "11,5", "2" }, new[] { rows[0]["id"], rows[0]["TescilTarihi"], rows[0]["AvgFiyat"], rows[0]["IslemSayisi"] });
    }

    [Fact]
    public void BultenGivesEveryDayOrOneDay()
    {
        Assert.Equal(3, Rows("Bulten.ashx").Count);
        var day = Rows("Bulten.ashx?tarih=2026.05.18");
        Assert.Equal(new[] { "Arpa", "Buğday" }, day.Select(r => r["MAL_ADI"]));
        Assert.Equal(new[] { "2", "10", "12", "11,26" }, new[] { day[1]["id"], day[1]["MinFiyat"], day[1]["MaxFiyat"], day[1]["OrtFiyat"] });
    }

    [Fact]
    public void UyeIslemHacmiGivesTheMembersQuantitiesThisYear()
    {
        var row = Rows("UyeIslemHacmi.ashx?UYENO=1003").Single();
        Assert.Equal(new[] { "1003", "300", "400", "Ekmeklik Buğday", "Buğday", "Hububat", "KG" },
            new[] { row["UYENO"], row["GIRDI"], row["CIKTI"], row["MALADI"], row["USTGRUP"], row["ANAGRUP"], row["ESASBRM"] });
        var (status, body) = Service.Get("UyeIslemHacmi.ashx");
        // With no UYENO the service answers 400 and puts the message "Sorgu Boş" in the UYENO
        // column of its first row instead of a member number.
        Assert.Equal((400, "Sorgu Boş"), (status, Service.Rows(body)[0]["UYENO"]));
    }
}
