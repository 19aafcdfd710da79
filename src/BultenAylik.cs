/*
 * Returns a monthly bulletin as JSON from the AndAylikBultenTablosu table-valued function in the
 * BORSA database. ProcessRequest takes AY and YIL from the query string and defaults each one
 * independently to the current month or year. It passes both as command parameters and fills a
 * DataSet ordered by MALKOD. An empty result is replaced by a single placeholder row and a 400
 * status before Genel.DataTableToJSon serialises the table. CsbultenAy mirrors the row shape with
 * string properties.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;

namespace WebService2
{
    /// <summary>
    /// Summary description for BultenAylik
    /// </summary>
    public class BultenAylik : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            String strAy = context.Request.QueryString["AY"];
            String strYil = context.Request.QueryString["YIL"];

            String strSql = "";
            
                // The defaults are independent: YIL=2019 with no AY asks for the current month of
                // 2019, and AY=3 with no YIL asks for March of the current year.
                if (String.IsNullOrEmpty(strYil))
                    strYil = DateTime.Now.Year.ToString();

                if (String.IsNullOrEmpty(strAy))
                    strAy = DateTime.Now.Month.ToString();

                string conString = "Server=" + WebService2.Properties.Settings.Default.ServerIP + ";Database=BORSA;" + WebService2.Properties.Settings.Default.BultenLogin;
                SqlConnection thisConnection = new SqlConnection(conString);


            // Prices are rounded to three places directly, with no comma replacement as in the
            // instant bulletin. The selection adds SATIS and MUAMELE, and the code column is named
            // MALKOD here.
            strSql = " SELECT ANAGRUP,ANAGRUP_ENG,ANAGRUP_ISP, ALTGRUP,ALTGRUP_ENG,ALTGRUP_ISP, MAL, MAL_ENG,MAL_ISP, MALKOD, ANAKOD, ALTKOD, ESASBRM, YARDBRM, round(MINFIYAT,3) as MINFIYAT, round(MAXFIYAT,3) as MAXFIYAT, round(ORTFIYAT,3) as ORTFIYAT, MIKTAR, ILKMIKTAR, TUTAR, SATIS, MUAMELE ";
            strSql = strSql + " FROM     dbo.AndAylikBultenTablosu(@Ay, @Yil) AS AndAylikBultenTablosu ";
            strSql += " ORDER BY MALKOD";

            SqlDataAdapter myCommand = new SqlDataAdapter(strSql, thisConnection);
            // AddWithValue with string values sends both arguments as nvarchar text, so SQL Server
            // converts them to the function's parameter types.
            myCommand.SelectCommand.Parameters.AddWithValue("@Ay", strAy);
            myCommand.SelectCommand.Parameters.AddWithValue("@Yil", strYil);
            DataSet ds = new DataSet();
            // Fill opens and closes the connection on its own. An empty result still produces
            // table 0 with the selected columns, which the row count checks below rely on.
            myCommand.Fill(ds);
            CsbultenAy[] jsbultenAy = new CsbultenAy[ds.Tables[0].Rows.Count];
            for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
            {
                jsbultenAy[j] = new CsbultenAy(ds.Tables[0].Rows[j]["ANAGRUP"].ToString(), ds.Tables[0].Rows[j]["ANAGRUP_ENG"].ToString(), ds.Tables[0].Rows[j]["ANAGRUP_ISP"].ToString(), ds.Tables[0].Rows[j]["ALTGRUP"].ToString(), ds.Tables[0].Rows[j]["ALTGRUP_ENG"].ToString(), ds.Tables[0].Rows[j]["ALTGRUP_ISP"].ToString(), ds.Tables[0].Rows[j]["MAL"].ToString(), ds.Tables[0].Rows[j]["MAL_ENG"].ToString(), ds.Tables[0].Rows[j]["MAL_ISP"].ToString(), ds.Tables[0].Rows[j]["MALKOD"].ToString(), ds.Tables[0].Rows[j]["ANAKOD"].ToString(), ds.Tables[0].Rows[j]["ALTKOD"].ToString(), ds.Tables[0].Rows[j]["ESASBRM"].ToString(), ds.Tables[0].Rows[j]["YARDBRM"].ToString(), ds.Tables[0].Rows[j]["MINFIYAT"].ToString(), ds.Tables[0].Rows[j]["MAXFIYAT"].ToString(), ds.Tables[0].Rows[j]["ORTFIYAT"].ToString(), ds.Tables[0].Rows[j]["MIKTAR"].ToString(), ds.Tables[0].Rows[j]["ILKMIKTAR"].ToString(), ds.Tables[0].Rows[j]["TUTAR"].ToString(), ds.Tables[0].Rows[j]["SATIS"].ToString(), ds.Tables[0].Rows[j]["MUAMELE"].ToString());
            }
            // With no rows, one placeholder row is added so the JSON still carries the full
            // twenty-two-column layout. Text fields get "0", ALTGRUP and YARDBRM get an empty
            // string, and the status becomes 400.
            if (ds.Tables[0].Rows.Count == 0)
            {

                DataTable dtTable = ds.Tables[0];
                DataRow drDataRow = dtTable.NewRow();
                drDataRow["ANAGRUP"] = "0";
                drDataRow["ANAGRUP_ENG"] = "0";
                drDataRow["ANAGRUP_ISP"] = "0";
                drDataRow["ALTGRUP"] = "";
                drDataRow["ALTGRUP_ENG"] = "0";
                drDataRow["ALTGRUP_ISP"] = "0";
                drDataRow["MAL"] = "0";
                drDataRow["MAL_ENG"] = "0";
                drDataRow["MAL_ISP"] = "0";
                drDataRow["MALKOD"] = "0";
                drDataRow["ANAKOD"] = "0";
                drDataRow["ALTKOD"] = "0";
                drDataRow["ESASBRM"] = "0";
                drDataRow["YARDBRM"] = "";
                drDataRow["MINFIYAT"] = "0";
                drDataRow["MAXFIYAT"] = "0";
                drDataRow["ORTFIYAT"] = "0";
                drDataRow["MIKTAR"] = "0";
                drDataRow["ILKMIKTAR"] = "0";
                drDataRow["TUTAR"] = "0";
                drDataRow["SATIS"] = "0";
                drDataRow["MUAMELE"] = "0";


                dtTable.Rows.Add(drDataRow);
                context.Response.StatusCode = 400;
            }

            DataTable dt = ds.Tables[0];
            // This handler uses the same table name, Bulten, as the Bulten and BultenGunlukAnlik
            // handlers. The column list repeats the twenty-two selected columns in the same order.
            dt.TableName = "Bulten";
            context.Response.Write(Genel.DataTableToJSon("0", dt, "ANAGRUP,ANAGRUP_ENG,ANAGRUP_ISP,ALTGRUP,ALTGRUP_ENG,ALTGRUP_ISP,MAL,MAL_ENG,MAL_ISP,MALKOD,ANAKOD,ALTKOD,ESASBRM,YARDBRM,MINFIYAT,MAXFIYAT,ORTFIYAT,MIKTAR,ILKMIKTAR,TUTAR,SATIS,MUAMELE"));
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request instead of
        /// reusing one.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Holds one monthly row as strings. The constructor covers the twenty-two selected
        /// columns, and AY and YIL stay null because nothing assigns them.
        /// </summary>
        public class CsbultenAy
        {
            public String ANAGRUP { get; set; }
            public String ANAGRUP_ENG { get; set; }
            public String ANAGRUP_ISP { get; set; }
            public String ALTGRUP { get; set; }
            public String ALTGRUP_ENG { get; set; }
            public String ALTGRUP_ISP { get; set; }
            public String MAL { get; set; }
            public String MAL_ENG { get; set; }
            public String MAL_ISP { get; set; }
            public String MALKOD { get; set; }
            public String ANAKOD { get; set; }
            public String ALTKOD { get; set; }
            public String ESASBRM { get; set; }
            public String YARDBRM { get; set; }
            public String MINFIYAT { get; set; }
            public String MAXFIYAT { get; set; }
            public String ORTFIYAT { get; set; }
            public String MIKTAR { get; set; }
            public String ILKMIKTAR { get; set; }
            public String TUTAR { get; set; }
            public String SATIS { get; set; }
            public String MUAMELE { get; set; }
            public String AY { get; set; }
            public String YIL { get; set; }


            public CsbultenAy(string ANAGRUP, string ANAGRUP_ENG, string ANAGRUP_ISP, string ALTGRUP, string ALTGRUP_ENG, string ALTGRUP_ISP, string MAL, string MAL_ENG, string MAL_ISP, string MALKOD, string ANAKOD, string ALTKOD, string ESASBRM, string YARDBRM, string MINFIYAT, string MAXFIYAT, string ORTFIYAT, string MIKTAR, string ILKMIKTAR, string TUTAR, string SATIS, string MUAMELE)
            {
                this.ANAGRUP = ANAGRUP;
                this.ANAGRUP_ENG = ANAGRUP_ENG;
                this.ANAGRUP_ISP = ANAGRUP_ISP;
                this.ALTGRUP = ALTGRUP;
                this.ALTGRUP_ENG = ALTGRUP_ENG;
                this.ALTGRUP_ISP = ALTGRUP_ISP;
                this.MAL = MAL;
                this.MAL_ENG = MAL_ENG;
                this.MAL_ISP = MAL_ISP;
                this.MALKOD = MALKOD;
                this.ANAKOD = ANAKOD;
                this.ALTKOD = ALTKOD;
                this.ESASBRM = ESASBRM;
                this.YARDBRM = YARDBRM;
                this.MINFIYAT = MINFIYAT;
                this.MAXFIYAT = MAXFIYAT;
                this.ORTFIYAT = ORTFIYAT;
                this.MIKTAR = MIKTAR;
                this.ILKMIKTAR = ILKMIKTAR;
                this.TUTAR = TUTAR;
                this.SATIS = SATIS;
                this.MUAMELE = MUAMELE;
            }
        }

    }
}
