/*
 * Serves an HTTP request by reading UYENO and an optional ODEMEDURUMU from the query string and
 * querying TAHAKKUK_2005 for rows whose SICILNO matches. ProcessRequest builds the SQL text and
 * its parameters together and fills a DataSet. It copies each row into a CsTahakkuk and sets the
 * status from the row count. It then passes the DataTable itself, not that array, to
 * Genel.DataTableToJSon. Without a UYENO, nothing is queried or written.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Web.Services;

namespace WebService2
{
    /// <summary>
    /// TahakkukSorgula için kısa açıklama
    /// </summary>
    public class TahakkukSorgula : IHttpHandler
    {
        /// <summary>
        /// Row holder with one string per selected column. Values come from DataRow fields through
        /// ToString, so a database NULL arrives here as an empty string rather than null.
        /// </summary>
        public class CsTahakkuk
        {
            public string YIL { get; set; }
            public string TAHAKKUKNO { get; set; }
            public string SICILNO { get; set; }
            public string TAHAKKUKTARIH { get; set; }
            public string TAHAKKUKTUTAR { get; set; }
            public string ACIKLAMA { get; set; }
            public string ODEMETARIH { get; set; }
            public string GECIKME { get; set; }
            public string FISNO { get; set; }
            public string SEC { get; set; }
            public string ODEME { get; set; }
            public string OD { get; set; }
            

            public CsTahakkuk(string YIL
            ,string TAHAKKUKNO
            ,string SICILNO
            ,string TAHAKKUKTARIH
            ,string TAHAKKUKTUTAR
            ,string ACIKLAMA
            ,string ODEMETARIH
            ,string GECIKME
            ,string FISNO
            ,string SEC
            ,string ODEME
            ,string OD)
            {
                this.YIL = YIL;
                this.TAHAKKUKNO = TAHAKKUKNO;
                this.SICILNO = SICILNO;
                this.TAHAKKUKTARIH = TAHAKKUKTARIH;
                this.TAHAKKUKTUTAR = TAHAKKUKTUTAR;
                this.ACIKLAMA = ACIKLAMA;
                this.ODEMETARIH = ODEMETARIH;
                this.GECIKME = GECIKME;
                this.FISNO = FISNO;
                this.SEC = SEC;
                this.ODEME = ODEME;
                this.OD = OD;

            }
            
        }

        public void ProcessRequest(HttpContext context)
         {

             string UYENO;
             string ODEMEDURUMU;
             string Sql;
             UYENO = context.Request.QueryString["UYENO"];
             ODEMEDURUMU = context.Request.QueryString["ODEMEDURUMU"];
             Sql = "";

             // Turning a missing value into empty text lets the later checks compare with "" only.
             // A blank value such as UYENO= is treated the same as an absent key.
             if (string.IsNullOrEmpty(UYENO))
             {
                 UYENO = "";
             }
             if (string.IsNullOrEmpty(ODEMEDURUMU))
             {
                 ODEMEDURUMU = "";
             }

             string SQLstring;
             // The login setting is appended straight after the trailing semicolon, so it must be
             // a key=value fragment that completes the connection string.
             SQLstring = "Server=" + Properties.Settings.Default.ServerIP + ";Database=BORSA;" + Properties.Settings.Default.UyeLogin;
             SqlConnection Baglan = new SqlConnection(SQLstring);

             // With an empty UYENO this whole branch is skipped: no body is written and the status
             // code is left untouched.
             if (UYENO != "")
             {

                // GECIKME is rounded in SQL to two decimals, so 12.3456 comes back as 12.35 before
                // it ever reaches the JSON.
                Sql = " SELECT TAHAKKUKNO, YIL, SICILNO, TAHAKKUKTARIH, TAHAKKUKTUTAR, ACIKLAMA, ODEMETARIH, round(GECIKME,2) as GECIKME, FISNO, SEC, ODEME, OD ";
                Sql +=  " FROM     TAHAKKUK_2005 " ;
                Sql = Sql + " WHERE  (SICILNO = @UYENO) ";
                // The OD filter and its parameter are added under the same test. If the text
                // referred to @ODEMEDURUMU without a parameter being added, the command would fail
                // at execution.
                if (ODEMEDURUMU!="") { Sql = Sql + " and  (OD = @ODEMEDURUMU) "; }
                Sql += " ORDER BY YIL DESC " ;
               
                SqlDataAdapter sda = new SqlDataAdapter(Sql, Baglan);
                sda.SelectCommand.Parameters.AddWithValue("@UYENO", UYENO);
                if (ODEMEDURUMU!="") { sda.SelectCommand.Parameters.AddWithValue("@ODEMEDURUMU", ODEMEDURUMU); }

                DataSet dsk = new DataSet();

                // Fill opens and closes the connection itself when it starts closed. A single
                // SELECT yields one table, read everywhere below as Tables[0].
                sda.Fill(dsk);

                CsTahakkuk[] hsp = new CsTahakkuk[dsk.Tables[0].Rows.Count];

                for (int i = 0; i < dsk.Tables[0].Rows.Count; i++)
                {
                    hsp[i] = new CsTahakkuk(
                        dsk.Tables[0].Rows[i]["YIL"].ToString(),
                        dsk.Tables[0].Rows[i]["TAHAKKUKNO"].ToString(),
                        dsk.Tables[0].Rows[i]["SICILNO"].ToString(),
                        dsk.Tables[0].Rows[i]["TAHAKKUKTARIH"].ToString(),
                        dsk.Tables[0].Rows[i]["TAHAKKUKTUTAR"].ToString(),
                        dsk.Tables[0].Rows[i]["ACIKLAMA"].ToString(),
                        dsk.Tables[0].Rows[i]["ODEMETARIH"].ToString(),
                        dsk.Tables[0].Rows[i]["GECIKME"].ToString(),
                        dsk.Tables[0].Rows[i]["FISNO"].ToString(),
                        dsk.Tables[0].Rows[i]["SEC"].ToString(),
                        dsk.Tables[0].Rows[i]["ODEME"].ToString(),
                        dsk.Tables[0].Rows[i]["OD"].ToString());

                        // The status is set to 200 once per row, so any non-empty result ends as
                        // 200. With zero rows the loop never runs and the check below sets 400;
                        // for example, an unknown SICILNO returns 400 with an empty table written
                        // in the body.
                        context.Response.StatusCode = 200;
                        
                 }
                if (dsk.Tables[0].Rows.Count == 0)
                {
                    context.Response.StatusCode = 400;
                }

                DataTable Tablo = dsk.Tables[0];
                Tablo.TableName = "Tahakkuk";
                // The column list names the SELECT columns in CsTahakkuk order, with YIL placed
                // before TAHAKKUKNO, unlike in the query text.
                context.Response.Write(Genel.DataTableToJSon("0", Tablo, "YIL,TAHAKKUKNO,SICILNO," +
                    "TAHAKKUKTARIH,TAHAKKUKTUTAR,ACIKLAMA,ODEMETARIH,GECIKME,FISNO,SEC,ODEME,OD"));
             }
             
         }

         /// <summary>
         /// False makes ASP.NET create a new handler for every request. The class keeps no fields,
         /// so all request state lives in ProcessRequest's locals.
         /// </summary>
         public bool IsReusable
         {
             get
             {
                 return false;
             }
         }
    }
}
