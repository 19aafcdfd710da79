/*
 * Returns rows from the SQL function dbo.UyeIslemHacim for the member number in UYENO and the
 * current calendar year, and writes them through Genel.DataTableToJSon. ProcessRequest normalises
 * the query value, runs one query with UYENO as a parameter and copies the rows into
 * CsUyeIslemHacmi. It sets status 200 when rows came back and 400 when none did. An empty UYENO
 * produces a single placeholder row instead of a query.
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
    /// UyeIslemHacmi için kısa açıklama
    /// </summary>
    public class UyeIslemHacmi : IHttpHandler
    {
        //JSon For String
        public class CsUyeIslemHacmi
        {


            /// <summary>
            /// T, S, G, D and M are returned by the query below as constant empty strings. Only
            /// UYENO, GIRDI, CIKTI, ESASBRM, MALADI, USTGRUP and ANAGRUP carry data from the
            /// function.
            /// </summary>
            public string UYENO { get; set; }
            public string T { get; set; }
            public string S { get; set; }
            public string G { get; set; }
            public string D { get; set; }
            public string M { get; set; }
            public string GIRDI { get; set; }
            public string CIKTI { get; set; }
            public string ESASBRM { get; set; }
            public string MALADI { get; set; }
            public string USTGRUP { get; set; }
            public string ANAGRUP { get; set; }
          


            public CsUyeIslemHacmi(string UYENO
            , string T
            , string S
            , string G
            , string D
            , string M
            , string GIRDI
            , string CIKTI
            , string ESASBRM
            , string MALADI
            , string USTGRUP
            , string ANAGRUP)
            {
                this.UYENO = UYENO;
                this.T = T;
                this.S = S;
                this.G = G;
                this.D = D;
                this.M = M;
                this.GIRDI = GIRDI;
                this.CIKTI = CIKTI;
                this.ESASBRM = ESASBRM;
                this.MALADI = MALADI;
                this.USTGRUP = USTGRUP;
                this.ANAGRUP = ANAGRUP;

            }

        }

        public void ProcessRequest(HttpContext context)
         {
             string UYENO;
            

             UYENO =  context.Request.QueryString["UYENO"] ;

             string Sql;
           
             Sql = "";


             // A missing key and an empty value both become "", which sends the request down the
             // placeholder branch further below.
             if (string.IsNullOrEmpty(UYENO))
             {
                 UYENO = "";
             }


             string SQLstring;
             // The connection string is the ServerIP setting plus a fixed database name plus the
             // UyeLogin fragment, which must finish the key=value list.
             SQLstring = "Server=" + Properties.Settings.Default.ServerIP + ";Database=BORSA;" + Properties.Settings.Default.UyeLogin;
             SqlConnection Baglan = new SqlConnection(SQLstring);


             if (UYENO != "")             
             {
             Sql = @" SELECT  UYENO, T, S, E1, E2, G, D, M, YIL, GIRDI, CIKTI, MAL, MALADI, USTGRUP, ANAGRUP, ESASBRM
                        FROM   GrnIslemHacmi ";

                 Sql = Sql + " WHERE  (UYENO = @UYENO) " ;


             // The function receives the member number as a parameter and the year as a literal
             // built from DateTime.Now, so the year follows the web server's local clock. YIL in
             // the result is that same string. E1 and E2 are also selected as empty text but are
             // not passed on to the JSON.
             Sql = 
@"SELECT   UYENO, '' as T, '' as S, '' as E1, '' as E2, '' as G, '' as D, '' as M, 
                     '" + DateTime.Now.Year.ToString() + @"' as YIL, GIRDI, CIKTI, 
                    MAL, MALADI, USTGRUP, ANAGRUP,ESASBRM
                    FROM        dbo.UyeIslemHacim(@UYENO, '" + DateTime.Now.Year.ToString() + @"') as a";


                 SqlDataAdapter sda = new SqlDataAdapter(Sql, Baglan);
                 // AddWithValue sends UYENO as nvarchar. Any conversion to the function's
                 // parameter type happens on the server.
                 sda.SelectCommand.Parameters.AddWithValue("@UYENO", UYENO);

                 DataSet dsk = new DataSet();

                 // Fill opens and closes the connection itself, and Tables[0] exists with its
                 // columns even when the function returns no rows.
                 sda.Fill(dsk);

                 CsUyeIslemHacmi[] hsp = new CsUyeIslemHacmi[dsk.Tables[0].Rows.Count];
                 

                 for (int i = 0; i < dsk.Tables[0].Rows.Count; i++)
                 {
                     hsp[i] = new CsUyeIslemHacmi(
                         dsk.Tables[0].Rows[i]["UYENO"].ToString(),
                         dsk.Tables[0].Rows[i]["T"].ToString(),
                         dsk.Tables[0].Rows[i]["S"].ToString(),
                         dsk.Tables[0].Rows[i]["G"].ToString(),
                         dsk.Tables[0].Rows[i]["D"].ToString(),
                         dsk.Tables[0].Rows[i]["M"].ToString(),
                         dsk.Tables[0].Rows[i]["GIRDI"].ToString(),
                         dsk.Tables[0].Rows[i]["CIKTI"].ToString(),
                         dsk.Tables[0].Rows[i]["ESASBRM"].ToString(),
                         dsk.Tables[0].Rows[i]["MALADI"].ToString(),
                         dsk.Tables[0].Rows[i]["USTGRUP"].ToString(),
                         dsk.Tables[0].Rows[i]["ANAGRUP"].ToString());
                        
                        // 200 is set once per copied row, so any non-empty result ends as 200.
                        // Zero rows skip the loop and get 400 from the check below.
                        context.Response.StatusCode = 200;
                 }
                 if (dsk.Tables[0].Rows.Count == 0)
                 {
                     context.Response.StatusCode = 400;
                 }
                   DataTable Tablo = dsk.Tables[0];
                     Tablo.TableName = "UyeBilgileri";
                     // The JSON column list leaves out E1, E2, YIL and MAL even though the query
                     // returns them.
                     context.Response.Write(Genel.DataTableToJSon("0", Tablo, "UYENO,T,S,G,D,M" +
                     ",GIRDI,CIKTI,ESASBRM,MALADI,USTGRUP,ANAGRUP"));
             }
             else
             {
                 // The placeholder table repeats the twelve JSON column names so callers get the
                 // same shape. Add(name) creates string columns, which is why empty strings can be
                 // stored in every field.
                 DataTable dt1 = new DataTable();
                 dt1.Columns.Add("UYENO");
                 dt1.Columns.Add("T");
                 dt1.Columns.Add("S");
                 dt1.Columns.Add("G");
                 dt1.Columns.Add("D");
                 dt1.Columns.Add("M");
                 dt1.Columns.Add("GIRDI");
                 dt1.Columns.Add("CIKTI");
                 dt1.Columns.Add("ESASBRM");
                 dt1.Columns.Add("MALADI");
                 dt1.Columns.Add("USTGRUP");
                 dt1.Columns.Add("ANAGRUP");
           

                 DataRow dr = dt1.NewRow();
                 // "Sorgu Boş" in UYENO marks the placeholder row; every other field is empty
                 // text.
                 dr["UYENO"] = "Sorgu Boş";
                 dr["T"] = "";
                 dr["S"] = "";
                 dr["G"] = "";
                 dr["D"] = "";
                 dr["M"] = "";
                 dr["GIRDI"] = "";
                 dr["CIKTI"] = "";
                 dr["ESASBRM"] = "";
                 dr["MALADI"] = "";
                 dr["USTGRUP"] = "";
                 dr["ANAGRUP"] = "";
          

                 dt1.Rows.Add(dr);
                 dt1.TableName = "UyeIslemHacmi";
                 context.Response.Write(Genel.DataTableToJSon("0", dt1, "UYENO,T,S,G,D,M,GIRDI,CIKTI,ESASBRM,MALADI,USTGRUP,ANAGRUP"));

                 // The status is set after Write. This works while the response is still buffered,
                 // the ASP.NET default, because headers are sent only when output is flushed.
                 context.Response.StatusCode = 400;
             }
        
         }

         /// <summary>
         /// False means a new instance per request. The handler holds no fields to share between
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
