/*
 * Changes a mobile user's password only after confirming the old one. K_ADI, K_OLDSIFRE and
 * K_NEWSIFRE must all be non-empty; otherwise the reply is "Sorgu Boş" with status 400. A SELECT
 * first checks that the login name and old password match a row in TblMobilBultenKullTanim. Only
 * then does the UPDATE set Sifre to the new value, using the same WHERE. The result is a
 * one-column Durum table written as JSON, and any exception puts its message into Durum with
 * status 400.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Data;

namespace WebService2
{
    /// <summary>
    /// Summary description for KullaniciSifreDegistir
    /// </summary>
    public class KullaniciSifreDegistir : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            string K_adi = context.Request.QueryString["K_ADI"];
            string K_OLDSifre = context.Request.QueryString["K_OLDSIFRE"];
            string K_NEWSifre = context.Request.QueryString["K_NEWSIFRE"];

            string sqlSorgu = "";
            string strWHERE = "";
            if (!string.IsNullOrEmpty(K_adi) && !string.IsNullOrEmpty(K_OLDSifre) && !string.IsNullOrEmpty(K_NEWSifre))
            {
                strWHERE = " LoginName=@LoginName  and Sifre=@Sifre  ";
            }
            else { strWHERE = ""; }



            if (strWHERE != "")
            {
                SqlConnection con5 = new SqlConnection("Server=" + Properties.Settings.Default.ServerIP + ";Database=BORSA;" + Properties.Settings.Default.MobilLogin);

                // The UPDATE text is built here but runs only when the SELECT below finds a
                // matching row.
                sqlSorgu = " UPDATE  TblMobilBultenKullTanim set Sifre=@YeniSifre ";
                sqlSorgu = sqlSorgu + " where ";
                sqlSorgu = sqlSorgu + strWHERE;



                DataTable dt = new DataTable();

                dt.Columns.Add("Durum");

                DataRow dr;
                dr = dt.NewRow();
                try
                {
                    string query2 = "";
                    query2 = " SELECT * FROM TblMobilBultenKullTanim  ";
                    query2 = query2 + " where ";
                    query2 = query2 + " LoginName=@LoginName  and Sifre=@Sifre  ";

                    // This lookup decides whether to update. Its WHERE is the same as the
                    // UPDATE's, bound to the old password.
                    SqlDataAdapter da2 = new SqlDataAdapter(query2, con5);
                    da2.SelectCommand.Parameters.AddWithValue("@LoginName", K_adi);
                    da2.SelectCommand.Parameters.AddWithValue("@Sifre", K_OLDSifre);
                    DataSet ds2 = new DataSet();
                    da2.Fill(ds2);
                    if (ds2.Tables[0].Rows.Count > 0)
                    {



                        // The UPDATE runs through Fill. No result set comes back, so ds stays
                        // empty and only the change in the table matters.
                        SqlDataAdapter da = new SqlDataAdapter(sqlSorgu, con5);
                        da.SelectCommand.Parameters.AddWithValue("@YeniSifre", K_NEWSifre);
                        da.SelectCommand.Parameters.AddWithValue("@LoginName", K_adi);
                        // The old password is checked again in the UPDATE itself, so rows change
                        // only if they still match when the statement runs.
                        da.SelectCommand.Parameters.AddWithValue("@Sifre", K_OLDSifre);
                        DataSet ds = new DataSet();
                        da.Fill(ds);
                        dr["Durum"] = "Başarıyla Değiştirildi.";
                    }
                    else
                    {
                        // When no user matches, the status code is left as it was, unlike the 401
                        // used by the login check.
                        dr["Durum"] = "Bilgilerinizi Kontrol ediniz.";
                    }



                    dt.Rows.Add(dr);

                }
                catch (Exception ex)
                {
                    // The exception text itself becomes the Durum value in the response.
                    dr["Durum"] = ex.Message;
                    dt.Rows.Add(dr);
                    context.Response.StatusCode = 400;
                }


                dt.TableName = "Durum";
                context.Response.Write(Genel.DataTableToJSon("0", dt, "Durum"));
            }
            else
            {

                DataTable dt = new DataTable();
                dt.Columns.Add("Durum");

                DataRow dr;
                dr = dt.NewRow();
                dr["Durum"] = "Sorgu Boş";

                dt.Rows.Add(dr);
                dt.TableName = "Durum";

                context.Response.Write(Genel.DataTableToJSon("0", dt, "Durum"));
                context.Response.StatusCode = 400;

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
