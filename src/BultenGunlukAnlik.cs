/*
 * Returns the instant daily bulletin for one registration date as JSON from the
 * GrnAnlikBultenGunluk view in BORSA. ProcessRequest filters either on the tarih query value,
 * passed as a parameter, or on today's date, inlined as text. It then fills a DataSet, adds a
 * placeholder row when nothing is found, and serialises the table with Genel.DataTableToJSon.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;

namespace WebService2
{
    /// <summary>
    /// Summary description for BultenGunlukAnlik
    /// </summary>
    public class BultenGunlukAnlik : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            String strTarih = context.Request.QueryString["tarih"];
            String strSql = "";
            string strYil = "";
            // A non-empty tarih must parse under the server culture here, or DateTime.Parse throws
            // before the query runs.
            if (String.IsNullOrEmpty(strTarih))
                strYil = DateTime.Now.Year.ToString();
            else
            {
                strYil = DateTime.Parse(strTarih).Year.ToString();
            }
            String strConnBulten = "Server=" + WebService2.Properties.Settings.Default.ServerIP + ";Database=BORSA;" + WebService2.Properties.Settings.Default.BultenLogin;
            SqlConnection thisConnection = new SqlConnection(strConnBulten);


            // Every row gets the constant id 1, so id does not tell rows apart in the output.
            strSql = " SELECT  1 as id, UrunAdi,round(MinFiyat,3) as MinFiyat,";
            strSql += " round(MaxFiyat,3) as MaxFiyat,round(OrtFiyat,3) as OrtFiyat, Miktar,IslTut,Satis,Birimi,MuamAd,Ust3Adi,KOD  FROM GrnAnlikBultenGunluk ";

            // Style 103 makes SQL Server read the text as dd/mm/yyyy, so tarih=14/05/2013 matches
            // midnight of 14 May 2013. The no-date branch relies on ToShortDateString producing
            // the same day-month-year order.
            if (String.IsNullOrEmpty(strTarih))
                strSql = strSql + " where  TescilTarihi= CONVERT(DATETIME, '" + DateTime.Now.ToShortDateString() + " 00:00:00', 103)";
            else
                strSql = strSql + " where  TescilTarihi= CONVERT(DATETIME, @tarih + ' 00:00:00', 103)  ";


            // All returned rows share the one TescilTarihi, so in effect the result is ordered by
            // SIRALAMA.
            strSql += " ORDER BY TescilTarihi DESC, SIRALAMA";
            SqlDataAdapter myCommand = new SqlDataAdapter(strSql, thisConnection);
            if (!String.IsNullOrEmpty(strTarih))
                myCommand.SelectCommand.Parameters.AddWithValue("@tarih", strTarih);
            DataSet ds = new DataSet();
            myCommand.Fill(ds);
            Csbulten[] jsbulten = new Csbulten[ds.Tables[0].Rows.Count];
            for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
            {
                jsbulten[j] = new Csbulten(Int32.Parse(ds.Tables[0].Rows[j]["id"].ToString()), ds.Tables[0].Rows[j]["UrunAdi"].ToString(), ds.Tables[0].Rows[j]["MinFiyat"].ToString(), ds.Tables[0].Rows[j]["MaxFiyat"].ToString(), ds.Tables[0].Rows[j]["OrtFiyat"].ToString(), ds.Tables[0].Rows[j]["Miktar"].ToString(), ds.Tables[0].Rows[j]["IslTut"].ToString(), ds.Tables[0].Rows[j]["Satis"].ToString(), ds.Tables[0].Rows[j]["Birimi"].ToString(), ds.Tables[0].Rows[j]["MuamAd"].ToString(), ds.Tables[0].Rows[j]["Ust3Adi"].ToString(), ds.Tables[0].Rows[j]["KOD"].ToString());
            }

            // With no rows, a placeholder is added with id 0, zero prices, and an empty UrunAdi,
            // Satis and Birimi. Unlike the monthly and instant handlers, this handler leaves the
            // status code unchanged.
            if (ds.Tables[0].Rows.Count == 0)
            {

                DataTable dtTable = ds.Tables[0];
                DataRow drDataRow = dtTable.NewRow();
                drDataRow["id"] = 0;
                drDataRow["UrunAdi"] = "";
                drDataRow["MinFiyat"] = "0";
                drDataRow["MaxFiyat"] = "0";
                drDataRow["OrtFiyat"] = "0";
                drDataRow["Miktar"] = "0";
                drDataRow["IslTut"] = "0";
                drDataRow["Satis"] = "";
                drDataRow["Birimi"] = "";
                drDataRow["MuamAd"] = "0";
                drDataRow["Ust3Adi"] = "0";
                drDataRow["KOD"] = "0";

                dtTable.Rows.Add(drDataRow);
            }

            DataTable dt = ds.Tables[0];
            // The table is named Bulten, and the column list matches the twelve selected columns
            // in order.
            dt.TableName = "Bulten";
            context.Response.Write(Genel.DataTableToJSon("0", dt, "id,UrunAdi,MinFiyat,MaxFiyat,OrtFiyat,Miktar,IslTut,Satis,Birimi,MuamAd,Ust3Adi,KOD"));
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Holds one row, with id as an int and every other column as a string; the constructor
        /// sets all twelve properties.
        /// </summary>
        public class Csbulten
        {
            public int id { get; set; }
            public string UrunAdi { get; set; }
            public string MinFiyat { get; set; }
            public string MaxFiyat { get; set; }
            public string OrtFiyat { get; set; }
            public string Miktar { get; set; }
            public string IslTut { get; set; }
            public string Satis { get; set; }
            public string Birimi { get; set; }
            public string MuamAd { get; set; }
            public string Ust3Adi { get; set; }
            public string KOD { get; set; }
            public Csbulten(int id, string UrunAdi, string MinFiyat, string MaxFiyat, string OrtFiyat, string Miktar, string IslTut, string Satis, string Birimi, string MuamAd, string Ust3Adi, string KOD)
            {
                this.id = id;
                this.UrunAdi = UrunAdi;
                this.MinFiyat = MinFiyat;
                this.MaxFiyat = MaxFiyat;
                this.OrtFiyat = OrtFiyat;
                this.Miktar = Miktar;
                this.IslTut = IslTut;
                this.Satis = Satis;
                this.Birimi = Birimi;
                this.MuamAd = MuamAd;
                this.Ust3Adi = Ust3Adi;
                this.KOD = KOD;
            }
        }
    }
}
