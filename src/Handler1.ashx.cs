/*
 * Looks up rows in tblUyeUye whose FirmaUnvani starts with the id query value and returns at most
 * ten of them as JSON under the key contacts, limited to UyeSicilNo and FirmaUnvani. It queries a
 * fixed local SQL Server instance and database with the shared login setting, fills a DataSet
 * through a parameterized LIKE, and writes the first table through Genel.DataTableToJSon.
 */
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace WebService2
{
    public class Handler1 : IHttpHandler
    {

        /// <summary>
        /// Pairs a registration number with a company title. ProcessRequest fills an array of
        /// these, one per result row.
        /// </summary>
        public class uye
        {
            public uye(string sicilno, string unvan)
            {
                uyesicilno = sicilno;
                firmaunvani = unvan;
            }


            public string uyesicilno
            {
                get;
                set;
            }

            public string firmaunvani
            {
                get;
                set;
            }
        }


        public void ProcessRequest(HttpContext context)
        {
            string pContactName = context.Request.QueryString["id"];

            string connectionString = "Server=.\\sql2012;Database=ABBS2013;" + Properties.Settings.Default.TelvenorLogin; //connection string  
            SqlConnection con = new SqlConnection(connectionString);

            SqlDataAdapter da = new SqlDataAdapter("select TOP 10 UyeSicilNo,FirmaUnvani from tblUyeUye where FirmaUnvani like @FirmaUnvani", con);
            // The value is id followed by %, so an id of abc matches titles that start with abc. A
            // missing id gives just %, which matches any row, and a % or _ typed into id keeps its
            // LIKE meaning.
            da.SelectCommand.Parameters.AddWithValue("@FirmaUnvani", pContactName + "%");

            DataSet ds = new DataSet();
            da.Fill(ds);

            uye[] _contactOrder = new uye[ds.Tables[0].Rows.Count];

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                _contactOrder[i] = new uye(
                ds.Tables[0].Rows[i]["UyeSicilNo"].ToString(), ds.Tables[0].Rows[i]["FirmaUnvani"].ToString());
            }


            DataTable dt = ds.Tables[0];
            dt.TableName = "contacts";
            // With no matching rows, the response is Genel's Object not found object instead of an
            // empty contacts array.
            context.Response.Write(Genel.DataTableToJSon("0",dt,"UyeSicilNo,FirmaUnvani"));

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
