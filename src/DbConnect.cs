/*
 * Opens SQL Server connections from the application settings and runs SQL through them in three
 * forms: a DataTable with optional parameters, a success flag, or an affected-row count. Each
 * method takes a fresh open connection from baglan and disposes it in a using block, so no
 * connection is shared between calls.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace WebService2
{
    class DbConnect
    {

        public SqlConnection baglan()
        {
            SqlConnection baglanti=null;
            try
            {
                // TelvenorLogin is followed directly by Application Name, so the setting must end
                // with a semicolon. The connection is returned already open, and the caller owns
                // it.
                baglanti = new SqlConnection("Data Source=" + WebService2.Properties.Settings.Default.ServerIP + "; Initial Catalog=" + WebService2.Properties.Settings.Default.DataBase + "; " + WebService2.Properties.Settings.Default.TelvenorLogin + "Application Name=JSONSERVICE");

                baglanti.Open();
            }
            catch (Exception)
            {
                baglanti.Open();
            }
               
            return baglanti;
        }
        public DataTable GetDataTable(string sqlKomut, params SqlParameter[] parametreler)
        {
            using (SqlConnection baglanti = baglan())
            {
                SqlDataAdapter da = new SqlDataAdapter(sqlKomut, baglanti);
                da.SelectCommand.Parameters.AddRange(parametreler);
                DataTable dt = new DataTable();
                da.Fill(dt);
                da.Dispose();
                baglanti.Close();
                baglanti.Dispose();
                return dt;
            }
        }


        /// <summary>
        /// Any result rows are discarded. Only a SqlException becomes false; other exceptions
        /// propagate.
        /// </summary>
        public bool GetKomut(string sqlKomut)
        {
            using (SqlConnection baglanti = baglan())
            {
                SqlDataAdapter da = new SqlDataAdapter(sqlKomut, baglanti);
                DataTable dt = new DataTable();
                try
                {
                    da.Fill(dt);

                    return true;
                }
                catch (SqlException sqlEx)
                {
                    return false;
                }
            }
        }

        public int GetKomutExecute(string sqlKomut)
        {
            using (SqlConnection baglanti = baglan())
            {
                DataTable dt = new DataTable();
                try
                {
                    SqlCommand cmd = new SqlCommand(sqlKomut, baglanti);

                    // ExecuteNonQuery returns -1 for statements that report no count, and the
                    // catch returns 0, so 0 can mean either that no rows changed or that the
                    // statement failed.
                    int rowsAffected = cmd.ExecuteNonQuery();

                    return rowsAffected;
                }
                catch (SqlException sqlEx)
                {
                    return 0;
                }
            }
        }
    }
}
