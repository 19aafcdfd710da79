/*
 * Checks the sales, registration and dynamic report handlers against fixed sample rows, comparing
 * the names and figures as the strings the JSON carries. Dil picks the language of product names:
 * 2 gives English names and 1 gives Turkish names. TescilTarihli answers a 2019 range and a 2026
 * range with different column names.
 */
using Xunit;

// Sales and registrations: SatisVerileriTarihli, UrunCesitSatisTarihli, TescilTarihli, DinamikRapor's procedure.
[Collection("service")]
public class SatisTests
{
    /// <summary>
    /// Takes a URL and returns its rows, so it only suits answers that come back as JSON.
    /// </summary>
    static List<Dictionary<string, string>> Rows(string url) => Service.Rows(Service.Get(url).Body);

    [Fact]
    public void SatisVerileriTarihliGivesEnglishNames()
    {
        // With Mal left empty, both sample products come back.
        var rows = Rows("SatisVerileriTarihli.ashx?Baslangic=2019-01-01&Bitis=2019-12-31&Mal=&Dil=2");
        Assert.Equal(new[] { "Bread Wheat", "Barley" }, rows.Select(r => r["MALADI"]));
        Assert.Equal(new[] { "15.06.2019 00:00:00", "101", "2000", "9", "9", "6", "2019", "1", "Wheat", "Bezostaja" },
            new[] { rows[0]["TARIH"], rows[0]["MAL"], rows[0]["KILO"], rows[0]["EnAz"], rows[0]["FIYAT"], rows[0]["Ay"], rows[0]["Yil"], rows[0]["Adet"], rows[0]["ALTGRUPADI"], rows[0]["CESIT"] });
    }

    [Fact]
    public void UrunCesitSatisTarihliNarrowsToAGroup()
    {
        // Mal=20 leaves a single row, and that row's ALTKOD is 20.
        var row = Rows("UrunCesitSatisTarihli.ashx?Baslangic=2019-01-01&Bitis=2019-12-31&Mal=20").Single();
        Assert.Equal(new[] { "201", "Arpa", "1000", "10", "20", "1", "7", "Hububat", "Arpa", "Tokak" },
            new[] { row["MAL"], row["MALADI"], row["KILO"], row["Protein"], row["ALTKOD"], row["USTKOD"], row["FIYAT"], row["USTGRUPAD"], row["ALTGRUPADI"], row["CESIT"] });
    }

    [Theory]
    [InlineData("SatisVerileriTarihli.ashx")]
    [InlineData("UrunCesitSatisTarihli.ashx")]
    public void ASalesQueryWithoutDatesFindsNothing(string url)
    {
        // Without dates the status is still 200, but the body carries an Object not found text
        // instead of rows, so it is read raw.
        var (status, body) = Service.Get(url);
        Assert.Equal(200, status);
        Assert.Contains("Object not found", body);
    }

    [Fact]
    public void TescilTarihliBefore2021ReadsTheProcedure()
    {
        var rows = Rows("TescilTarihli.ashx?Baslangic=2019-01-01&Bitis=2019-12-31&Dil=1&MAL=");
        Assert.Equal(new[] { "Ekmeklik Buğday", "Arpa" }, rows.Select(r => r["MALADI"]));
        // With Adet 1, EnCok and Ort both equal the single price 7.
        Assert.Equal(new[] { "1000", "1", "7", "7", "KG", "NUMUNE" }, new[] { rows[1]["KILO"], rows[1]["Adet"], rows[1]["EnCok"], rows[1]["Ort"], rows[1]["BIRIM"], rows[1]["KISAD"] });
    }

    [Fact]
    public void TescilTarihliFrom2021ReadsTheBbsBulletin()
    {
        // The 2026 range names its product codes UrunKodu rather than MAL.
        Assert.Equal(new[] { "101", "201" }, Rows("TescilTarihli.ashx?Baslangic=2026-05-01&Bitis=2026-05-31").Select(r => r["UrunKodu"]));
        // Adding UrunKodu narrows the bulletin to one product.
        var row = Rows("TescilTarihli.ashx?Baslangic=2026-05-01&Bitis=2026-05-31&UrunKodu=201").Single();
        Assert.Equal(("Arpa", "500"), (row["UrunAdi"], row["TopMiktar"]));
        // Without dates this handler answers 500, unlike the two sales handlers, which answer 200.
        Assert.Equal(500, Service.Get("TescilTarihli.ashx").Status);
    }

    [Fact]
    public void DinamikRaporRunsTheProductSalesProcedure()
    {
        // KISIT passes Dil=2 to the procedure named by SORGU, so the names come back in English.
        var rows = Rows("DinamikRapor.ashx?SORGU=json_satisverileri_urunbazindaceviri_v2&KISIT=Dil=2");
        Assert.Equal(new[] { "Bread Wheat", "Barley" }, rows.Select(r => r["MALADI"]));
        // These figures pin the procedure's totals for Bread Wheat in the sample rows.
        Assert.Equal(new[] { "6700", "9", "12", "4" }, new[] { rows[0]["KILO"], rows[0]["EnAz"], rows[0]["EnCok"], rows[0]["Adet"] });
        // Writing underscores around = in KISIT gives the same rows as Dil=2.
        Assert.Equal(new[] { "Bread Wheat", "Barley" }, Rows("DinamikRapor.ashx?SORGU=json_satisverileri_urunbazindaceviri_v2&KISIT=Dil_=_2").Select(r => r["MALADI"]));
    }
}
