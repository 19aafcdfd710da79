/*
 * Checks a login name and password from the query string against TblMobilBultenKullTanim and
 * writes a one-row JSON table named Durum. K_ADI and K_SIFRE must both be non-empty. If either is
 * missing, no database call is made and the row carries "Sorgu Boş" with status 400. On a match,
 * Durum is "True" and the first matching row's KullNo, KullAdi, KullSoyadi, UyeNo and Admin are
 * copied. With no match, Durum is "False" and the status is 401; any exception also gives "False",
 * with status 400.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Data;

namespace WebService2
{
    /// <summary>
    /// Summary description for KullaniciDogrula
    /// </summary>
    public class KullaniciDogrula : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            string K_adi = context.Request.QueryString["K_ADI"];
            string K_sifre = context.Request.QueryString["K_SIFRE"];


            string sqlSorgu = "";
            string strWHERE = "";
            // Both values are required. If either is null or empty, strWHERE stays empty and
            // control goes to the else branch at the end.
            if (!string.IsNullOrEmpty(K_adi) && !string.IsNullOrEmpty(K_sifre))
            {
                strWHERE = " LoginName=@LoginName  and Sifre=@Sifre  ";
            }
            else { strWHERE = ""; }


            if (strWHERE != "")
            {
                // The connection is never opened here, because SqlDataAdapter.Fill opens a closed
                // connection for the call and closes it again afterwards.
                SqlConnection con5 = new SqlConnection("Server=" + Properties.Settings.Default.ServerIP + ";Database=BORSA;" + Properties.Settings.Default.MobilLogin);

                sqlSorgu = " SELECT * FROM TblMobilBultenKullTanim  ";
                sqlSorgu = sqlSorgu + " where ";
                sqlSorgu = sqlSorgu + strWHERE;



                // Every branch fills all six columns with strings, so the JSON has the same shape
                // for success and failure.
                DataTable dt = new DataTable();
                dt.Columns.Add("Durum");
                dt.Columns.Add("KullNo");
                dt.Columns.Add("KullAdi");
                dt.Columns.Add("KullSoyadi");
                dt.Columns.Add("UyeNo");
                dt.Columns.Add("Admin");
                DataRow dr;
                dr = dt.NewRow();



                try
                {

                    SqlDataAdapter da = new SqlDataAdapter(sqlSorgu, con5);
                    da.SelectCommand.Parameters.AddWithValue("@LoginName", K_adi);
                    da.SelectCommand.Parameters.AddWithValue("@Sifre", K_sifre);
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    // Only the first row is read, so if several rows match the credentials, the
                    // later ones are ignored.
                    if (ds.Tables[0].Rows.Count > 0)
                    {

                        dr["Durum"] = "True";
                        dr["KullNo"] = ds.Tables[0].Rows[0]["KullNo"].ToString();
                        dr["KullAdi"] = ds.Tables[0].Rows[0]["KullAdi"].ToString();
                        dr["KullSoyadi"] = ds.Tables[0].Rows[0]["KullSoyadi"].ToString();
                        dr["UyeNo"] = ds.Tables[0].Rows[0]["UyeNo"].ToString();

                        dr["Admin"] = ds.Tables[0].Rows[0]["Admin"].ToString();

                        dt.Rows.Add(dr);
                    }
                    else
                    {
                        dr["Durum"] = "False";
                        dr["KullNo"] = "";
                        dr["KullAdi"] = "";
                        dr["KullSoyadi"] = "";
                        dr["UyeNo"] = "";
                        dr["Admin"] = "";
                        // A 401 here separates wrong credentials from the 400 that is used for
                        // exceptions and for missing input.
                        context.Response.StatusCode = 401;


                        dt.Rows.Add(dr);
                    }



                }
                catch (Exception ex)
                {
                    dr["Durum"] = "False";
                    dr["KullNo"] = "";
                    dr["KullAdi"] = "";
                    dr["KullSoyadi"] = "";
                    dr["UyeNo"] = "";
                    dr["Admin"] = "";
                    dt.Rows.Add(dr);
                    context.Response.StatusCode = 400;
                }

                dt.TableName = "Durum";

                // The comma-separated list names the columns to serialize, in this order.
                context.Response.Write(Genel.DataTableToJSon("0", dt, "Durum,KullNo,KullAdi,KullSoyadi,UyeNo,Admin"));
            }
            else
            {

                DataTable dt = new DataTable();
                dt.Columns.Add("Durum");
                dt.Columns.Add("KullNo");
                dt.Columns.Add("KullAdi");
                dt.Columns.Add("KullSoyadi");
                dt.Columns.Add("UyeNo");
                dt.Columns.Add("Admin");
                DataRow dr;
                dr = dt.NewRow();
                dr["Durum"] = "Sorgu Boş";
                dr["KullNo"] = "";
                dr["KullAdi"] = "";
                dr["KullSoyadi"] = "";
                dr["UyeNo"] = "";
                dr["Admin"] = "";
                dt.Rows.Add(dr);

                dt.TableName = "Durum";

                context.Response.Write(Genel.DataTableToJSon("0", dt, "Durum,KullNo,KullAdi,KullSoyadi,Admin"));
                context.Response.StatusCode = 400;

            }

        }


        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request instead of
        /// pooling one.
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
