/*
 * Runs one fixed CREATE statement against the BORSA database, picked by the SETUP query value: 1
 * creates an inline table function for one day's bulletin, 2 the same aggregation over a whole
 * month with extra name columns, and 3 a user table. Each branch opens its own connection,
 * executes the statement through SqlDataAdapter.Fill, and puts either a success text or the
 * exception message into a one-column table named Durum. That table is written as JSON through
 * Genel.DataTableToJSon, and a failed statement also sets status 400. Any other SETUP value only
 * reports an empty query.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace WebService2
{
    public class CreateDB : IHttpHandler
    {

        /// <summary>
        /// Each request runs at most one statement, so creating all three objects takes three
        /// requests with SETUP=1, 2 and 3. None of the statements refers to another, so they can
        /// run in any order.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // QueryString gives null when SETUP is absent, and null matches none of the
            // comparisons, so it falls through to the final else. The comparison is exact, so
            // values such as 01 or " 1" fall through as well.
            string setup = context.Request.QueryString["SETUP"];
            string Sorgu = "";

            if (setup == "1")
            {
                // The database is fixed to BORSA here rather than taken from the DataBase setting
                // that DbConnect uses. TelvenorLogin is appended right after "Database=BORSA;", so
                // it must begin with its own key=value pairs. The connection is never opened
                // explicitly; Fill opens it for the call and closes it again.
                SqlConnection con = new SqlConnection("Server=" + WebService2.Properties.Settings.Default.ServerIP + ";Database=BORSA;" + WebService2.Properties.Settings.Default.TelvenorLogin);
                

                
                // The function returns one row per product, with its group columns, and per
                // SATIS_2005.KISAD value, for declarations whose TARIH equals @Tarih read in style
                // 103 (dd/mm/yyyy). MINFIYAT falls back to the smallest MINFI+FIYAT when the
                // smallest FIYAT is 0. ORTFIYAT weights FIYAT+ISLFIY by GIRDI+CIKTI: quantities 10
                // and 30 at prices 5 and 9 give (50+270)/40 = 8. A zero total quantity yields 0
                // instead of dividing. Stock rows with no matching declaration have a null TARIH
                // and fail the filter.
                Sorgu =" CREATE FUNCTION [dbo].[AndGunlukBultenTablosu](@Tarih NVarchar(50))  \r\n\r\n               RETURNS TABLE \r\n               AS\r\n               RETURN \r\n               (\r\n\t  \r\n\t           SELECT TOP(100) PERCENT dbo.MALANAGRUP_2012.GRUPADI AS ANAGRUP, \r\n\t\t\t\t  dbo.MALALTGRUP_2012.GRUPADI AS ALTGRUP, \r\n\t\t\t      dbo.MALTANIM_2012.MALADI AS MAL, \r\n\t\t\t      dbo.MALTANIM_2012.KOD AS MALKOD, \r\n\t\t\t      dbo.MALANAGRUP_2012.KOD AS ANAKOD,\r\n\t\t      \t  dbo.MALALTGRUP_2012.KOD AS ALTKOD,  \r\n\t\t\t      dbo.MALTANIM_2012.ESASBRM, \r\n\t\t\t      dbo.MALTANIM_2012.YARDBRM, \r\n\r\n\t\t\t\t  Round(CASE WHEN MIN(STOK_2005.FIYAT) = 0 THEN MIN(STOK_2005.MINFI + STOK_2005.FIYAT) ELSE MIN(STOK_2005.FIYAT) END,4) AS MINFIYAT, \r\n\t\t\t\t  Round(CASE WHEN MAX(STOK_2005.FIYAT) > MAX(STOK_2005.MAXFI) THEN MAX(STOK_2005.FIYAT) ELSE MAX(STOK_2005.MAXFI) END,4) AS MAXFIYAT, \r\n\t\t\t\t  Round(CASE WHEN SUM(dbo.STOK_2005.GIRDI + dbo.STOK_2005.CIKTI) = 0 THEN 0 ELSE (SUM((dbo.STOK_2005.FIYAT + dbo.STOK_2005.ISLFIY) * (dbo.STOK_2005.GIRDI + dbo.STOK_2005.CIKTI)) / SUM(dbo.STOK_2005.GIRDI + dbo.STOK_2005.CIKTI)) END,4) AS ORTFIYAT, \r\n\t\t\t\t  SUM(dbo.STOK_2005.GIRDI + dbo.STOK_2005.CIKTI) AS MIKTAR, \r\n                  SUM(dbo.STOK_2005.IMIKTAR) AS ILKMIKTAR, \r\n\t\t\t\t  SUM(dbo.BEYALT_2005.TFIYAT) AS TUTAR, \r\n\t\t\t\t  dbo.SATIS_2005.KISAD AS SATIS, \r\n\t\t\t\t  SUM(dbo.STOK_2005.ISLADET) AS MUAMELE,\r\n\t\t\t\t  @Tarih as TARIH\r\n               FROM     dbo.BEYANNAME_2005 RIGHT OUTER JOIN\r\n                  dbo.BEYALT_2005 RIGHT OUTER JOIN\r\n                  dbo.STOK_2005 ON dbo.BEYALT_2005.SUBE = dbo.STOK_2005.SUBE AND dbo.BEYALT_2005.TESCILNO = dbo.STOK_2005.TESCILNO AND \r\n                  dbo.BEYALT_2005.SIRA = dbo.STOK_2005.SIRA AND dbo.BEYALT_2005.YIL = dbo.STOK_2005.YIL ON dbo.BEYANNAME_2005.YIL = dbo.BEYALT_2005.YIL AND \r\n                  dbo.BEYANNAME_2005.SUBE = dbo.BEYALT_2005.SUBE AND dbo.BEYANNAME_2005.TESCILNO = dbo.STOK_2005.TESCILNO LEFT OUTER JOIN\r\n                  dbo.SATIS_2005 ON dbo.STOK_2005.SATIS = dbo.SATIS_2005.KOD LEFT OUTER JOIN\r\n                  dbo.MALALTGRUP_2012 LEFT OUTER JOIN\r\n                  dbo.MALANAGRUP_2012 ON dbo.MALALTGRUP_2012.USTKOD = dbo.MALANAGRUP_2012.KOD RIGHT OUTER JOIN\r\n                  dbo.MALTANIM_2012 ON dbo.MALALTGRUP_2012.KOD = dbo.MALTANIM_2012.USTKOD ON dbo.STOK_2005.MALADI = dbo.MALTANIM_2012.KOD\r\n               WHERE  (dbo.STOK_2005.SATIS IS NOT NULL) AND (dbo.BEYANNAME_2005.TARIH = CONVERT(DATETIME, @Tarih, 103))\r\n               GROUP BY dbo.MALTANIM_2012.MALADI, dbo.SATIS_2005.KISAD, dbo.STOK_2005.MALADI, dbo.MALALTGRUP_2012.GRUPADI, dbo.MALANAGRUP_2012.GRUPADI, \r\n                  dbo.MALTANIM_2012.KOD, dbo.MALANAGRUP_2012.KOD, dbo.MALTANIM_2012.ESASBRM, dbo.MALTANIM_2012.YARDBRM, \r\n                  dbo.MALALTGRUP_2012.KOD\r\n               ORDER BY MALKOD\r\n\r\n              ) ";
                // The status row is created before the try so that the success path and the catch
                // path both fill the same single row. The row belongs to the table only after
                // Rows.Add, which is why each path adds it itself.
                DataTable dt = new DataTable();
                dt.Columns.Add("Durum");
                DataRow dr = dt.NewRow();

                try
                {
                    SqlDataAdapter da = new SqlDataAdapter(Sorgu, con);
                    DataSet ds = new DataSet();
                    // Fill is used here only to execute the statement. CREATE returns no result
                    // set, so ds stays empty, and success means only that no exception was thrown.
                    // Running the same step a second time fails because the object already exists,
                    // and that error text becomes the reported status.
                    da.Fill(ds);

                    dr["Durum"] = "AndGunlukBultenTablosu Başarıyla oluşturuldu.";
                    dt.Rows.Add(dr);
                }
                catch (Exception ex)
                {

                    dr["Durum"] = ex.Message;
                    dt.Rows.Add(dr);
                    // The 400 status marks the failure, while the body still carries the message
                    // in the same Durum shape that a success uses.
                    context.Response.StatusCode = 400;
                }
                 dt.TableName = "Durum";
                 // Because the table name and the allowed column are both Durum, the output is {
                 // "Durum": [ { "Durum": "..." } ] }. The table always holds one row, so Genel's
                 // empty-table exception object never appears here.
                 context.Response.Write(Genel.DataTableToJSon("0", dt, "Durum"));
            }


            else if(setup == "2")
            { 
                SqlConnection con = new SqlConnection("Server=" + WebService2.Properties.Settings.Default.ServerIP + ";Database=BORSA;" + WebService2.Properties.Settings.Default.TelvenorLogin);
                

                // This is the daily aggregation again, adding the _ENG and _ISP name columns to
                // both the output and the GROUP BY, and echoing AY and YIL as text. The range
                // starts from '01.' + @Ay + '.' + @Yil in style 103. For @Ay = 4 that is the first
                // of April; adding a month and subtracting a day gives 30 April, and BETWEEN
                // includes both ends. @Yil is a string, so a value CONVERT cannot read fails when
                // the function is queried.
                Sorgu=" CREATE FUNCTION [dbo].[AndAylikBultenTablosu](@Ay int,@Yil nvarchar(50))  \r\n                 \r\n                 RETURNS TABLE \r\n                 AS\r\n                 RETURN \r\n                 (\r\n                 \t-- Add the SELECT statement with parameter references here\r\n                 \t\r\n                 \tSELECT TOP (100) PERCENT dbo.MALANAGRUP_2012.GRUPADI AS ANAGRUP, dbo.MALANAGRUP_2012.GRUPADI_ENG AS ANAGRUP_ENG, dbo.MALANAGRUP_2012.GRUPADI_ISP AS ANAGRUP_ISP, \r\n                 \t\t\t\t\tdbo.MALALTGRUP_2012.GRUPADI AS ALTGRUP, dbo.MALALTGRUP_2012.GRUPADI_ENG AS ALTGRUP_ENG, dbo.MALALTGRUP_2012.GRUPADI_ISP AS ALTGRUP_ISP, \r\n                 \t\t\t\t\tdbo.MALTANIM_2012.MALADI AS MAL, dbo.MALTANIM_2012.MALADI_ENG AS MAL_ENG, dbo.MALTANIM_2012.MALADI_ISP AS MAL_ISP, \r\n                 \t\t\t\t\tdbo.MALTANIM_2012.KOD AS MALKOD, \r\n                 \t\t\t\t\tdbo.MALANAGRUP_2012.KOD AS ANAKOD,\r\n                 \t\t\t\t\tdbo.MALALTGRUP_2012.KOD AS ALTKOD,  \r\n                 \t\t\t\t\tdbo.MALTANIM_2012.ESASBRM, \r\n                 \t\t\t\t\tdbo.MALTANIM_2012.YARDBRM, \r\n                 \t\t\t\t\t\r\n                 \t\t\t\t  \r\n                 \t\t\t\t  Round(CASE WHEN MIN(STOK_2005.FIYAT) = 0 THEN MIN(STOK_2005.MINFI + STOK_2005.FIYAT) ELSE MIN(STOK_2005.FIYAT) END,4) AS MINFIYAT, \r\n                 \t\t\t\t  Round(CASE WHEN MAX(STOK_2005.FIYAT) > MAX(STOK_2005.MAXFI) THEN MAX(STOK_2005.FIYAT) ELSE MAX(STOK_2005.MAXFI) END,4) AS MAXFIYAT, \r\n                 \t\t\t\t  Round(CASE WHEN SUM(dbo.STOK_2005.GIRDI + dbo.STOK_2005.CIKTI) = 0 THEN 0 ELSE (SUM((dbo.STOK_2005.FIYAT + dbo.STOK_2005.ISLFIY) * (dbo.STOK_2005.GIRDI + dbo.STOK_2005.CIKTI)) / SUM(dbo.STOK_2005.GIRDI + dbo.STOK_2005.CIKTI)) END,4) AS ORTFIYAT, \r\n                 \t\t\t\t  SUM(dbo.STOK_2005.GIRDI + dbo.STOK_2005.CIKTI) AS MIKTAR, \r\n                                   SUM(dbo.STOK_2005.IMIKTAR) AS ILKMIKTAR, \r\n                 \t\t\t\t  SUM(dbo.BEYALT_2005.TFIYAT) AS TUTAR, \r\n                 \t\t\t\t  dbo.SATIS_2005.KISAD AS SATIS, \r\n                 \t\t\t\t  SUM(dbo.STOK_2005.ISLADET) AS MUAMELE, \r\n                 \t\t\t\t  CONVERT(varchar(10), @Ay) as AY, \r\n                 \t\t\t\t  CONVERT(varchar(10), @Yil) as YIL\r\n                 FROM     dbo.BEYANNAME_2005 RIGHT OUTER JOIN\r\n                                   dbo.BEYALT_2005 RIGHT OUTER JOIN\r\n                                   dbo.STOK_2005 ON dbo.BEYALT_2005.SUBE = dbo.STOK_2005.SUBE AND dbo.BEYALT_2005.TESCILNO = dbo.STOK_2005.TESCILNO AND \r\n                                   dbo.BEYALT_2005.SIRA = dbo.STOK_2005.SIRA AND dbo.BEYALT_2005.YIL = dbo.STOK_2005.YIL ON dbo.BEYANNAME_2005.YIL = dbo.BEYALT_2005.YIL AND \r\n                                   dbo.BEYANNAME_2005.SUBE = dbo.BEYALT_2005.SUBE AND dbo.BEYANNAME_2005.TESCILNO = dbo.STOK_2005.TESCILNO LEFT OUTER JOIN\r\n                                   dbo.SATIS_2005 ON dbo.STOK_2005.SATIS = dbo.SATIS_2005.KOD LEFT OUTER JOIN\r\n                                   dbo.MALALTGRUP_2012 LEFT OUTER JOIN\r\n                                   dbo.MALANAGRUP_2012 ON dbo.MALALTGRUP_2012.USTKOD = dbo.MALANAGRUP_2012.KOD RIGHT OUTER JOIN\r\n                                   dbo.MALTANIM_2012 ON dbo.MALALTGRUP_2012.KOD = dbo.MALTANIM_2012.USTKOD ON dbo.STOK_2005.MALADI = dbo.MALTANIM_2012.KOD\r\n                 WHERE  (dbo.STOK_2005.SATIS IS NOT NULL)  AND (dbo.BEYANNAME_2005.TARIH BETWEEN CONVERT(DATETIME, '01.'+CONVERT(varchar(10), @Ay)+'.' + @Yil + '', 103) AND DATEADD(day,-1,DATEADD(month,1,CONVERT(DATETIME,'01.'+CONVERT(varchar(10), @Ay)+'.' + @Yil + '', 103))))\r\n                 GROUP BY dbo.MALTANIM_2012.MALADI, dbo.MALTANIM_2012.MALADI_ENG, dbo.MALTANIM_2012.MALADI_ISP, dbo.MALALTGRUP_2012.GRUPADI_ENG, dbo.MALALTGRUP_2012.GRUPADI_ISP, dbo.MALANAGRUP_2012.GRUPADI_ENG, dbo.MALANAGRUP_2012.GRUPADI_ISP, dbo.SATIS_2005.KISAD, dbo.STOK_2005.MALADI, dbo.MALALTGRUP_2012.GRUPADI, dbo.MALANAGRUP_2012.GRUPADI, \r\n                                   dbo.MALTANIM_2012.KOD, dbo.MALANAGRUP_2012.KOD, dbo.MALTANIM_2012.ESASBRM, dbo.MALTANIM_2012.YARDBRM, \r\n                                   dbo.MALALTGRUP_2012.KOD\r\n                 ORDER BY MALKOD\r\n                 \r\n                 ) ";
                DataTable dt = new DataTable();
                dt.Columns.Add("Durum");
                DataRow dr = dt.NewRow();
                
                try
                {
                    SqlDataAdapter da = new SqlDataAdapter(Sorgu, con);
                    DataSet ds = new DataSet();
                    da.Fill(ds);

                    dr["Durum"] = "AndAylikBultenTablosu Başarıyla oluşturuldu.";
                    dt.Rows.Add(dr);
                }
                catch (Exception ex)
                {

                    dr["Durum"] = ex.Message;
                    dt.Rows.Add(dr);
                    context.Response.StatusCode = 400;
                }
                 dt.TableName = "Durum";
                 context.Response.Write(Genel.DataTableToJSon("0", dt, "Durum"));
            }


            else if (setup == "3")
            {
                SqlConnection con = new SqlConnection("Server=" + WebService2.Properties.Settings.Default.ServerIP + ";Database=BORSA;" + WebService2.Properties.Settings.Default.TelvenorLogin);
                

                // The id primary key is a plain int with no identity, so every insert must supply
                // its own unique id. All other columns are nullable nvarchar(50), except Admin,
                // which is a nullable bit.
                Sorgu=" CREATE TABLE [dbo].[TblMobilBultenKullTanim](\r\n                \t[id] [int] NOT NULL,\r\n                \t[KullNo] [nvarchar](50) NULL,\r\n                \t[LoginName] [nvarchar](50) NULL,\r\n                \t[Sifre] [nvarchar](50) NULL,\r\n                \t[KullAdi] [nvarchar](50) NULL,\r\n                \t[KullSoyadi] [nvarchar](50) NULL,\r\n                \t[KullMailAdresi] [nvarchar](50) NULL,\r\n                \t[KullGrupNo] [nvarchar](50) NULL,\r\n                \t[Admin] [bit] NULL,\r\n                \t[UyeNo] [nvarchar](50) NULL,\r\n                 CONSTRAINT [PK_TblMobilBultenKullTanim] PRIMARY KEY CLUSTERED \r\n                (\r\n                \t[id] ASC\r\n                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]\r\n                ) ON [PRIMARY]\r\n                 ";
                DataTable dt = new DataTable();
                dt.Columns.Add("Durum");
                DataRow dr = dt.NewRow();

                try
                {
                    SqlDataAdapter da = new SqlDataAdapter(Sorgu, con);
                    DataSet ds = new DataSet();
                    da.Fill(ds);

                    dr["Durum"] = "TblMobilBultenKullTanim Başarıyla oluşturuldu.";
                    dt.Rows.Add(dr);
                }
                catch (Exception ex)
                {

                    dr["Durum"] = ex.Message;
                    dt.Rows.Add(dr);
                    context.Response.StatusCode = 400;
                }
                 dt.TableName = "Durum";
                 context.Response.Write(Genel.DataTableToJSon("0", dt, "Durum"));
            }

            else
            {
                // This branch is reached for a missing or unrecognised SETUP value. Nothing
                // touches the database and no status code is set, so the response keeps the
                // default status instead of 400.
                DataTable dt = new DataTable();
                dt.Columns.Add("Durum");
                DataRow dr = dt.NewRow();
                dr["Durum"] = "Sorgu Boş";
                dt.Rows.Add(dr);
                dt.TableName = "Durum";
                context.Response.Write(Genel.DataTableToJSon("0", dt, "Durum"));
            }
          
        }


        /// <summary>
        /// Returning false makes ASP.NET create a fresh handler for each request.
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
