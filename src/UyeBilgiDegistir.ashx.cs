/*
 * Updates a member's address, phone, web and email in UYESICIL, touching each column only when its
 * query value is non-empty. UYENO is required; without it the reply is "Sorgu Boş" with status
 * 400. Before any update, the mobile user given by K_ADI and K_SIFRE must exist in
 * TblMobilBultenKullTanim with UyeNo equal to UYENO. If not, no update runs and the status is 401.
 * Each update runs separately, with no transaction, so some fields can be saved while others fail.
 * A single Durum value reports the outcome as JSON.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Data;

namespace WebService2
{
    /// <summary>
    /// Summary description for UyeBilgiDegistir
    /// </summary>
    public class UyeBilgiDegistir : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            string SICILNO = context.Request.QueryString["UYENO"];
            string Adres = context.Request.QueryString["ADRES"];
            string TEL1 = context.Request.QueryString["TELEFON"];
            string WEB = context.Request.QueryString["WEB"];
            string EMAIL = context.Request.QueryString["EMAIL"];
            string K_adi = context.Request.QueryString["K_ADI"];
            string K_sifre = context.Request.QueryString["K_SIFRE"];


            string sqlSorguADRES = "";
            string sqlSorguTEL1 = "";
            string sqlSorguWEB = "";
            string sqlSorguEMAIL = "";
            string strWHERE = "";
            // Only UYENO decides whether to proceed here; the credentials are checked later,
            // inside the try.
            if (!string.IsNullOrEmpty(SICILNO))
            {
                strWHERE = " SICILNO=@SICILNO   ";
            }
            else { strWHERE = ""; }


            if (strWHERE != "")
            {
                SqlConnection con5 = new SqlConnection("Server=" + Properties.Settings.Default.ServerIP + ";Database=BORSA;" + Properties.Settings.Default.MobilLogin);


                // An empty value means leave the column unchanged, so this handler cannot set a
                // field to empty.
                if (!string.IsNullOrEmpty(Adres))
                {

                    sqlSorguADRES = " UPDATE  UYESICIL set ADRES1=@ADRES ";
                    sqlSorguADRES = sqlSorguADRES + " where ";
                    sqlSorguADRES = sqlSorguADRES + strWHERE;

                }

                if (!string.IsNullOrEmpty(TEL1))
                {

                    sqlSorguTEL1 = " UPDATE  UYESICIL set TEL1=@TEL1 ";
                    sqlSorguTEL1 = sqlSorguTEL1 + " where ";
                    sqlSorguTEL1 = sqlSorguTEL1 + strWHERE;

                }



                if (!string.IsNullOrEmpty(WEB))
                {

                    sqlSorguWEB = " UPDATE  UYESICIL set WEB=@WEB ";
                    sqlSorguWEB = sqlSorguWEB + " where ";
                    sqlSorguWEB = sqlSorguWEB + strWHERE;

                }



                if (!string.IsNullOrEmpty(EMAIL))
                {

                    sqlSorguEMAIL = " UPDATE  UYESICIL set EMAIL=@EMAIL ";
                    sqlSorguEMAIL = sqlSorguEMAIL + " where ";
                    sqlSorguEMAIL = sqlSorguEMAIL + strWHERE;

                }



                DataTable dt = new DataTable();

                dt.Columns.Add("Durum");

                DataRow dr;
                dr = dt.NewRow();
                try
                {
                    // Üyenin bilgilerini yalnızca o üyeye bağlı mobil kullanıcı değiştirebilir.
                    SqlDataAdapter daKull = new SqlDataAdapter(" SELECT * FROM TblMobilBultenKullTanim where LoginName=@LoginName and Sifre=@Sifre and UyeNo=@SICILNO ", con5);
                    // Missing credentials are bound as empty strings instead of as unset
                    // parameters.
                    daKull.SelectCommand.Parameters.AddWithValue("@LoginName", K_adi ?? "");
                    daKull.SelectCommand.Parameters.AddWithValue("@Sifre", K_sifre ?? "");
                    daKull.SelectCommand.Parameters.AddWithValue("@SICILNO", SICILNO);
                    DataSet dsKull = new DataSet();
                    daKull.Fill(dsKull);
                    if (dsKull.Tables[0].Rows.Count == 0)
                    {
                        // Clearing all four texts makes each "!= \"\"" guard below false, so
                        // nothing is updated. Durum is already set, so the final null check leaves
                        // it alone.
                        sqlSorguADRES = sqlSorguTEL1 = sqlSorguWEB = sqlSorguEMAIL = "";
                        dr["Durum"] = "Bilgilerinizi Kontrol ediniz.";
                        context.Response.StatusCode = 401;
                    }

                    // Without braces, this if guards the whole try/catch that follows.
                    if (sqlSorguADRES != "")
                    try
                    {
                        SqlDataAdapter da = new SqlDataAdapter(sqlSorguADRES, con5);
                        da.SelectCommand.Parameters.AddWithValue("@ADRES", Adres);
                        da.SelectCommand.Parameters.AddWithValue("@SICILNO", SICILNO);
                        DataSet ds = new DataSet();
                        da.Fill(ds);


                        // Only the first success writes the message. For example, if ADRES
                        // succeeds, TEL1 fails and WEB succeeds, the final Durum is the check
                        // message, because a failure overwrites while a success never does.
                        if (dr.IsNull("Durum"))
                            dr["Durum"] = "Başarıyla Değiştirildi.";

                    }
                    catch (Exception ex)
                    {
                        // The exception is swallowed here. Only Durum changes, and the status code
                        // stays as it was.
                        dr["Durum"] = "Bilgilerinizi Kontrol ediniz.";
                    }



                    if (sqlSorguTEL1 != "")
                    try
                    {
                        SqlDataAdapter da7 = new SqlDataAdapter(sqlSorguTEL1, con5);
                        da7.SelectCommand.Parameters.AddWithValue("@TEL1", TEL1);
                        da7.SelectCommand.Parameters.AddWithValue("@SICILNO", SICILNO);
                        DataSet ds7 = new DataSet();
                        da7.Fill(ds7);


                        if (dr.IsNull("Durum"))
                            dr["Durum"] = "Başarıyla Değiştirildi.";

                    }
                    catch (Exception ex)
                    {
                        dr["Durum"] = "Bilgilerinizi Kontrol ediniz.";
                    }

                    if (sqlSorguWEB != "")
                    try
                    {
                        SqlDataAdapter da2 = new SqlDataAdapter(sqlSorguWEB, con5);
                        da2.SelectCommand.Parameters.AddWithValue("@WEB", WEB);
                        da2.SelectCommand.Parameters.AddWithValue("@SICILNO", SICILNO);
                        DataSet ds2 = new DataSet();
                        da2.Fill(ds2);


                        if (dr.IsNull("Durum"))
                            dr["Durum"] = "Başarıyla Değiştirildi.";

                    }
                    catch (Exception ex)
                    {
                        dr["Durum"] = "Bilgilerinizi Kontrol ediniz.";
                    }
                    if (sqlSorguEMAIL != "")
                    try
                    {
                        SqlDataAdapter da3 = new SqlDataAdapter(sqlSorguEMAIL, con5);
                        da3.SelectCommand.Parameters.AddWithValue("@EMAIL", EMAIL);
                        da3.SelectCommand.Parameters.AddWithValue("@SICILNO", SICILNO);
                        DataSet ds3 = new DataSet();
                        da3.Fill(ds3);


                        if (dr.IsNull("Durum"))
                            dr["Durum"] = "Başarıyla Değiştirildi.";

                    }
                    catch (Exception ex)
                    {
                        dr["Durum"] = "Bilgilerinizi Kontrol ediniz.";
                    }

                    // If no field value was supplied, no update ran and Durum is still null, so
                    // the check message is used.
                    if (dr.IsNull("Durum"))
                        dr["Durum"] = "Bilgilerinizi Kontrol ediniz.";

                    dt.Rows.Add(dr);

                }
                catch (Exception ex)
                {
                    // This outer catch mostly covers the credential SELECT, for example a
                    // connection failure. The exception text is returned with status 400.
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
