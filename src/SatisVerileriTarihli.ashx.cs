/*
 * Returns sales quantities and prices for a date range by calling the stored procedure
 * SP_SatisVerileriTarihli. Its rows are written as JSON under the table name json_satisverileri.
 * The Baslangic, Bitis, Mal and Dil query values are passed as procedure parameters. A missing
 * value becomes "", except Dil, which defaults to "1". No filtering or date parsing happens in C#;
 * the procedure decides how the text values are read.
 */
using System.Web;
using System.Data.SqlClient;
using System.Data;

namespace WebService2
{
    /// <summary>
    /// Satıştan Yapılan Ürün Cinslerinin Bu Fiyata Göre SAtış Miktarı ve Raporlar
    /// </summary>
    public class SatisVerileriTarihli : IHttpHandler
    {

        /// <summary>
        /// Holds one report row as thirteen strings; the constructor assigns each argument to the
        /// property with the same name.
        /// </summary>
        public class Csbulten
        {
            public string TARIH { get; set; }
            public string MAL { get; set; }
            public string MALADI { get; set; }
            public string KILO { get; set; }
            public string EnAz { get; set; }
            public string EnCok { get; set; }
            public string Ort { get; set; }
            public string FIYAT { get; set; }
            public string Ay { get; set; }
            public string Yil { get; set; }
            public string Adet { get; set; }
            public string ALTGRUPADI { get; set; }
            public string CESIT { get; set; }
            public Csbulten(string TARIH, string MAL, string MALADI, string KILO, string EnAz, string EnCok, string Ort, string FIYAT, string Ay, string Yil, string Adet, string ALTGRUPADI, string CESIT)
            {
                this.TARIH = TARIH;
                this.MAL = MAL;
                this.MALADI = MALADI;
                this.KILO = KILO;
                this.EnAz = EnAz;
                this.EnCok = EnCok;
                this.Ort = Ort;
                this.FIYAT = FIYAT;
                this.Ay = Ay;
                this.Yil = Yil;
                this.Adet = Adet;
                this.ALTGRUPADI = ALTGRUPADI;
                this.CESIT = CESIT;
            }

        }
        public void ProcessRequest(HttpContext context)
        {
            // A missing parameter is turned into an empty string, so each SqlParameter below
            // always carries a string value rather than null.
            string baslangicTarih = context.Request.QueryString["Baslangic"] == null ? "" : context.Request.QueryString["Baslangic"];
            string bitisTarih = context.Request.QueryString["Bitis"] == null ? "" : context.Request.QueryString["Bitis"];
            string mal = context.Request.QueryString["Mal"] == null ? "" : context.Request.QueryString["Mal"];
            // Dil defaults to "1" when absent and is passed on as text.
            string DIL = context.Request.QueryString["Dil"] == null ? "1" : context.Request.QueryString["Dil"];


            SqlConnection SQLBultenContext_BORSA = new SqlConnection("Server=" + Properties.Settings.Default.ServerIP + ";Database=BORSA;" + Properties.Settings.Default.SaLogin);


            DataTable dt = new DataTable();
            // The nested using blocks dispose the adapter, the command and the connection even if
            // Fill throws. There is no catch, so errors propagate to ASP.NET.
            using (SqlConnection con5 = new SqlConnection("Server=" + Properties.Settings.Default.ServerIP + ";Database=BORSA;" + Properties.Settings.Default.SaLogin))
            {
                using (SqlCommand cmd = new SqlCommand("SP_SatisVerileriTarihli", con5)) // Stored Procedure
                {
                    using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                    {
                        // CommandType.StoredProcedure makes the command text be treated as a
                        // procedure name, with the parameters bound by name.
                        cmd.CommandType = CommandType.StoredProcedure;

                        // Dates are sent as NVarChar text, exactly as received; an input such as
                        // "2020-01-31" reaches the procedure unchanged.
                        cmd.Parameters.Add("@BasTarih", System.Data.SqlDbType.NVarChar).Value = baslangicTarih;
                        cmd.Parameters.Add("@BitTarih", System.Data.SqlDbType.NVarChar).Value = bitisTarih;
                        cmd.Parameters.Add("@MAL", System.Data.SqlDbType.NVarChar).Value = mal;
                        cmd.Parameters.Add("@DIL", System.Data.SqlDbType.NVarChar).Value = DIL;
                        sda.Fill(dt);

                        dt.TableName = "json_satisverileri";

                        // The column list follows the same order as Csbulten's properties, from
                        // TARIH to CESIT.
                        context.Response.Write(
                            Genel.DataTableToJSon("0",
                            dt,
                            "TARIH,MAL,MALADI,KILO,EnAz,EnCok,Ort,FIYAT,Ay,Yil,Adet,ALTGRUPADI,CESIT")
                            );
                    }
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
    }

}
