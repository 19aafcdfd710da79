/*
 * Serves ad hoc reports: it reads an object name (SORGU), an optional column list (KOLON) and an
 * optional filter (KISIT) from the query string and builds a SELECT that DbConnect.GetDataTable
 * runs. Filter words written with underscores are first mapped to SQL operators. A tokenizer then
 * moves quoted literals into SqlParameters and brackets identifiers. Input containing update,
 * delete or truncate, a name without json_, or an unexpected character sets an error flag, and
 * then a usage description is returned instead. Results go out through Genel.DataTableToJSon and
 * errors through DataTableToJsonWithStringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace WebService2
{
    public class DinamikRapor : IHttpHandler
    {
        /// <summary>
        /// DbConnect holds no state; each call opens its own connection.
        /// </summary>
        DbConnect connect = new DbConnect();
        public void ProcessRequest(HttpContext context)
        {
            string sorgu = "";
            try
            {
                  // ToLower on a missing SORGU throws NullReferenceException, which is swallowed
                  // and leaves sorgu empty. A value that is present is lowercased for every later
                  // check.
                  sorgu = context.Request.QueryString["SORGU"].ToLower();
            }
            catch (Exception ex)
            {
            }

            string kisit = "";
            string kolon = "";
            string hata = "Sorgu Cümlesi Boş!";

            try
            {
                  kolon = context.Request.QueryString["KOLON"];
                  kisit = context.Request.QueryString["KISIT"];
            }
            catch (Exception ex)
            {

            }

            // An empty filter becomes 1=1, which passes the tokenizer unchanged as two numbers and
            // an equals sign. An empty column list selects all columns.
            if(string.IsNullOrEmpty(kisit))
                kisit = "1=1";

            if(string.IsNullOrEmpty(kolon))
                kolon="*";
            
	        // An empty name becomes "-", which contains no json_ and is therefore rejected below
	        // with the json_ message.
	        if (string.IsNullOrEmpty(sorgu))
		        sorgu="-";

            bool flgHata = false;
            // These are plain substring tests on the raw inputs, made before any mapping. A column
            // named updatetarihi in KOLON is rejected just as an UPDATE keyword would be.
            if (kisit.ToLower().Contains("delete") || kisit.ToLower().Contains("truncate") || kisit.ToLower().Contains("update") ||
                    kolon.ToLower().Contains("delete") || kolon.ToLower().Contains("truncate") || kolon.ToLower().Contains("update") ||
                    sorgu.Contains("delete") || sorgu.Contains("truncate") || sorgu.Contains("update"))
            {
                flgHata = true;
                hata = "Hatali Sorgu Kullanımı!";
            }


            // sorgu is already lowercase, so only json_ can match; the original name needed JSON_
            // in any letter case. A name without it overwrites hata with the json_ message even
            // when the keyword test also failed. A name with it clears hata only when no keyword
            // was found.
            if (sorgu.Contains("JSON_") || sorgu.Contains("Json_") || sorgu.Contains("json_"))  /* json_ SP için ekledik*/
            {
                if (flgHata == false)
                {
                    flgHata = false;
                    hata = "";
                }
            }
            else
            {
                flgHata = true;
                hata = "Sorgu Tasarımında Json_ İçermelidir.";
            }


            // kisit cannot be empty here because of the 1=1 default. Each placeholder such as
            // _esit_ or _ve_ becomes an operator with spaces around it, and _%28_, _%29_ and _%27_
            // carry the URL encodings of (, ) and '. Replace is case-sensitive, so _ESIT_ is left
            // alone and is later read as part of an identifier.
            if (!string.IsNullOrEmpty(kisit))
            {
                   kisit = kisit.Replace("_arasinda_", " Between ");
                   kisit = kisit.Replace("_esit_", " = ");
                   kisit = kisit.Replace("_icinde_", " in ");
                   kisit = kisit.Replace("_benziyor_", " like ");
                   kisit = kisit.Replace("_benzer_", " like ");
                   kisit = kisit.Replace("_ve_", " and ");
                   kisit = kisit.Replace("_veya_", " or ");
                   kisit = kisit.Replace("_between_", " Between ");
                   kisit = kisit.Replace("_=_", " = ");
                   kisit = kisit.Replace("_in_", " in ");
                   kisit = kisit.Replace("_like_", " like ");
                   kisit = kisit.Replace("_and_", " and ");
                   kisit = kisit.Replace("_or_", " or ");
                   kisit = kisit.Replace("_(_", " ( ");
                   kisit = kisit.Replace("_)_", " ) ");
                   kisit = kisit.Replace("_'_", "'");
                   kisit = kisit.Replace("_%28_", " ( ");
                   kisit = kisit.Replace("_%29_", " ) ");
                   kisit = kisit.Replace("_%27_", "'");
            }

            // Değerler parametre, adlar köşeli parantez içinde sorguya girer; başka bir karakter sorguyu durdurur.
            List<SqlParameter> parametreler = new List<SqlParameter>();
            // At each position the alternatives are tried left to right, so text inside quotes
            // becomes a value and is never bracketed, and '' inside a literal is turned back into
            // one quote. Parameters are numbered by the current list size. For example,
            // uyesicilno_esit_'12' is first mapped to uyesicilno = '12' and then tokenized to
            // [uyesicilno] = @k0, with @k0 holding the string 12. Only the listed SQL keywords
            // stay unbracketed.
            kisit = Regex.Replace(kisit, @"'((?:[^']|'')*)'|([^\W\d]\w*)|(<>|<=|>=|\d+(?:\.\d+)?|[=<>(),\s])|.", m =>
            {
                if (m.Groups[1].Success)
                {
                    parametreler.Add(new SqlParameter("@k" + parametreler.Count, m.Groups[1].Value.Replace("''", "'")));
                    return "@k" + (parametreler.Count - 1);
                }
                if (m.Groups[2].Success)
                    return Regex.IsMatch(m.Value, "^(and|or|not|in|like|between|is|null)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant) ? m.Value : "[" + m.Value + "]";
                if (m.Groups[3].Success)
                    return m.Value;
                flgHata = true;
                hata = "Hatali Sorgu Kullanımı!";
                return m.Value;
            });
            // Each comma-separated column is trimmed, has ] doubled and is wrapped in brackets, so
            // "Uyesicilno, FirmaUnvani" becomes [Uyesicilno],[FirmaUnvani]. A lone * is kept as it
            // is, but a * inside a list would be bracketed as a column name.
            if (kolon != "*")
                kolon = "[" + string.Join("],[", kolon.Split(',').Select(k => k.Trim().Replace("]", "]]"))) + "]";
            if (flgHata == false)
            {
     
                if (!string.IsNullOrEmpty(sorgu))
                {

                        

                            // This produces Select <columns> From [<name>] where <filter>, using
                            // the lowercased name with any ] doubled.
                            string Sorgu = "Select " + kolon + " From [" + sorgu.Replace("]", "]]") + "] where " + kisit + "  ";

                            // SP Eski Haline geetiriyorum. (DATAPASE FORMLARI ETKİLENLEMESİN DİYE )
                            if(Sorgu.Contains("json_satisverileri_urunbazindaceviri_v2"))
                            {
                              // By this point kisit is already tokenized, so dil_esit_'tr' reads
                              // [dil] = @k0. The text after the first = is trimmed and cut at the
                              // first space, giving @Dil = @k0, which the collected parameters
                              // still bind. With the default 1=1 it gives @Dil = 1.
                              string[] arrayTempDil =  kisit.Split('=');
                              Sorgu = "EXEC dbo.SP_Json_SatisVerileri_UrunBazindaCeviri_v2 @Dil = " + arrayTempDil[1].Trim().Split(' ')[0];
                            }


                         try
                         {
                            // The parameters collected by the tokenizer are bound here. A failure
                            // in the query or in the column loop lands in the catch below.
                            DataTable dt = connect.GetDataTable(Sorgu, parametreler.ToArray());

                            dt.TableName = sorgu;
                            
                                  // columnName starts as null, and null plus text is just the
                                  // text, so the loop builds A,B,C, and Substring drops the
                                  // trailing comma. Every column is therefore allowed, and the
                                  // lowercased SORGU becomes the JSON key through TableName. A
                                  // result with no rows is written as Genel's Object not found
                                  // object.
                                  foreach (DataColumn dc in dt.Columns)
                                  {
                                        columnName = columnName + dc.ColumnName + ",";
                                  }

                                columnName = columnName.Substring(0, columnName.Length - 1);
                                context.Response.Write(Genel.DataTableToJSon("0", dt, columnName));

                         }

                        catch (Exception exc)
                        {
                            // exc.ToString() puts the whole exception, including its stack trace,
                            // into Durum. Kullanim and Parametre stay empty.
                            DataTable dtHata = new DataTable();
                            dtHata.Clear();

                            dtHata.Columns.Add("Durum");
                            dtHata.Columns.Add("Amac");
                            dtHata.Columns.Add("Kullanim");
                            dtHata.Columns.Add("Parametre");

                            DataRow drHata = dtHata.NewRow();
                            drHata["Durum"] = exc.ToString();
                            drHata["Amac"] = "Dinamik Raporla Sorun Oluştu";
                            dtHata.Rows.Add(drHata);
                            context.Response.Write(Genel.DataTableToJsonWithStringBuilder(dtHata));

                        }




                }
                else
                {

                    DataTable dtHata = new DataTable();
                    dtHata.Clear();

                    dtHata.Columns.Add("Durum");
                    dtHata.Columns.Add("Amac");
                    dtHata.Columns.Add("Kullanim");
                    dtHata.Columns.Add("Parametre");

                    DataRow drHata = dtHata.NewRow();
                    drHata["Durum"] = hata;
                    drHata["Amac"] = "Dinamik Raporla oluşan sorguları listelemek için kullanılır";
                    drHata["Kullanim"] = "dinamikrapor.ashx?SORGU=Json_Uyelistesi&KISIT=1=1&KOLON=Uyesicilno,FirmaUnvani,NaceAdi";
                    drHata["Parametre"] = "SORGU(zorunlu),KISIT,KOLON";
                    dtHata.Rows.Add(drHata);
                    context.Response.Write(Genel.DataTableToJsonWithStringBuilder(dtHata));

                }
            }
            else
            {
                // This branch is reached when the keyword test, the json_ test or the tokenizer
                // flagged the input. hata holds whichever message was set last.
                DataTable dtHata = new DataTable();
                dtHata.Clear();

                dtHata.Columns.Add("Durum");
                dtHata.Columns.Add("Amac");
                dtHata.Columns.Add("Kullanim");
                dtHata.Columns.Add("Parametre");

                DataRow drHata = dtHata.NewRow();
                drHata["Durum"] = hata;
                drHata["Amac"] = "Dinamik Raporla oluşan sorguları listelemek için kullanılır";
                drHata["Kullanim"] = "dinamikrapor.ashx?SORGU=Json_Uyelistesi&KISIT=1=1&KOLON=Uyesicilno,FirmaUnvani,NaceAdi";
                drHata["Parametre"] = "SORGU(zorunlu),KISIT,KOLON";
                dtHata.Rows.Add(drHata);
                context.Response.Write(Genel.DataTableToJsonWithStringBuilder(dtHata));

            }

            
            
        }

       

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// This field accumulates column names for one response. It stays per request only because
        /// IsReusable returns false.
        /// </summary>
        private string columnName;
    }
}
