using Xunit;

[Collection("service")]
public class KullaniciTests
{
    [Fact]
    public void LoginWithoutNameAnswersEmptyQuery()
    {
        var (status, body) = Service.Get("KullaniciDogrula.ashx?K_SIFRE=x");
        Assert.Equal(400, status);
        Assert.Equal("Sorgu Boş", Service.Rows(body)[0]["Durum"]);
    }
}
