/*
 * Returns member details from GrnUyeListesi for the SICILNO passed as UYENO, or for every row when
 * UYENO is missing or empty. ProcessRequest picks a WHERE fragment and runs one SELECT, binding
 * UYENO as a parameter when one is given. It copies the rows into CsUyeBilgileri and sets status
 * 200 or 400 from the row count. The DataTable is then written through Genel.DataTableToJSon with
 * a fixed column list.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Web.Services;

namespace WebService2
{
    /// <summary>
    /// UyeBilgileri için kısa açıklama
    /// </summary>
    public class UyeBilgileri : IHttpHandler
    {
        //JSon For String
        public class CsUyeBilgileri
        {
            /// <summary>
            /// Several properties are fed by columns with other names: TEL from TEL1, FAKS from
            /// FAX1, GSM from GSM1, TICSICILNO from TICSICNO, VERGINO from VNO, VERGIDAIRE from
            /// VERGI and YETKILIKISI from YETKILIADI.
            /// </summary>
            public string SICILNO { get; set; }
            public string UNVAN { get; set; }
            public string ADRES { get; set; }
            public string TEL { get; set; }
            public string FAKS { get; set; }
            public string GSM { get; set; }
            public string TICSICILNO { get; set; }
            public string VERGINO { get; set; }
            public string VERGIDAIRE { get; set; }
            public string YETKILIKISI { get; set; }

            public CsUyeBilgileri(string SICILNO
            , string UNVAN
            , string ADRES
            , string TEL
            , string FAKS
            , string GSM
            , string TICSICILNO
            , string VERGINO
            , string VERGIDAIRE
            , string YETKILIKISI)
            {
                this.SICILNO = SICILNO;
                this.UNVAN = UNVAN;
                this.ADRES = ADRES;
                this.TEL = TEL;
                this.FAKS = FAKS;
                this.GSM = GSM;
                this.TICSICILNO = TICSICILNO;
                this.VERGINO = VERGINO;
                this.VERGIDAIRE = VERGIDAIRE;
                this.YETKILIKISI = YETKILIKISI;

            }

        }

        public void ProcessRequest(HttpContext context)
         {
             string UYENO;

             UYENO =  context.Request.QueryString["UYENO"] ;

             string Sql;
             string WhereString;
           
             WhereString = "";
             Sql = "";

             // With UYENO, the filter is an exact SICILNO match through a parameter. Without it, "
             // 1=1 " keeps the WHERE keyword valid and selects every row, so a call with no query
             // string returns the whole list.
             if (!string.IsNullOrEmpty(UYENO)) { WhereString = " SICILNO= @UYENO "; }
             else { WhereString = " 1=1 "; }

            

             if (WhereString != "")
             {

                 string SQLstring;
                 // The server name comes from the ServerIP setting, and the login fragment is
                 // appended after the fixed database name.
                 SQLstring = "Server=" + Properties.Settings.Default.ServerIP + ";Database=BORSA;" + Properties.Settings.Default.UyeLogin;

                 SqlConnection Baglan = new SqlConnection(SQLstring);

                 // ADRES is joined in SQL as ADRES1, ADRES2, ILCE, then " / " and IL. Under SQL
                 // Server's default CONCAT_NULL_YIELDS_NULL setting, a NULL in any of the four
                 // parts makes ADRES NULL, which ToString below turns into empty text.
                 Sql =
                @" SELECT [SICILNO],[UNVAN],[UYEDURUM],[DERECE],[MESLEK],[ASKI],[KAYITTARIH],[KAPANISTARIH],[TICSICNO]
                 ,[ADRES1] + ' ' +  [ADRES2] + ' ' + [ILCE]+ ' / '+ [IL] AS ADRES " +
                 ",[TEL1],[TEL2],[FAX1],[FAX2],[GSM1],[VERGI],[VNO],[YETKILIADI] " +
                 " FROM [BORSA].[dbo].[GrnUyeListesi] ";

                 Sql = Sql + " where ";
                 Sql = Sql + WhereString;

                 SqlDataAdapter sda = new SqlDataAdapter(Sql, Baglan);
                 // The parameter is added only under the same IsNullOrEmpty test that put @UYENO
                 // into the WHERE fragment, so the text and its parameters stay in step.
                 if (!string.IsNullOrEmpty(UYENO)) { sda.SelectCommand.Parameters.AddWithValue("@UYENO", UYENO); }

                 DataSet dsk = new DataSet();

                 // Fill opens and closes the connection itself and creates Tables[0] with its
                 // columns even when no row matches.
                 sda.Fill(dsk);

                 CsUyeBilgileri[] hsp = new CsUyeBilgileri[dsk.Tables[0].Rows.Count];

                 for (int i = 0; i < dsk.Tables[0].Rows.Count; i++)
                 {
                     hsp[i] = new CsUyeBilgileri(
                         dsk.Tables[0].Rows[i]["SICILNO"].ToString(),
                         dsk.Tables[0].Rows[i]["UNVAN"].ToString(),
                         dsk.Tables[0].Rows[i]["ADRES"].ToString(),
                         dsk.Tables[0].Rows[i]["TEL1"].ToString(),
                         dsk.Tables[0].Rows[i]["FAX1"].ToString(),
                         dsk.Tables[0].Rows[i]["GSM1"].ToString(),
                         dsk.Tables[0].Rows[i]["TICSICNO"].ToString(),
                         dsk.Tables[0].Rows[i]["VNO"].ToString(),
                         dsk.Tables[0].Rows[i]["VERGI"].ToString(),
                         dsk.Tables[0].Rows[i]["YETKILIADI"].ToString());

                         // 200 is set once per copied row, so it holds for any non-empty result.
                         // With zero rows, the check below switches the status to 400.
                         context.Response.StatusCode = 200;
                        
                 }
                 if (dsk.Tables[0].Rows.Count == 0)
                 {
                     context.Response.StatusCode = 400;
                 }
                   DataTable Tablo = dsk.Tables[0];
                     Tablo.TableName = "UyeBilgileri";
                     // Only ten of the selected columns are named for the output. They keep their
                     // database names (TEL1, FAX1, TICSICNO, VNO, VERGI, YETKILIADI), not the
                     // CsUyeBilgileri property names, and UYEDURUM, DERECE, MESLEK and the other
                     // extra columns are left out.
                     context.Response.Write(Genel.DataTableToJSon("0", Tablo, "SICILNO,UNVAN,ADRES,TEL1" +
                     ",FAX1,GSM1,TICSICNO,VNO,VERGI,YETKILIADI"));
             }
             else
             {
                 DataTable dt1 = new DataTable();
                 dt1.Columns.Add("SICILNO");
                 dt1.Columns.Add("UNVAN");
                 dt1.Columns.Add("ADRES");
                 dt1.Columns.Add("TEL1");
                 dt1.Columns.Add("FAX1");
                 dt1.Columns.Add("GSM1");
                 dt1.Columns.Add("TICSICNO");
                 dt1.Columns.Add("VNO");
                 dt1.Columns.Add("VERGI");
                 dt1.Columns.Add("YETKILIADI");

                 DataRow dr = dt1.NewRow();
                 dr["SICILNO"] = "Sorgu Boş";
                 dr["UNVAN"] = "";
                 dr["ADRES"] = "";
                 dr["TEL1"] = "";
                 dr["FAX1"] = "";
                 dr["GSM1"] = "";
                 dr["TICSICNO"] = "";
                 dr["VNO"] = "";
                 dr["VERGI"] = "";
                 dr["YETKILIADI"] = "";

                 dt1.Rows.Add(dr);
                 dt1.TableName = "UyeBilgileri";
                 context.Response.Write(Genel.DataTableToJSon("0", dt1, "SICILNO,UNVAN,ADRES,TEL1" +
                             ",FAX1,GSM1,TICSICNO,VNO,VERGI,YETKILIADI"));
                 
                 context.Response.StatusCode = 400;
             }
        
         }

         /// <summary>
         /// False makes ASP.NET build a fresh handler for each request. No state is kept between
         /// calls.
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
