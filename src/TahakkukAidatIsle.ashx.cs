/*
 * Records a member fee payment against an accrual in TAHAKKUK_2005 and adds a log row to
 * TAHAKKUK_LOG within one transaction. Work happens only when TUR is "UYE" and KOD equals the
 * expected literal. The UPDATE marks an unpaid accrual as paid with the payment time and
 * reference. The INSERT then logs the member number, amounts and reference. Both steps commit
 * together, or the transaction is rolled back and the error message is returned with status 400. A
 * TUR other than "UYE", "2" or "3" gets a Durum of "Sorgu Boş".
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Data;

namespace WebService2
{
    /// <summary>
    /// Summary description for TahakkukAidatIsle
    /// </summary>
    public class TahakkukAidatIsle : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            string TUR = context.Request.QueryString["TUR"];
            string UYENO = context.Request.QueryString["UYENO"];
            string TAHAKKUKNO = context.Request.QueryString["TAHAKKUKNO"];
            string ODEMETUTARI = context.Request.QueryString["ODEMETUTARI"];
            string GECIKMELIODEMETUTARI = context.Request.QueryString["GECIKMETUTARI"];
            string REFNO = context.Request.QueryString["REFNO"];
            string KOD = context.Request.QueryString["KOD"];  // BBS API Erişimi

            string sqlSorgu = "";
            string sqlSorgu2 = "";

            if (TUR == "UYE")
            { //aidat uye 
                // This is an ordinal, case-sensitive string comparison, so KOD must match the
                // literal exactly.
                if (KOD == "<access-code>")
                {
                    SqlConnection con5 = new SqlConnection("Server=" + Properties.Settings.Default.ServerIP + ";Database=BORSA;" + Properties.Settings.Default.MobilLogin);

                    // Because the WHERE requires OD = 0, only an unpaid accrual is claimed.
                    // Repeating the call with the same TAHAKKUKNO updates zero rows.
                    sqlSorgu = " update TAHAKKUK_2005 set OD=1, ODEMETARIH=getdate(),REFNO=@REFNO WHERE (OD = 0) AND (TAHAKKUKNO = @TAHAKKUKNO)  ";
                    sqlSorgu2 = " INSERT INTO TAHAKKUK_LOG (TAHAKKUKNO, SICILNO, TAHAKKUKTUTAR, GECIKME, ODEMETARIH, ACIKLAMA, FISNO) VALUES  ";
                    // The "s" format gives sortable text like yyyy-MM-ddTHH:mm:ss, built from the
                    // web server's clock, while ODEMETARIH in the UPDATE comes from the database's
                    // getdate().
                    sqlSorgu2 = sqlSorgu2 + "    (@TAHAKKUKNO,@SICILNO,@ODEMETUTARI,@GECIKME,'" + DateTime.Now.ToString("s") + "','POS ODEME',@REFNO) ";


                    DataTable dt = new DataTable();

                    dt.Columns.Add("Durum");

                    DataRow dr;
                    dr = dt.NewRow();
                    // Declaring tr before the try lets the catch tell whether a transaction was
                    // ever started.
                    SqlTransaction tr = null;
                    try
                    {
                        // The connection is opened explicitly because BeginTransaction needs an
                        // open connection, and both commands must share it.
                        con5.Open();
                        tr = con5.BeginTransaction();

                        SqlDataAdapter da = new SqlDataAdapter(sqlSorgu, con5);
                        // SqlClient refuses to run a command on a connection that has a pending
                        // local transaction unless the command's Transaction is set to it.
                        da.SelectCommand.Transaction = tr;
                        da.SelectCommand.Parameters.AddWithValue("@REFNO", REFNO);
                        da.SelectCommand.Parameters.AddWithValue("@TAHAKKUKNO", TAHAKKUKNO);
                        // ExecuteNonQuery returns the number of affected rows. A result of 0 means
                        // there is no unpaid accrual with that number, and the throw sends control
                        // to the rollback in the catch.
                        if (da.SelectCommand.ExecuteNonQuery() == 0) // tahakkuk yok ya da zaten ödenmiş
                            throw new Exception("Bilgilerinizi Kontrol ediniz.");

                        SqlDataAdapter da2 = new SqlDataAdapter(sqlSorgu2, con5);
                        da2.SelectCommand.Transaction = tr;
                        da2.SelectCommand.Parameters.AddWithValue("@TAHAKKUKNO", TAHAKKUKNO);
                        // Missing member number and amounts are sent as empty strings, so the
                        // INSERT does not fail on an unset parameter.
                        da2.SelectCommand.Parameters.AddWithValue("@SICILNO", UYENO ?? "");
                        da2.SelectCommand.Parameters.AddWithValue("@ODEMETUTARI", ODEMETUTARI ?? "");
                        da2.SelectCommand.Parameters.AddWithValue("@GECIKME", GECIKMELIODEMETUTARI ?? "");
                        da2.SelectCommand.Parameters.AddWithValue("@REFNO", REFNO);
                        DataSet ds2 = new DataSet();
                        // Fill executes the INSERT inside the transaction, and ds2 receives no
                        // tables.
                        da2.Fill(ds2);
                        // The commit comes only after both statements succeed, so the paid flag
                        // and its log row are stored together.
                        tr.Commit();

                        dr["Durum"] = "Başarıyla oluşturuldu.";


                        dt.Rows.Add(dr);
                    }
                    catch (Exception ex)
                    {
                        // If Open or BeginTransaction itself threw, tr is still null and there is
                        // nothing to roll back.
                        if (tr != null)
                            tr.Rollback();
                        dr["Durum"] = ex.Message;
                        dt.Rows.Add(dr);
                        context.Response.StatusCode = 400;
                    }
                    con5.Close();

                    dt.TableName = "Durum";

                    context.Response.Write(Genel.DataTableToJSon("0", dt, "Durum"));
                }


            }
            else if (TUR == "2")
            {//aidat uye özel

            }
            else if (TUR == "3")
            {//temsil uye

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
