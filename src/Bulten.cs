/*
 * Answers an HTTP request with a JSON price list read from the GrnPanoMalFiyatListesi view in the
 * ABBS2013 database. ProcessRequest builds one of two SELECT statements, depending on whether the
 * tarih query value is present, and fills a DataSet through a SqlDataAdapter. It then passes the
 * first table to Genel.DataTableToJSon and writes the returned text straight to the response.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace WebService2
{
    /// <summary>
    /// Summary description for Bulten
    /// </summary>
    public class Bulten : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            String strTarih = context.Request.QueryString["tarih"];
            String strSql = "";
            // The server instance and database are fixed here; only the login part comes from
            // application settings.
            SqlConnection thisConnection = new SqlConnection("Server=.\\sql2012;Database=ABBS2013;" + Properties.Settings.Default.BultenLogin);
            // Without tarih, every row of the view is returned. With it, style 102 makes SQL
            // Server read the text as yyyy.mm.dd, so tarih=2013.05.14 becomes midnight of 14 May
            // 2013 and only that date matches.
            if (String.IsNullOrEmpty(strTarih))
                strSql = "SELECT  ROW_NUMBER() OVER(ORDER BY SATIS_MAKBUZ_TARIHI,MAL_ADI) as id, SATIS_MAKBUZ_TARIHI, MAL_ADI, MAL_KODU, URUN_BAREM_ADI, MinFiyat, MaxFiyat, Round(OrtFiyat,2) as OrtFiyat" +
                         " FROM GrnPanoMalFiyatListesi " +
                         " ORDER BY SATIS_MAKBUZ_TARIHI,MAL_ADI";
            else
                strSql = "SELECT  ROW_NUMBER() OVER(ORDER BY SATIS_MAKBUZ_TARIHI,MAL_ADI) as id, SATIS_MAKBUZ_TARIHI, MAL_ADI, MAL_KODU, URUN_BAREM_ADI, MinFiyat, MaxFiyat, Round(OrtFiyat,2) as OrtFiyat" +
                         " FROM GrnPanoMalFiyatListesi " +
                         " WHERE  (SATIS_MAKBUZ_TARIHI = CONVERT(DATETIME, @tarih + ' 00:00:00', 102)) ORDER BY SATIS_MAKBUZ_TARIHI,MAL_ADI";
            SqlDataAdapter myCommand = new SqlDataAdapter(strSql, thisConnection);
            if (!String.IsNullOrEmpty(strTarih))
                myCommand.SelectCommand.Parameters.AddWithValue("@tarih", strTarih);
            DataSet ds = new DataSet();
            // Fill opens and closes the connection itself, so no explicit Open or Close is needed
            // here.
            myCommand.Fill(ds);
            Csbulten[] jsbulten = new Csbulten[ds.Tables[0].Rows.Count];
            for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
            {
                jsbulten[j] = new Csbulten(Int32.Parse(ds.Tables[0].Rows[j]["id"].ToString()), ds.Tables[0].Rows[j]["MAL_ADI"].ToString(), ds.Tables[0].Rows[j]["MinFiyat"].ToString(), ds.Tables[0].Rows[j]["MaxFiyat"].ToString(), ds.Tables[0].Rows[j]["OrtFiyat"].ToString());
            }

            DataTable dt = ds.Tables[0];
            dt.TableName = "Bulten";
            // The column list names id, MAL_ADI and the three prices; the date, MAL_KODU and
            // URUN_BAREM_ADI are selected but are not in that list.
            context.Response.Write(Genel.DataTableToJSon("0", dt, "id,MAL_ADI,MinFiyat,MaxFiyat,OrtFiyat"));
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
            public int id { get; set; }
            public string MAL_ADI { get; set; }
            public string MinFiyat { get; set; }
            public string MaxFiyat { get; set; }
            public string OrtFiyat { get; set; }
            public Csbulten(int id, string MAL_ADI, string MinFiyat, string MaxFiyat, string OrtFiyat)
            {
                this.id = id;
                this.MAL_ADI = MAL_ADI;
                this.MinFiyat = MinFiyat;
                this.MaxFiyat = MaxFiyat;
                this.OrtFiyat = OrtFiyat;
            }
        }

    }
    
}
