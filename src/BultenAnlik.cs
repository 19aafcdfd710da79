/*
 * Serves an instant bulletin as JSON from the AndAnlikBultenTablosu table-valued function in the
 * BORSA database. ProcessRequest turns the Tarih query value, or today when it is absent, into a
 * date string and places it inside the SQL text as the function argument before filling a DataSet.
 * The price columns arrive as text with comma decimals and are converted to floats in SQL. When
 * nothing comes back, a single placeholder row is added and the status is set to 400 before
 * Genel.DataTableToJSon serialises the table. CsbultenAnlik mirrors the row shape as plain string
 * properties.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;

namespace WebService2
{
    /// <summary>
    /// Summary description for BultenAnlik
    /// </summary>
    public class BultenAnlik : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            String strTarih = context.Request.QueryString["Tarih"];
            String strSql = "";


            // Both branches depend on the server's current culture. ToShortDateString gives the
            // date alone, while DateTime.Parse(...).ToString() re-renders the parsed value with
            // its time part, so the function receives differently shaped strings in the two cases.
            // An unparsable Tarih makes DateTime.Parse throw a FormatException before any database
            // work.
            if (String.IsNullOrEmpty(strTarih))
                strTarih = DateTime.Now.ToShortDateString();
            else
            {
                strTarih = DateTime.Parse(strTarih).ToString();
            }
            // The server address comes from the ServerIP setting and the login from BultenLogin;
            // the database name is fixed.
            String conBultenImage = "Server=" + WebService2.Properties.Settings.Default.ServerIP + ";Database=BORSA;" + WebService2.Properties.Settings.Default.BultenLogin;
            SqlConnection thisConnection = new SqlConnection(conBultenImage);


            // Commas in the stored price text are swapped for dots so the float conversion accepts
            // them, and the result is rounded to three places. For example, '12,3456' becomes
            // 12.3456 and then 12.346.
            strSql = " SELECT ANAGRUP,ANAGRUP_ENG,ANAGRUP_ISP, ALTGRUP,ALTGRUP_ENG,ALTGRUP_ISP, MAL,MAL_ENG,MAL_ISP, KOD, ANAKOD, ALTKOD, ESASBRM, YARDBRM, round(Convert(float,replace(MINFIYAT,',','.')),3) as MINFIYAT, round(Convert(float,replace(MAXFIYAT,',','.')),3) as MAXFIYAT, round(Convert(float,replace(ORTFIYAT,',','.')),3) as ORTFIYAT, MIKTAR, ILKMIKTAR, TUTAR ";
            // The date text is embedded between single quotes as the function's only argument, so
            // the function sees exactly the string that the branch above produced.
            strSql = strSql + " FROM     dbo.AndAnlikBultenTablosu('" + strTarih + "') AS AndAnlikBultenTablosu ";


            SqlDataAdapter myCommand = new SqlDataAdapter(strSql, thisConnection);
            DataSet ds = new DataSet();
            myCommand.Fill(ds);
            CsbultenAnlik[] jsbultenAnlik = new CsbultenAnlik[ds.Tables[0].Rows.Count];
            for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
            {
                jsbultenAnlik[j] = new CsbultenAnlik(ds.Tables[0].Rows[j]["ANAGRUP"].ToString(), ds.Tables[0].Rows[j]["ANAGRUP_ENG"].ToString(), ds.Tables[0].Rows[j]["ANAGRUP_ISP"].ToString(), ds.Tables[0].Rows[j]["ALTGRUP"].ToString(), ds.Tables[0].Rows[j]["ALTGRUP_ENG"].ToString(), ds.Tables[0].Rows[j]["ALTGRUP_ISP"].ToString(), ds.Tables[0].Rows[j]["MAL"].ToString(), ds.Tables[0].Rows[j]["MAL_ENG"].ToString(), ds.Tables[0].Rows[j]["MAL_ISP"].ToString(), ds.Tables[0].Rows[j]["KOD"].ToString(), ds.Tables[0].Rows[j]["ANAKOD"].ToString(), ds.Tables[0].Rows[j]["ALTKOD"].ToString(), ds.Tables[0].Rows[j]["ESASBRM"].ToString(), ds.Tables[0].Rows[j]["YARDBRM"].ToString(), ds.Tables[0].Rows[j]["MINFIYAT"].ToString(), ds.Tables[0].Rows[j]["MAXFIYAT"].ToString(), ds.Tables[0].Rows[j]["ORTFIYAT"].ToString(), ds.Tables[0].Rows[j]["MIKTAR"].ToString(), ds.Tables[0].Rows[j]["ILKMIKTAR"].ToString(), ds.Tables[0].Rows[j]["TUTAR"].ToString());
            }

            // An empty result still yields one row: most fields are "0", while ALTGRUP and YARDBRM
            // are empty. Status 400 marks the response, and the body keeps the same column layout.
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
                drDataRow["KOD"] = "0";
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

                dtTable.Rows.Add(drDataRow);
                context.Response.StatusCode = 400;
            }

            DataTable dt = ds.Tables[0];
            // The table is renamed AnlikBulten before serialisation, and the column list repeats
            // the twenty selected columns in the order of the SELECT.
            dt.TableName = "AnlikBulten";
            context.Response.Write(Genel.DataTableToJSon("0", dt, "ANAGRUP,ANAGRUP_ENG,ANAGRUP_ISP,ALTGRUP,ALTGRUP_ENG,ALTGRUP_ISP,MAL,MAL_ENG,MAL_ISP,KOD,ANAKOD,ALTKOD,ESASBRM,YARDBRM,MINFIYAT,MAXFIYAT,ORTFIYAT,MIKTAR,ILKMIKTAR,TUTAR"));
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Holds one bulletin row as strings. The constructor fills the twenty selected columns,
        /// while SATIS, MUAMELE, AY and Tarih stay null because nothing assigns them.
        /// </summary>
        public class CsbultenAnlik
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
            public String KOD { get; set; }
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
            public String Tarih { get; set; }

            public CsbultenAnlik(string ANAGRUP, string ANAGRUP_ENG, string ANAGRUP_ISP, string ALTGRUP, string ALTGRUP_ENG, string ALTGRUP_ISP, string MAL, string MAL_ENG, string MAL_ISP, string KOD, string ANAKOD, string ALTKOD, string ESASBRM, string YARDBRM, string MINFIYAT, string MAXFIYAT, string ORTFIYAT, string MIKTAR, string ILKMIKTAR, string TUTAR)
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
                this.KOD = KOD;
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
            }
        }

    }
}
