/*
 * Wraps OLE DB access behind one connection string that each instance keeps, with every call
 * opening and closing its own connection or adapter. Queries come back as a DataSet, a single
 * DataTable or a scalar value, and action statements report success as a bool. ImporterFichier
 * builds a SELECT INTO from a file path, uses TableExists to drop any existing target table, then
 * runs the import through doREQ_ACT.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace QUATEVIA.API.PP.UTILS.BD
{
	public class AccesBD
	{


        /// <summary>
        /// Chaque instance garde sa propre chaîne de connexion.
        /// </summary>
        private string _stringConnect;


		public AccesBD(string sCnxString)
		{
			_stringConnect = sCnxString;
		}

        public DataSet doREQ_SEL_DS(string sRequete, string sNomTable)
        {
            // The adapter opens and closes the connection itself during Fill, so no connection
            // object is managed here.
            OleDbDataAdapter odaDonnees = new OleDbDataAdapter(sRequete, _stringConnect);
               
            DataSet data = null;
            data = new DataSet();
            try
            {
                // Rows land in a table named sNomTable, which the DataTable variant below relies
                // on to find its result.
                odaDonnees.Fill(data, sNomTable);
                return data;
            }
            finally
            {
                odaDonnees.Dispose();
            }

        }

        public DataTable doREQ_SEL_DT(string sRequete, string sNomTable)
        {
            OleDbDataAdapter odaDonnees = new OleDbDataAdapter(sRequete, _stringConnect);

            DataSet data = null;
            data = new DataSet();
            try
            {
                odaDonnees.Fill(data, sNomTable);
                return data.Tables[sNomTable];
            }
            finally
            {
                odaDonnees.Dispose();
            }

        }

		public bool doREQ_ACT(string sRequete)
		{
            OleDbConnection conn = new OleDbConnection(_stringConnect);
            
            OleDbCommand oCommande = new OleDbCommand(sRequete, conn);
			try
			{
                // A timeout of zero makes the command wait without limit, so long statements are
                // never cut off.
                oCommande.CommandTimeout = 0;
                conn.Open();
				oCommande.ExecuteNonQuery();

				return true;
			}
			catch
			{
				// Every exception is swallowed, so callers only learn that the statement failed,
				// not why.
				return false;
			}
			finally
			{
                oCommande.Dispose();
                conn.Close();
			}
		}

		public virtual object doREQ_SEL(string sRequete)
		{
            OleDbConnection conn = new OleDbConnection(_stringConnect);

            OleDbCommand oCommande = new OleDbCommand(sRequete, conn);
			try
			{
                oCommande.CommandTimeout = 0;
				conn.Open();
				// ExecuteScalar yields the first column of the first row, or null when there are
				// no rows, so null here cannot be told apart from the error case below.
				object oret = oCommande.ExecuteScalar();

				return  oret;
			}
			catch
			{
				return null;
			}
			finally
			{
                oCommande.Dispose();
				conn.Close();
			}
		}

        public bool TableExists(string TableName)
        {
            OleDbConnection oconn = new OleDbConnection(_stringConnect);

            try
            {
                oconn.Open();
                // The restrictions are catalog, schema, table name and type, and "TABLE" limits
                // matches to user tables.
                DataTable schemaTable = oconn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, TableName, "TABLE" });

                if (schemaTable.Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (oconn != null)
                {
                    oconn.Close();
                    oconn.Dispose();
                }
            }
        }

        public bool ImporterFichier(string sNomFichier, string sNomTable, int iTypBD)
        {
            string sRequete = "";
            FileInfo fi = new FileInfo(sNomFichier);

            // A ']' would end the bracket quoting early, so such names are refused before any SQL
            // is built.
            if (sNomTable != null && sNomTable.IndexOf(']') >= 0)
            {
                return false;
            }
            string sTableSql = "[" + sNomTable + "]";

            switch (iTypBD)
            {
                case 1:
                    // For example, table T and file a.txt give "SELECT * INTO [T] FROM
                    // [TEXT;FMT=Delimited;HDR=No;DATABASE=<dir>\a.txt]", reading the file as
                    // delimited text with no header row.
                    sRequete = "SELECT * INTO " + sTableSql + " FROM [TEXT;FMT=Delimited;HDR=No;DATABASE=" + fi.DirectoryName + "\\" + fi.Name + "]";
                    break;
                case 2:
                    sRequete = "SELECT * INTO " + sTableSql + " FROM [;DATABASE=" + fi.DirectoryName + "\\" + fi.Name + "]";
                    break;
                default:
                    return false;

            }

            // SELECT INTO creates the target table, so an existing one is dropped first; if the
            // drop fails, the import below returns false.
            if (TableExists(sNomTable))
            {
                doREQ_ACT("DROP TABLE " + sTableSql);
            }
            return doREQ_ACT(sRequete);

        }
    }
}
