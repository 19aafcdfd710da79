/*
 * Reports wholesale goods registration data for a date range, and the year of Baslangic picks the
 * data source. Years before 2021 call the stored procedure SP_TescilTarihli in the BORSA database.
 * Years from 2021 on query R_Bulten in TelvenorBBS with a BETWEEN on TescilTarihi, optionally
 * narrowed by UrunKodu. Both paths write a table named json_uruntescil, but with different column
 * sets, so the field names a client receives depend on the start year. Any exception is rethrown
 * unchanged to ASP.NET.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Data;


namespace WebService2
{
    /// <summary>
    /// Toptan Mal kabul İşlemlerini Raporlar.
    /// </summary>
    public class TescilTarihli : IHttpHandler
    {

        /// <summary>
        /// Holds one report row as fifteen strings; the constructor copies each argument into the
        /// property with the same name.
        /// </summary>
        public class Csbulten
        {
            public string TARIH { get; set; }
            public string MAL { get; set; }
            public string MALADI { get; set; }
            public string KILO { get; set; }
            public string Adet { get; set; }
            public string EnAz { get; set; }
            public string EnCok { get; set; }
            public string FIYAT { get; set; }
            public string Ay { get; set; }
            public string Yil { get; set; }
            public string Ort { get; set; }
            public string ALTGRUPADI { get; set; }
            public string CESIT { get; set; }
            public string BIRIM { get; set; }
            public string KISAD { get; set; }

            public Csbulten(string TARIH, string MAL, string MALADI, string KILO, string Adet, string EnAz, string EnCok, string FIYAT, string Ay, string Yil, string Ort, string ALTGRUPADI, string CESIT, string BIRIM, string KISAD)
            {
                this.TARIH = TARIH;
                this.MAL = MAL;
                this.MALADI = MALADI;
                this.KILO = KILO;
                this.Adet = Adet;
                this.EnAz = EnAz;
                this.EnCok = EnCok;
                this.FIYAT = FIYAT;
                this.Ay = Ay;
                this.Yil = Yil;
                this.Ort = Ort;
                this.ALTGRUPADI = ALTGRUPADI;
                this.CESIT = CESIT;
                this.BIRIM = BIRIM;
                this.KISAD = KISAD;
            }
        }


        public void ProcessRequest(HttpContext context)
        {
            try
            {
                // If Baslangic is absent it becomes "". Split('-') then yields [""], and
                // Convert.ToInt32("") throws a FormatException, which is rethrown below.
                string baslangicTarih = context.Request.QueryString["Baslangic"] == null ? "" : context.Request.QueryString["Baslangic"];
                string bitisTarih = context.Request.QueryString["Bitis"] == null ? "" : context.Request.QueryString["Bitis"];
                string DIL = context.Request.QueryString["Dil"] == null ? "1" : context.Request.QueryString["Dil"];
                // These lines compare with the text "null", not with a null reference. A literal
                // "null" becomes "", while a missing parameter stays null.
                var UrunKodu = context.Request.QueryString["UrunKodu"] == "null" ? "" : context.Request.QueryString["UrunKodu"];
                var UrunGrubu = context.Request.QueryString["MAL"] == "null" ? "" : context.Request.QueryString["MAL"];
                // The year is the text before the first '-'. "2020-05-01" gives 2020 and takes the
                // procedure path, while "2021-01-01" gives 2021 and takes the R_Bulten path. A
                // value without '-' is parsed as a whole.
                if (Convert.ToInt32(baslangicTarih.Split('-')[0]) < 2021)
                {
                    SqlConnection SQLBultenContext_BORSA = new SqlConnection("Server=192.168.0.250/SQL2014;Database=BORSA;" + Properties.Settings.Default.SaLogin);


                    DataTable dt = new DataTable();
                    using (SqlConnection con5 = new SqlConnection("Server=" + Properties.Settings.Default.ServerIP + ";Database=BORSA;" + Properties.Settings.Default.SaLogin))
                    {
                        using (SqlCommand cmd = new SqlCommand("SP_TescilTarihli", con5)) // Stored Procedure
                        {
                            using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                            {
                                cmd.CommandType = CommandType.StoredProcedure;

                                // The old path passes dates, language and UrunGrubu, but never
                                // UrunKodu.
                                cmd.Parameters.Add("@BasTarih", System.Data.SqlDbType.NVarChar).Value = baslangicTarih;
                                cmd.Parameters.Add("@BitTarih", System.Data.SqlDbType.NVarChar).Value = bitisTarih;
                                cmd.Parameters.Add("@DIL", System.Data.SqlDbType.NVarChar).Value = DIL;
                                cmd.Parameters.Add("@UrunGrubu", System.Data.SqlDbType.NVarChar).Value = UrunGrubu;
                                sda.Fill(dt);

                                // The table name is set before serializing, because it is part of
                                // what is handed to Genel.DataTableToJSon.
                                dt.TableName = "json_uruntescil";
                                context.Response.Write(
                                    Genel.DataTableToJSon("0",
                                    dt,
                                    "TARIH,MAL,MALADI,KILO,Adet,EnAz,EnCok,FIYAT,Ay,Yil,Ort,ALTGRUPADI,CESIT,BIRIM,KISAD")
                                    );
                            }
                        }
                    }
                }
                else
                {

                    // This connection string uses BbsServerIP with MobilLogin, unlike the older
                    // path, which uses ServerIP with SaLogin.
                    string bbsNewdbCnnStr = "Data Source=" + Properties.Settings.Default.BbsServerIP + ";Initial Catalog=TelvenorBBS;" + Properties.Settings.Default.MobilLogin;
                    string bbsSQL;


                    // A null or empty UrunKodu drops the product filter, so every row in the date
                    // range is returned.
                    if (UrunKodu != null && UrunKodu != "")
                    {
                        bbsSQL = "SELECT * FROM R_Bulten where TescilTarihi BETWEEN @BasTarih and @BitTarih and UrunKodu=@UrunKodu";

                    }
                    else
                    {
                        bbsSQL = "SELECT * FROM R_Bulten where TescilTarihi BETWEEN @BasTarih and @BitTarih";
                    }

                    using (SqlConnection bbsNewConn = new SqlConnection(
                        bbsNewdbCnnStr))
                    {
                        using (SqlCommand cmd = new SqlCommand(bbsSQL, bbsNewConn))
                        {
                            cmd.CommandType = CommandType.Text;
                            // AddWithValue binds the dates as nvarchar text, and SQL Server
                            // converts them when comparing with TescilTarihi. BETWEEN includes
                            // both end points.
                            cmd.Parameters.AddWithValue("@BasTarih", baslangicTarih);
                            cmd.Parameters.AddWithValue("@BitTarih", bitisTarih);
                            // @UrunKodu is always added, even when the query text does not mention
                            // it. A null UrunKodu is sent as "".
                            cmd.Parameters.AddWithValue("@UrunKodu", UrunKodu ?? "");
                            using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                            {
                                // The table is disposed when the block ends, after the JSON has
                                // already been written to the response.
                                using (DataTable dt = new DataTable())
                                {


                                    sda.Fill(dt);


                                    dt.TableName = "json_uruntescil";
                                    // The column list names R_Bulten's own columns, from
                                    // TescilTarihi to SatisSekliKodu.
                                    context.Response.Write(
                                        Genel.DataTableToJSon("0",
                                        dt,
                                        "TescilTarihi,UrunEnUstGrubu,UrunGrubu,UrunKodu,UrunAdi,Birim,TopMiktar,MinFiyat,AvgFiyat,MaxFiyat,IslemSayisi,SatisSekliKodu")
                                        );
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // A bare throw rethrows the same exception with its original stack trace.
                throw;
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
