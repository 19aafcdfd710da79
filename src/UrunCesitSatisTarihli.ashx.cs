/*
 * Returns the sales of product varieties for a date range by running SP_UrunCesitSatisTarihli, and
 * writes the rows as JSON under the table name json_uruncesitsatis. The Baslangic, Bitis, Mal and
 * Dil query values are passed straight through as NVarChar parameters. Absent values become "",
 * except Dil, which defaults to "1". All interpretation of the dates and the product code is left
 * to the procedure.
 */
using System.Web;
using System.Data.SqlClient;
using System.Data;

namespace WebService2
{
    /// <summary>
    /// BBS'de Satış İşlemi YApılan Ürün Çeşitl
    /// </summary>
    public class UrunCesitSatisTarihli : IHttpHandler
    {

        /// <summary>
        /// Holds one variety sales row as thirteen strings, including protein and upper and lower
        /// group codes, set by the constructor in argument order.
        /// </summary>
        public class Csbulten
        {
            public string TARIH { get; set; }
            public string MAL { get; set; }
            public string MALADI { get; set; }
            public string KILO { get; set; }
            public string Protein { get; set; }
            public string ALTKOD { get; set; }
            public string USTKOD { get; set; }
            public string FIYAT { get; set; }
            public string Ay { get; set; }
            public string Yil { get; set; }
            public string USTGRUPAD { get; set; }
            public string ALTGRUPADI { get; set; }
            public string CESIT { get; set; }
            public Csbulten(string TARIH, string MAL, string MALADI, string KILO, string Protein, string ALTKOD, string USTKOD, string FIYAT, string Ay, string Yil, string USTGRUPAD, string ALTGRUPADI, string CESIT)
            {
                this.TARIH = TARIH;
                this.MAL = MAL;
                this.MALADI = MALADI;
                this.KILO = KILO;
                this.Protein = Protein;
                this.ALTKOD = ALTKOD;
                this.USTKOD = USTKOD;
                this.FIYAT = FIYAT;
                this.Ay = Ay;
                this.Yil = Yil;
                this.USTGRUPAD = USTGRUPAD;
                this.ALTGRUPADI = ALTGRUPADI;
                this.CESIT = CESIT;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            // Replacing null with "" ensures every procedure parameter gets a value. An absent Mal
            // is therefore sent as an empty string.
            string baslangicTarih = context.Request.QueryString["Baslangic"] == null ? "" : context.Request.QueryString["Baslangic"];
            string bitisTarih = context.Request.QueryString["Bitis"] == null ? "" : context.Request.QueryString["Bitis"];
            string mal = context.Request.QueryString["Mal"] == null ? "" : context.Request.QueryString["Mal"];
            string DIL = context.Request.QueryString["Dil"] == null ? "1" : context.Request.QueryString["Dil"];


            SqlConnection SQLBultenContext_BORSA = new SqlConnection("Server=" + Properties.Settings.Default.ServerIP + ";Database=BORSA;" + Properties.Settings.Default.SaLogin);


            DataTable dt = new DataTable();
            // The connection is not opened by hand; Fill opens it and closes it again, and the
            // using blocks dispose everything even on errors.
            using (SqlConnection con5 = new SqlConnection("Server=" + Properties.Settings.Default.ServerIP + ";Database=BORSA;" + Properties.Settings.Default.SaLogin))
            {
                using (SqlCommand cmd = new SqlCommand("SP_UrunCesitSatisTarihli", con5)) // Stored Procedure
                {
                    using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        // Parameter names must match those declared by the procedure, because they
                        // are bound by name.
                        cmd.Parameters.Add("@BasTarih", System.Data.SqlDbType.NVarChar).Value = baslangicTarih;
                        cmd.Parameters.Add("@BitTarih", System.Data.SqlDbType.NVarChar).Value = bitisTarih;
                        cmd.Parameters.Add("@MAL", System.Data.SqlDbType.NVarChar).Value = mal;
                        cmd.Parameters.Add("@DIL", System.Data.SqlDbType.NVarChar).Value = DIL;
                        // With no catch in this method, a failure in Fill or in the procedure
                        // reaches ASP.NET as an unhandled exception.
                        sda.Fill(dt);
                        dt.TableName = "json_uruncesitsatis";


                        // The listed column order matches Csbulten's property order, from TARIH to
                        // CESIT.
                        context.Response.Write(
                            Genel.DataTableToJSon("0",
                            dt,
                            "TARIH,MAL,MALADI,KILO,Protein,ALTKOD,USTKOD,FIYAT,Ay,Yil,USTGRUPAD,ALTGRUPADI,CESIT")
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
