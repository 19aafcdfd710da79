/*
 * Turns a DataTable into JSON text in three ways: a keyed object or a nested TABLE/ROW/COL/DATA
 * form with an optional column filter, a plain array of row objects, and a JavaScriptSerializer
 * version. The first two build the text by hand, write every value as an escaped string through
 * HttpUtility.JavaScriptStringEncode, and return a fixed exception object with statusCode 400 when
 * there are no rows. The handlers write their data and status tables through these first two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using System.Text;

namespace WebService2
{
    public static class Genel
    {
        /// <summary>
        /// Type "0" yields { "TableName": [ {"col":"val",...}, ... ] }. Any other type yields {
        /// "TABLE":[{ "ROW":[ {"COL":[ {"DATA":"val"}, ... ]}, ... ]}]}, which drops column names
        /// and keeps only the value order. allowCols is null or * for all columns, or otherwise a
        /// comma list.
        /// </summary>
        public static string DataTableToJSon(string type, DataTable dt, string allowCols)
        {
            List<string> _allowCols = new List<string>();
            // Names from the comma list are neither trimmed nor case-folded, and IndexOf compares
            // them exactly. For example, "UyeSicilNo, FirmaUnvani" would skip FirmaUnvani because
            // of its leading space.
            if (allowCols != null)
            {
                if (allowCols == "*")
                {
                    foreach (System.Data.DataColumn col in dt.Columns)
                        _allowCols.Add(col.ColumnName);
                }

                else
                {
                    foreach (var col in allowCols.Split(','))
                        _allowCols.Add(col);
                }
            }

            StringBuilder JsonString = new StringBuilder();
            // A null table, or one with no rows, takes the else branch, so callers get the fixed
            // 400 object instead of an empty array.
            if (dt != null && dt.Rows.Count > 0)
            {

                if (type == "0")
                {
                    JsonString.Append("{ ");
                    JsonString.Append("\"" + dt.TableName + "\": ");
                    JsonString.Append("[ ");
                }
                else
                {
                    JsonString.Append("{ ");
                    JsonString.Append("\"TABLE\":[{ ");
                    JsonString.Append("\"ROW\":[ ");
                }


                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (type != "0")
                        JsonString.Append("{\"COL\":[ ");
                    else
                        JsonString.Append("{ ");
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        if (allowCols == null || _allowCols.IndexOf(dt.Columns[j].ColumnName) > -1)
                        {
                            // The separator is chosen by position in dt.Columns: every column
                            // except the last gets a trailing comma, and the last gets none.
                            if (j < dt.Columns.Count - 1)
                            {

                                // ToString turns every value into text, so numbers and dates
                                // arrive as JSON strings formatted by the current culture.
                                if (type == "0")
                                    JsonString.Append("\"" + dt.Columns[j].ColumnName + "\":" + "\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[i][j].ToString()) + "\",");
                                else
                                    JsonString.Append("{\"DATA\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[i][j].ToString()) + "\"},");
                            }
                            else if (j == dt.Columns.Count - 1)
                            {
                                if (type == "0")
                                    JsonString.Append("\"" + dt.Columns[j].ColumnName + "\":" + "\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[i][j].ToString()) + "\"");
                                else
                                    JsonString.Append("{\"DATA\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[i][j].ToString()) + "\"}");
                            }
                        }
                    }




                    // The last row closes without a comma and every other row closes with one. For
                    // the non-zero type, the COL array is also closed here.
                    if (i == dt.Rows.Count - 1)
                    {
                        if (type == "0")
                            JsonString.Append("} ");
                        else
                            JsonString.Append("]} ");
                    }
                    else
                    {
                        if (type == "0")
                            JsonString.Append("}, ");
                        else
                            JsonString.Append("]}, ");
                    }
                }

                if (type == "0")
                    JsonString.Append("]}");
                else
                    JsonString.Append("]}]}");


                return JsonString.ToString();
            }
            else
            {
                // The 400 lives only inside the JSON body; the HTTP status is not set here.
                StringBuilder dtHata = new StringBuilder();
                dtHata.Append("               {");
                dtHata.Append("       \"exception\":   {");
                dtHata.Append("              \"statusCode\": 400,");
                dtHata.Append("              \"message\": \"Object not found\"");
                dtHata.Append("              }");
                dtHata.Append("}");

                return dtHata.ToString();
                
            }


        }


        /// <summary>
        /// Writes a bare array with one object per row, covering every column with string values.
        /// DinamikRapor uses it for its error and usage tables. The table name is not used.
        /// </summary>
        public static String DataTableToJsonWithStringBuilder(DataTable table)
        {
            StringBuilder JsonString = new StringBuilder();

            if (table.Rows.Count > 0)
            {
                JsonString.Append("[");
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    JsonString.Append("{");
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        if (j < table.Columns.Count - 1)
                        {
                            JsonString.Append("\"" + table.Columns[j].ColumnName + "\":" + "\"" + HttpUtility.JavaScriptStringEncode(table.Rows[i][j].ToString()) + "\",");
                        }
                        else if (j == table.Columns.Count - 1)
                        {
                            JsonString.Append("\"" + table.Columns[j].ColumnName + "\":" + "\"" + HttpUtility.JavaScriptStringEncode(table.Rows[i][j].ToString()) + "\"");
                        }
                    }

                    if (i == table.Rows.Count - 1)
                    {
                        JsonString.Append("}");
                    }
                    else
                    {
                        JsonString.Append("},");
                    }
                }
                JsonString.Append("]");
            }
            else
            {
                // With no rows the result is an exception object whose exception value is an array
                // of one object, unlike the single object that DataTableToJSon returns.
                JsonString.Append("{ ");
                JsonString.Append("\"exception\": ");
                JsonString.Append("[ ");
                    JsonString.Append("{");
                        JsonString.Append("              \"statusCode\": 400,");
                        JsonString.Append("              \"message\": \"DataTable Bos\"");
                    JsonString.Append("}");
                JsonString.Append("]");
                JsonString.Append("}");
            }
            
            return JsonString.ToString();

        }

        /// <summary>
        /// Builds one dictionary per row, keyed by column name, and serializes the list, so values
        /// keep their JSON types (numbers stay numbers) instead of becoming strings. Large tables
        /// can exceed the serializer's default MaxJsonLength and throw.
        /// </summary>
        public static String DataTableToJsonWithJavaScriptSerializer(DataTable table)
        {
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> parentRow = new List<Dictionary<string, object>>();
            Dictionary<string, object> childRow;
            foreach (DataRow row in table.Rows)
            {
                childRow = new Dictionary<string, object>();
                foreach (DataColumn col in table.Columns)
                {
                    childRow.Add(col.ColumnName, row[col]);
                }
                parentRow.Add(childRow);
            }
            return jsSerializer.Serialize(parentRow);
        }
    }
}
