/*
 * Produces a bulletin for a date range as JSON and chooses the data source by year. ProcessRequest
 * first turns TARIH, HAFTA, AY and YIL into start and end strings shaped year-month-day, then
 * reads the start year. After 2020 it queries the R_Bulten table in TelvenorBBS; otherwise it runs
 * the SP_Bulten stored procedure in BORSA with the SaLogin setting. Both paths pass the range as
 * two nvarchar parameters and write the table through Genel.DataTableToJSon, each with its own
 * column list.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;

namespace WebService2
{
    /// <summary>
    /// Summary description for BultenGunluk
    /// </summary>
    public class BultenGunluk : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            String strTarih = context.Request.QueryString["TARIH"];
            String strAy = context.Request.QueryString["AY"];
            String strYil = context.Request.QueryString["YIL"];
            String strHafta = context.Request.QueryString["HAFTA"];

            string startDate = "";
            string endDate = "";

            // TARIH must be in dd.MM.yyyy form or ParseExact throws. On its own it gives a one-day
            // range, so 05.03.2021 yields 2021-03-05 to 2021-03-05.
            if (!String.IsNullOrEmpty(strTarih) && String.IsNullOrEmpty(strHafta))
            {
                startDate = DateTime.ParseExact(strTarih, "dd.MM.yyyy", null).ToString("yyyy-MM-dd");
                endDate = DateTime.ParseExact(strTarih, "dd.MM.yyyy", null).ToString("yyyy-MM-dd");
            }
            else if (!String.IsNullOrEmpty(strTarih) && !String.IsNullOrEmpty(strHafta))
            {
                // With any non-empty HAFTA, the end moves seven days on, so 05.03.2021 gives
                // 2021-03-05 to 2021-03-12. Only HAFTA's presence matters, not its content.
                startDate = DateTime.ParseExact(strTarih, "dd.MM.yyyy", null).ToString("yyyy-MM-dd");
                endDate = DateTime.ParseExact(strTarih, "dd.MM.yyyy", null).AddDays(7).ToString("yyyy-MM-dd");
            }
            else 
            {
                // AY is inserted as written, so AY=2 produces a month part of "2" with no padding.
                // Convert.ToInt32 and DaysInMonth throw for text that is not a month from 1 to 12.
                if (!String.IsNullOrEmpty(strAy))
                {
                    startDate = DateTime.Now.Year.ToString() + "-" + strAy + "-01";
                    endDate = DateTime.Now.Year.ToString() + "-" + strAy + "-" + DateTime.DaysInMonth(DateTime.Now.Year, Convert.ToInt32(strAy)).ToString();
                }
                else
                {
                    startDate = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString();
                    endDate = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString();
                }


                // YIL overrides the year chosen above: YIL=2019 with AY=2 gives 2019-2-01 to
                // 2019-2-28. YIL alone gives the whole year, ending on 31 December, since December
                // always has 31 days.
                if (!String.IsNullOrEmpty(strYil))
                {
                    if (!String.IsNullOrEmpty(strAy))
                    {
                        startDate = strYil + "-" + strAy + "-01";
                        endDate = strYil + "-" + strAy + "-" + DateTime.DaysInMonth(Convert.ToInt32(strYil), Convert.ToInt32(strAy)).ToString();
                    }
                    else
                    {
                        startDate = strYil + "-01-01";
                        endDate = strYil + "-" + 12 + "-" + DateTime.DaysInMonth(DateTime.Now.Year, 12).ToString();
                    }
                }
                else if (String.IsNullOrEmpty(strAy))
                {
                    // When neither YIL nor AY is given, both ends fall back to today, with
                    // unpadded month and day such as 2021-3-5.
                    startDate = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString();
                    endDate = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString();
                }
            }


            // The first dash-separated part is the year, so 2021-03-05 takes the TelvenorBBS
            // branch and 2020-12-31 takes the BORSA branch.
            if (Convert.ToInt32(startDate.Split('-')[0]) > 2020)
            {

                String connectionString = "Data Source=" + WebService2.Properties.Settings.Default.BbsServerIP + ";Initial Catalog=TelvenorBBS;" + WebService2.Properties.Settings.Default.BultenLogin;
                string sql = "SELECT * FROM R_Bulten where TescilTarihi BETWEEN @BasTarih and @BitTarih";

                // The using blocks dispose the connection, command, adapter and table once the
                // response has been written, even if Fill throws.
                using (SqlConnection connection = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand(sql, connection))
                {
                    cmd.CommandType = CommandType.Text;
                    // The dates travel as nvarchar text, so SQL Server converts them when it
                    // compares them with TescilTarihi in the BETWEEN.
                    cmd.Parameters.Add("@BasTarih", SqlDbType.NVarChar).Value = startDate;
                    cmd.Parameters.Add("@BitTarih", SqlDbType.NVarChar).Value = endDate;
                    using (SqlDataAdapter dap = new SqlDataAdapter(cmd))
                    using (DataTable dtUrunTescil = new DataTable())
                    {
                        dap.Fill(dtUrunTescil);
                        dtUrunTescil.TableName = "json_uruntescil";
                        context.Response.Write(Genel.DataTableToJSon("0", dtUrunTescil, "TescilTarihi,UrunEnUstGrubu,UrunGrubu,UrunKodu,UrunAdi,Birim,TopMiktar,MinFiyat,AvgFiyat,MaxFiyat,IslemSayisi,SatisSekliKodu,id"));
                    }
                }
            }
            else
            {
                DataTable dtBulten = new DataTable();
                using (SqlConnection connection = new SqlConnection("Server=" + WebService2.Properties.Settings.Default.ServerIP + ";Database=BORSA;" + WebService2.Properties.Settings.Default.SaLogin))
                using (SqlCommand cmd = new SqlCommand("SP_Bulten", connection))
                using (SqlDataAdapter dap = new SqlDataAdapter(cmd))
                {
                    // SP_Bulten receives the same two text parameters as the other branch, and its
                    // result is serialised with its own column list.
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("@BasTarih", SqlDbType.NVarChar).Value = startDate;
                    cmd.Parameters.Add("@BitTarih", SqlDbType.NVarChar).Value = endDate;
                    dap.Fill(dtBulten);
                    dtBulten.TableName = "json_bulten";
                    context.Response.Write(Genel.DataTableToJSon("0", dtBulten, "UrunAdi,MinFiyat,MaxFiyat,OrtFiyat,Miktar,Satis,MuamAd,id"));
                }
            }
        }
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        public class Csbulten
        {
            public string UrunAdi { get; set; }
            public string MinFiyat { get; set; }
            public string MaxFiyat { get; set; }
            public string OrtFiyat { get; set; }
            public string Miktar { get; set; }
            public string Satis { get; set; }
            public string MuamAd { get; set; }
            public Csbulten(string UrunAdi, string MinFiyat, string MaxFiyat, string OrtFiyat, string Miktar, string Satis, string MuamAd)
            {
                this.UrunAdi = UrunAdi;
                this.MinFiyat = MinFiyat;
                this.MaxFiyat = MaxFiyat;
                this.OrtFiyat = OrtFiyat;
                this.Miktar = Miktar;
                this.Satis = Satis;
                this.MuamAd = MuamAd;
            }
        }
    }
}
