/*
 * Checks the member handlers: prefix search, filtered lists, one member's details, changing those
 * details, and the dynamic report over a Json_ view. Answers are mostly read as single columns
 * through Column. Writes are confirmed both through UyeBilgileri and straight from borsa.uyesicil.
 * The change test rewrites member 1004's address and phone for the rest of the shared fixture's
 * life.
 */
using Xunit;

// Member jobs: Handler1, UyeListesi, UyeBilgileri, UyeBilgiDegistir, DinamikRapor.
[Collection("service")]
public class UyeTests
{
    /// <summary>
    /// Picks one column from every row in order, so each comparison also checks the row order.
    /// </summary>
    static string[] Column(string url, string column) => Service.Rows(Service.Get(url).Body).Select(r => r[column]).ToArray();

    [Fact]
    public void Handler1GivesAtMostTenMembersByPrefix()
    {
        var names = Column("Handler1.ashx?id=Ak", "FirmaUnvani");
        Assert.Equal(10, names.Length);
        // Every name begins with Ak followed by a space.
        Assert.All(names, n => Assert.StartsWith("Ak ", n));
        // The lowercase prefix also gives ten names.
        Assert.Equal(10, Column("Handler1.ashx?id=ak", "FirmaUnvani").Length);
        // A prefix with no match gives an Object not found text instead of rows.
        Assert.Contains("Object not found", Service.Get("Handler1.ashx?id=Zz").Body);
    }

    [Fact]
    public void UyeListesiFiltersOpenSuspendedExportingAndImportingMembers()
    {
        // By default member 1003 is left out, just as with TUMU=FALSE, while TUMU=TRUE brings it
        // in.
        Assert.Equal(new[] { "1001", "1002", "1004" }, Column("UyeListesi.ashx", "SICILNO"));
        Assert.Equal(new[] { "1001", "1002", "1003", "1004" }, Column("UyeListesi.ashx?TUMU=TRUE", "SICILNO"));
        Assert.Equal(new[] { "1001", "1002", "1004" }, Column("UyeListesi.ashx?TUMU=FALSE", "SICILNO"));
        // ASKI splits the default list: TRUE gives 1002, FALSE gives the other two, and 1003
        // appears in neither.
        Assert.Equal(new[] { "1002" }, Column("UyeListesi.ashx?ASKI=TRUE", "SICILNO"));
        Assert.Equal(new[] { "1001", "1004" }, Column("UyeListesi.ashx?ASKI=FALSE", "SICILNO"));
        // IHRACAT and ITHALAT each pick out a single member in the sample rows.
        Assert.Equal(new[] { "1001" }, Column("UyeListesi.ashx?IHRACAT=TRUE", "SICILNO"));
        Assert.Equal(new[] { "1002" }, Column("UyeListesi.ashx?ITHALAT=TRUE", "SICILNO"));
        // The list also carries English columns, such as ACIKLAMA_ENG.
        Assert.Equal("Grain trade", Service.Rows(Service.Get("UyeListesi.ashx").Body)[0]["ACIKLAMA_ENG"]);
    }

    [Fact]
    public void UyeBilgileriGivesOneMemberWithJoinedAddress()
    {
        var (status, body) = Service.Get("UyeBilgileri.ashx?UYENO=1001");
        var member = Service.Rows(body).Single();
        Assert.Equal(200, status);
        Assert.Equal("Akdeniz Tarım", member["UNVAN"]);
        // ADRES is joined from several stored parts: the street, the floor, the district, then a
        // slash and the city.
        Assert.Equal("Liman Cad. 1 Kat 2 Merkez / Mersin", member["ADRES"]);
        Assert.Equal("Mersin VD", member["VERGI"]);
        // An unknown member number answers 400.
        Assert.Equal(400, Service.Get("UyeBilgileri.ashx?UYENO=9999").Status);
    }

