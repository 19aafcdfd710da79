/*
 * Lists members from GrnUyeListesi, filtered by the optional TUMU, ASKI, IHRACAT and ITHALAT
 * query-string flags, and writes the rows through Genel.DataTableToJSon. ProcessRequest turns each
 * flag into a fixed SQL fragment appended to one WHERE string and runs the SELECT. It copies the
 * rows into CsUyeListesi and sets status 200 or 400 from the row count.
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
    /// UyeListesi için kısa açıklama
    /// </summary>
    public class UyeListesi : IHttpHandler
    {
        //JSon For String
        public class CsUyeListesi
        {
            /// <summary>
            /// il, ilce and the three Aciklama properties are filled from the IL, ILCE, ACIKLAMA,
            /// ACIKLAMA_ENG and ACIKLAMA_ISP columns. The row lookups below use those upper-case
            /// names.
            /// </summary>
            public string SICILNO { get; set; }
            public string UNVAN { get; set; }
            public string UYEDURUM { get; set; }
            public string MESLEK { get; set; }
            public string il { get; set; }
            public string ilce { get; set; }
            public string Aciklama { get; set; }
            public string Aciklama_Eng { get; set; }
            public string Aciklama_Isp { get; set; }

            public CsUyeListesi(string SICILNO
            , string UNVAN
            , string UYEDURUM
            , string MESLEK
            , string il
            , string ilce
            , string Aciklama
            , string Aciklama_Eng
            , string Aciklama_Isp)
            {
                this.SICILNO = SICILNO;
                this.UNVAN = UNVAN;
                this.UYEDURUM = UYEDURUM;
                this.MESLEK = MESLEK;
                this.il = il;
                this.ilce = ilce;
                this.Aciklama = Aciklama;
                this.Aciklama_Eng = Aciklama_Eng;
                this.Aciklama_Isp = Aciklama_Isp;

            }

        }

        public void ProcessRequest(HttpContext context)
        {
            string TUMU;
            TUMU = context.Request.QueryString["TUMU"];
            string ASKI;
            ASKI = context.Request.QueryString["ASKI"];
            string ITHALAT;
            ITHALAT = context.Request.QueryString["ITHALAT"];
            string IHRACAT;
            IHRACAT = context.Request.QueryString["IHRACAT"];

            string Sql;

            Sql = "";
            string PWhereString;
            // Starting from " 1=1 " lets each flag append an AND clause without checking whether
            // another condition came first.
            PWhereString = " 1=1  ";
            // Only the exact text TRUE includes members that have a KAPANISTARIH. A missing value
            // or any other value keeps just the rows where it is NULL.
            if ((!string.IsNullOrEmpty(TUMU))&&(TUMU=="TRUE")){ PWhereString=PWhereString+ "  " ;}
            else { PWhereString = PWhereString + " and (KAPANISTARIH IS NULL) "; }
            // Each of these flags has three outcomes. Absent or empty adds nothing, exact TRUE
            // adds = 1, and anything else, including lower-case true, adds = 0. For example,
            // ?ASKI=TRUE&IHRACAT=no gives 1=1 and (KAPANISTARIH IS NULL) AND (ASKI = 1) AND
            // (IHRACAT = 0).
            if (!string.IsNullOrEmpty(ASKI)) {
                if (ASKI == "TRUE") { PWhereString = PWhereString + "  AND (ASKI = 1) "; }
                else { PWhereString = PWhereString + " AND (ASKI = 0) "; }               
            }
            if (!string.IsNullOrEmpty(IHRACAT)) {

                // A TRUE export or import flag also adds FAALIYETKODU='2200'. The = 0 form adds no
                // such condition.
                if (IHRACAT == "TRUE") { PWhereString = PWhereString + "  AND (IHRACAT = 1) and (FAALIYETKODU='2200') "; }
                else { PWhereString = PWhereString + " AND (IHRACAT = 0) "; }                 
            }
            if (!string.IsNullOrEmpty(ITHALAT)) {
                if (ITHALAT == "TRUE") { PWhereString = PWhereString + "  AND (ITHALAT = 1) and (FAALIYETKODU='2200') "; }
                else { PWhereString = PWhereString + " AND (ITHALAT = 0) "; }  
            }


            if (PWhereString != "")
            {

                string SQLstring;
                // ServerIP supplies the server and UyeLogin the rest of the connection string
                // after the fixed database name.
                SQLstring = "Server=" + Properties.Settings.Default.ServerIP + ";Database=BORSA;" + Properties.Settings.Default.UyeLogin;

                SqlConnection Baglan = new SqlConnection(SQLstring);

                Sql =
                @" SELECT  SICILNO, UNVAN, UYEDURUM, MESLEK, IL, ILCE,ACIKLAMA,ACIKLAMA_ENG,ACIKLAMA_ISP FROM     GrnUyeListesi ";
                Sql = Sql + " where ";
                // Only the fixed fragments above are appended, so no query-string text reaches the
                // SQL and the adapter gets no parameters.
                Sql = Sql + PWhereString;

                SqlDataAdapter sda = new SqlDataAdapter(Sql, Baglan);

                DataSet dsk = new DataSet();

                // Fill opens and closes the connection itself and creates Tables[0] with its
                // columns even when the filters match nothing.
                sda.Fill(dsk);

                CsUyeListesi[] hsp = new CsUyeListesi[dsk.Tables[0].Rows.Count];

                for (int i = 0; i < dsk.Tables[0].Rows.Count; i++)
                {
                    hsp[i] = new CsUyeListesi(
                        dsk.Tables[0].Rows[i]["SICILNO"].ToString(),
                        dsk.Tables[0].Rows[i]["UNVAN"].ToString(),
                        dsk.Tables[0].Rows[i]["UYEDURUM"].ToString(),
                        dsk.Tables[0].Rows[i]["MESLEK"].ToString(),
                        dsk.Tables[0].Rows[i]["IL"].ToString(),
                        dsk.Tables[0].Rows[i]["ILCE"].ToString(),
                        dsk.Tables[0].Rows[i]["ACIKLAMA"].ToString(),
                        dsk.Tables[0].Rows[i]["ACIKLAMA_ENG"].ToString(),
                        dsk.Tables[0].Rows[i]["ACIKLAMA_ISP"].ToString());

                    // 200 is set once per copied row, so any non-empty list ends as 200. An empty
                    // list gets 400 from the check below.
                    context.Response.StatusCode = 200;

                }
                if (dsk.Tables[0].Rows.Count == 0)
                {
                    context.Response.StatusCode = 400;
                }
                DataTable Tablo = dsk.Tables[0];
                Tablo.TableName = "UyeListesi";
                // The output columns use the upper-case database names (IL, ILCE, ACIKLAMA…), not
                // the mixed-case CsUyeListesi property names.
                context.Response.Write(Genel.DataTableToJSon("0", Tablo, "SICILNO,UNVAN,UYEDURUM" +
                ",MESLEK,IL,ILCE,ACIKLAMA,ACIKLAMA_ENG,ACIKLAMA_ISP"));
            }
            else
            {
                DataTable dt1 = new DataTable();
                dt1.Columns.Add("SICILNO");
                dt1.Columns.Add("UNVAN");
                dt1.Columns.Add("UYEDURUM");
                dt1.Columns.Add("MESLEK");
                dt1.Columns.Add("il");
                dt1.Columns.Add("ilce");
                dt1.Columns.Add("Aciklama");
                dt1.Columns.Add("Aciklama_Eng");
                dt1.Columns.Add("Aciklama_Isp");

                DataRow dr = dt1.NewRow();
                dr["SICILNO"] = "Sorgu Boş";
                dr["UNVAN"] = "";
                dr["UYEDURUM"] = "";
                dr["MESLEK"] = "";
                dr["il"] = "";
                dr["ilce"] = "";
                dr["Aciklama"] = "";
                dr["Aciklama_Eng"] = "";
                dr["Aciklama_Isp"] = "";


                dt1.Rows.Add(dr);
                dt1.TableName = "UyeListesi";
                context.Response.Write(Genel.DataTableToJSon("0", dt1, "SICILNO,UNVAN,UYEDURUM" +
                            ",MESLEK,il,ilce,Aciklama,Aciklama_Eng,Aciklama_Isp"));

                context.Response.StatusCode = 400;
            }

        }

        /// <summary>
        /// False makes ASP.NET build a new handler per request. All filter state lives in
        /// ProcessRequest's locals.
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
