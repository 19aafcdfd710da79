/*
 * Drives the login, password change, dues query and dues payment handlers over HTTP. Where an
 * answer alone would not prove a write, the test reads PostgreSQL directly. All tests share one
 * Service fixture, so their writes persist: ayse's new password and the paid state of due 3 stay
 * in place for later tests. Due 2 of member 1001 must stay unpaid, because the unpaid filter and
 * the failed-payment test both rely on it.
 */
using Xunit;

// Mobile users and dues: KullaniciDogrula, KullaniciSifreDegistir, TahakkukSorgula, TahakkukAidatIsle.
[Collection("service")]
public class KullaniciTests
{
    [Fact]
    public void LoginGivesTheUserOrRefuses()
    {
        var (status, body) = Service.Get("KullaniciDogrula.ashx?K_ADI=ali&K_SIFRE=gizli");
        Assert.Equal(200, status);
        var user = Service.Rows(body).Single();
        // A good login answers a single row that joins the user record to its member number, with
        // every value given as a string.
        Assert.Equal(new[] { "True", "K1", "Ali", "Veli", "1001", "True" }, new[] { user["Durum"], user["KullNo"], user["KullAdi"], user["KullSoyadi"], user["UyeNo"], user["Admin"] });

        (status, body) = Service.Get("KullaniciDogrula.ashx?K_ADI=ali&K_SIFRE=yanlis");
        // A wrong password still gets a row, with Durum False and status 401.
        Assert.Equal((401, "False"), (status, Service.Rows(body)[0]["Durum"]));
    }

    [Fact]
    public void LoginWithoutNameAnswersEmptyQuery()
    {
        // A missing K_ADI gets 400 and Sorgu Boş, unlike a wrong password's 401.
        var (status, body) = Service.Get("KullaniciDogrula.ashx?K_SIFRE=x");
        Assert.Equal(400, status);
        Assert.Equal("Sorgu Boş", Service.Rows(body)[0]["Durum"]);
    }

    [Fact]
    public void PasswordChangeLetsOnlyTheNewPasswordIn()
    {
        Assert.Equal("Bilgilerinizi Kontrol ediniz.", Service.Rows(Service.Get("KullaniciSifreDegistir.ashx?K_ADI=ayse&K_OLDSIFRE=yanlis&K_NEWSIFRE=x").Body)[0]["Durum"]);
        Assert.Equal("Başarıyla Değiştirildi.", Service.Rows(Service.Get("KullaniciSifreDegistir.ashx?K_ADI=ayse&K_OLDSIFRE=eski&K_NEWSIFRE=yeni").Body)[0]["Durum"]);
        // The new password logs in and the old one no longer does, which proves the change was
        // stored and not only reported.
        Assert.Equal(200, Service.Get("KullaniciDogrula.ashx?K_ADI=ayse&K_SIFRE=yeni").Status);
        Assert.Equal(401, Service.Get("KullaniciDogrula.ashx?K_ADI=ayse&K_SIFRE=eski").Status);

        // Leaving out K_NEWSIFRE is refused with 400, even though the old password is right.
        var (status, body) = Service.Get("KullaniciSifreDegistir.ashx?K_ADI=ayse&K_OLDSIFRE=yeni");
        Assert.Equal((400, "Sorgu Boş"), (status, Service.Rows(body)[0]["Durum"]));
    }

    [Fact]
    public void TahakkukSorgulaGivesDuesNewestFirstOrUnpaidOnly()
    {
        var dues = Service.Rows(Service.Get("TahakkukSorgula.ashx?UYENO=1001").Body);
        Assert.Equal(new[] { "2026", "2025" }, dues.Select(d => d["YIL"]));
        // Amounts come back in Turkish number format, with a comma as the decimal separator.
        Assert.Equal("5,56", dues[0]["GECIKME"]);
        // ODEMEDURUMU=0 keeps only the unpaid dues, which here is due 2 alone.
        Assert.Equal(new[] { "2" }, Service.Rows(Service.Get("TahakkukSorgula.ashx?UYENO=1001&ODEMEDURUMU=0").Body).Select(d => d["TAHAKKUKNO"]));
        Assert.Equal(400, Service.Get("TahakkukSorgula.ashx?UYENO=1004").Status);
    }

    [Fact]
    public void TahakkukAidatIsleMarksTheDuePaidAndLogsIt()
    {
        // A wrong KOD gets an empty body rather than JSON, so the raw body is compared.
        Assert.Equal("", Service.Get("TahakkukAidatIsle.ashx?TUR=UYE&KOD=yanlis&UYENO=1002&TAHAKKUKNO=3&ODEMETUTARI=120&GECIKMETUTARI=0&REFNO=X").Body);
        // GECIKMETUTARI is left out here, and the log row checked below shows it stored as 0.
        var (status, body) = Service.Get("TahakkukAidatIsle.ashx?TUR=UYE&KOD=%3Caccess-code%3E&UYENO=1002&TAHAKKUKNO=3&ODEMETUTARI=120&REFNO=POS42");
        Assert.Equal((200, "Başarıyla oluşturuldu."), (status, Service.Rows(body)[0]["Durum"]));
        (status, body) = Service.Get("TahakkukAidatIsle.ashx?TUR=UYE&KOD=%3Caccess-code%3E&UYENO=1002&TAHAKKUKNO=3&ODEMETUTARI=120&REFNO=POS43");
        Assert.Equal((400, "Bilgilerinizi Kontrol ediniz."), (status, Service.Rows(body)[0]["Durum"]));

        var due = Service.Rows(Service.Get("TahakkukSorgula.ashx?UYENO=1002").Body).Single();
        Assert.Equal("1", due["OD"]);
        // ODEMETARIH begins with today's date in d.MM.yyyy form, and a time may follow it.
        Assert.StartsWith(DateTime.Now.ToString("d.MM.yyyy"), due["ODEMETARIH"]);
        Assert.Equal("POS42", Service.Stored("SELECT refno FROM borsa.tahakkuk_2005 WHERE tahakkukno = 3"));
        // string_agg joins every matching log row with commas, so this exact value also proves
        // that only one POS ODEME row was written.
        Assert.Equal("1002|120|0|POS42", Service.Stored("SELECT string_agg(sicilno || '|' || tahakkuktutar || '|' || gecikme || '|' || fisno, ',') FROM borsa.tahakkuk_log WHERE tahakkukno = 3 AND aciklama = 'POS ODEME'"));

        Assert.Equal("Sorgu Boş", Service.Rows(Service.Get("TahakkukAidatIsle.ashx").Body)[0]["Durum"]);
    }

    [Fact]
    public void TahakkukAidatIsleLeavesTheDueUnpaidWhenTheLogFails()
    {
        // A non-numeric ODEMETUTARI makes the payment fail with 400.
        Assert.Equal(400, Service.Get("TahakkukAidatIsle.ashx?TUR=UYE&KOD=%3Caccess-code%3E&UYENO=1001&TAHAKKUKNO=2&ODEMETUTARI=abc&REFNO=POS44").Status);
        // od stays 0 and refno stays null, which coalesce shows as empty, so the due update is not
        // kept when the payment fails.
        Assert.Equal("0|", Service.Stored("SELECT od || '|' || coalesce(refno, '') FROM borsa.tahakkuk_2005 WHERE tahakkukno = 2"));
    }
}
