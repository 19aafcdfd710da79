/*
 * Checks the answers the shared Service fixture collected when it called CreateDB.ashx with SETUP
 * 3, 3, 1 and 2 before any test ran, and the answer that comes back when SETUP is left out.
 */
using Xunit;

[Collection("service")]
public class CreateDBTests
{
    readonly Service service;
    public CreateDBTests(Service service) { this.service = service; }

    [Fact]
    public void CreatesEachObjectOnceThenSaysItExists()
    {
        // Created[0] is the first SETUP=3 call, made while the table did not exist yet.
        Assert.Equal((200, "TblMobilBultenKullTanim Başarıyla oluşturuldu."), (service.Created[0].Status, Service.Rows(service.Created[0].Body)[0]["Durum"]));
        // Created[1] repeats SETUP=3, so it gets status 400, and the database's own error text is
        // passed back inside Durum.
        Assert.Equal(400, service.Created[1].Status);
        Assert.Contains("There is already an object named 'TblMobilBultenKullTanim' in the database.", Service.Rows(service.Created[1].Body)[0]["Durum"]);
        // SETUP=1 and SETUP=2 each create a different object of their own.
        Assert.Equal("AndGunlukBultenTablosu Başarıyla oluşturuldu.", Service.Rows(service.Created[2].Body)[0]["Durum"]);
        Assert.Equal("AndAylikBultenTablosu Başarıyla oluşturuldu.", Service.Rows(service.Created[3].Body)[0]["Durum"]);
    }

    [Fact]
    public void WithoutSetupAnswersEmptyQuery()
    {
        // The body is compared as raw text here, so its spacing must match exactly.
        Assert.Equal((200, "{ \"Durum\": [ { \"Durum\":\"Sorgu Boş\"} ]}"), Service.Get("CreateDB.ashx"));
    }
}