    [Fact]
    public void UyeBilgiDegistirChangesWhatUyeBilgileriShows()
    {
        // ADRES holds quotes, so the change must keep them intact and the JSON answer must still
        // parse.
        var (status, body) = Service.Get("UyeBilgiDegistir.ashx?UYENO=1004&ADRES=Yeni%20%22Yol%22%207&TELEFON=3249999&WEB=yeni.example&EMAIL=y%40yeni.example&K_ADI=deniz&K_SIFRE=parola");
        Assert.Equal((200, "Başarıyla Değiştirildi."), (status, Service.Rows(body)[0]["Durum"]));
        var member = Service.Rows(Service.Get("UyeBilgileri.ashx?UYENO=1004").Body).Single();
        // Only the street part is replaced, while Daire 1, Merkez and Tarsus come from the other
        // stored parts.
        Assert.Equal("Yeni \"Yol\" 7 Daire 1 Merkez / Tarsus", member["ADRES"]);
        Assert.Equal("3249999", member["TEL1"]);
        Assert.Equal("y@yeni.example", Service.Stored("SELECT email FROM borsa.uyesicil WHERE sicilno = 1004"));

        (status, body) = Service.Get("UyeBilgiDegistir.ashx?UYENO=1004&ADRES=Son%20Yol&K_ADI=deniz&K_SIFRE=parola");
        Assert.Equal((200, "Başarıyla Değiştirildi."), (status, Service.Rows(body)[0]["Durum"]));
        Assert.Equal("Son Yol|3249999", Service.Stored("SELECT adres1 || '|' || tel1 FROM borsa.uyesicil WHERE sicilno = 1004"));

        // only the member's own mobile user may change its details
        (status, body) = Service.Get("UyeBilgiDegistir.ashx?UYENO=1004&ADRES=x&K_ADI=ali&K_SIFRE=gizli");
        Assert.Equal((401, "Bilgilerinizi Kontrol ediniz."), (status, Service.Rows(body)[0]["Durum"]));
        // Sending no credentials at all also gets 401.
        Assert.Equal(401, Service.Get("UyeBilgiDegistir.ashx?UYENO=1004&ADRES=x").Status);
        // Neither refused call touched adres1.
        Assert.Equal("Son Yol", Service.Stored("SELECT adres1 FROM borsa.uyesicil WHERE sicilno = 1004"));

        (status, body) = Service.Get("UyeBilgiDegistir.ashx?ADRES=x");
        // Without UYENO the answer is 400 with Sorgu Boş.
        Assert.Equal((400, "Sorgu Boş"), (status, Service.Rows(body)[0]["Durum"]));
    }

    [Fact]
    public void DinamikRaporListsAJsonViewWithColumnsAndConstraintWords()
    {
        // KISIT=1=1 lets all four members through, and KOLON limits which columns come back.
        var rows = Service.Rows(Service.Get("DinamikRapor.ashx?SORGU=Json_Uyelistesi&KISIT=1=1&KOLON=Uyesicilno,FirmaUnvani,NaceAdi").Body);
        Assert.Equal(4, rows.Count);
        // The keys come back in the order KOLON lists them.
        Assert.Equal(new[] { "Uyesicilno", "FirmaUnvani", "NaceAdi" }, rows[0].Keys);
        // In KISIT, underscores separate words: esit with the quoted 1001 selects only member
        // 1001.
        Assert.Equal(new[] { "1001" }, Column("DinamikRapor.ashx?SORGU=Json_Uyelistesi&KISIT=Uyesicilno_esit__'_1001_'_", "Uyesicilno"));
        // ve joins two conditions and benzer matches the pattern Ber%, which together leave only
        // 1002.
        Assert.Equal(new[] { "1002" }, Column("DinamikRapor.ashx?SORGU=Json_Uyelistesi&KISIT=Uyesicilno_esit__'_1002_'__ve_FirmaUnvani_benzer__'_Ber%25_'_", "Uyesicilno"));
    }

    [Theory]
    [InlineData("DinamikRapor.ashx?SORGU=Uyelistesi", "Sorgu Tasarımında Json_ İçermelidir.")]
    [InlineData("DinamikRapor.ashx?SORGU=Json_Uyelistesi&KISIT=1=1;delete", "Hatali Sorgu Kullanımı!")]
    [InlineData("DinamikRapor.ashx?SORGU=Json_Uyelistesi&KISIT=FirmaUnvani_benzer__'_%25DELETE%25_'_", "Hatali Sorgu Kullanımı!")]
    [InlineData("DinamikRapor.ashx?SORGU=json_yok", "Dinamik Raporla Sorun Oluştu")]
    public void DinamikRaporRefusesBadQueries(string url, string answer)
    {
        // Each refusal text is looked for anywhere in the body. A SORGU without Json_, a semicolon
        // or DELETE inside KISIT, and a view that does not exist each get their own message.
        Assert.Contains(answer, Service.Get(url).Body);
    }
}
