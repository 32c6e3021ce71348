/*
 * Runs SQL through OLE DB against a connection string held by each instance. Select queries come
 * back as a DataSet, a single DataTable or a scalar, action statements return nothing, and a
 * schema lookup reports whether a table exists. Each method creates and disposes its own adapter
 * or connection, so nothing stays open between calls and the calls need no set order. Failures are
 * wrapped in BDLibException with the original kept as inner exception, except in TableExists and
 * for statements starting with "DROP". ImporterFichier builds on doREQ_ACT: it drops the target
 * table and then copies a delimited text file into a newly created one.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace QUATEVIA.API.PP.UTILS.BD
{
    public class BDLib
    {

        #region declarations
        #region DataMembers
        
        /// <summary>
        /// Chaque instance garde sa propre chaîne de connexion.
        /// </summary>
        private string sConnectionBase;
        #endregion
        #endregion
        #region Accesseurs
         /// <summary>
         /// Every method reads this property when it runs, so setting it after construction sends
         /// all later calls to the new database.
         /// </summary>
         public string ConnectionString
        {
          get { return sConnectionBase; }
          set { sConnectionBase = value; }
        }
        #endregion
        #region methodes

        /// <summary>
        /// The string is stored unchecked; a bad value only shows up as an error on the first
        /// query.
        /// </summary>
        public BDLib(string sCnxString)
        {
            sConnectionBase = sCnxString;
        }

       
        public DataSet doREQ_SEL_DS(string sRequete,string sNomTable)
        {
            OleDbDataAdapter MonAdapter = null;
            try
            {
                #region Mise a jour arrangement des colonnes dans dataset
                // The adapter builds its own connection from the string, and Fill opens and closes
                // it, so no explicit Open is needed here.
                MonAdapter = new OleDbDataAdapter(sRequete, ConnectionString);
                //---------------------------------------------------------
                DataSet MonDataSet = new DataSet();
                // Fill names the first result table sNomTable; further result sets from the same
                // batch get the name with a number appended.
                MonAdapter.Fill(MonDataSet, sNomTable);
                //---------------------------------------------------------
                MonAdapter.Dispose();
                return MonDataSet;
                #endregion
            }
            catch (Exception ex)
            {
                // The new exception wraps ex itself, so its type, details and stack trace stay
                // available as the cause.
                throw new BDLibException(ex.Message, ex);
            }
            finally
            {
                if (MonAdapter != null)
                { 
                    MonAdapter.Dispose();
                }
            }
        }

        public DataTable doREQ_SEL_DT(string sRequete,string sNomTable)
        {
            OleDbDataAdapter MonAdapter = null;
            try
            {
                #region Mise a jour arrangement des colonnes dans dataset
                MonAdapter = new OleDbDataAdapter(sRequete, ConnectionString);
                //---------------------------------------------------------
                DataSet MonDataSet = new DataSet();
                MonAdapter.Fill(MonDataSet, sNomTable);
                //---------------------------------------------------------
                DataTable MonDataTable = MonDataSet.Tables[sNomTable];
                MonAdapter.Dispose();
                return MonDataTable;
                #endregion
            }
            catch (Exception ex)
            {
                throw new BDLibException(ex.Message,ex);
            }
            finally
            {
                if (MonAdapter != null)
                {
                    MonAdapter.Dispose();
                }
            }
        }
     
        public void doREQ_ACT(string sRequete)
        {
            OleDbConnection MaConnection = new OleDbConnection(ConnectionString);
            OleDbCommand MaCommande = null;
            try
            {
                MaConnection.Open();
                MaCommande = new OleDbCommand(sRequete, MaConnection);
                // A timeout of 0 makes the command wait with no limit, so long statements such as
                // file imports are not cut off.
                MaCommande.CommandTimeout = 0;
                MaCommande.ExecuteNonQuery();
                MaCommande.Dispose();

            }
            catch (Exception ex)
            {
                //On catch pas l'execption pour les drop table qui peuvent générer des erreurs (table non existante)
                if (!sRequete.StartsWith("DROP"))
                {
                    // The statement text goes into the message, and ex is kept as the cause.
                    throw new BDLibException(sRequete + Environment.NewLine + ex.Message,ex);
                }
            }
            finally
            {
                if (MaCommande != null)
                {
                    MaCommande.Dispose();
                }
                // Closing before disposing runs even after a swallowed DROP error, so the
                // connection is released in every case.
                if (MaConnection != null)
                {
                    MaConnection.Close();
                    MaConnection.Dispose();
                }
            }
        }

        public virtual object doREQ_SEL(string sRequete)
        {
            OleDbConnection MaConnection = new OleDbConnection(ConnectionString);
            OleDbCommand MaCommande = null;
            try
            {
                MaConnection.Open();
                MaCommande = new OleDbCommand(sRequete, MaConnection);
                MaCommande.CommandTimeout = 0;
                // ExecuteScalar gives the first column of the first row, null when there are no
                // rows; finally closes the connection after the value is read.
                return MaCommande.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw new BDLibException(ex.Message,ex);
            } 
            finally
            {
                if (MaCommande != null)
                {
                    MaCommande.Dispose();
                }
                if (MaConnection != null)
                {
                    MaConnection.Close();
                    MaConnection.Dispose();
                }
            }
        }

        public bool TableExists(string TableName)
        {
            OleDbConnection MaConnection = new OleDbConnection(ConnectionString);
            try
            {
                MaConnection.Open();
                // The restriction array is catalog, schema, table name, type; "TABLE" leaves out
                // views and system tables, and any row found means the table exists.
                DataTable MaTable = MaConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, TableName, "TABLE" });
                return MaTable.Rows.Count > 0;             
            }
            catch (Exception ex)
            {
                // Unlike the other methods, errors here reach the caller as the provider's own
                // exception type, not BDLibException.
                throw ex;
            }
            finally
            {
                if (MaConnection != null)
                {
                    MaConnection.Close();
                    MaConnection.Dispose();
                }
            }
        }
        /// <summary>
        /// iTypBD 1 builds Jet text-driver syntax for Access, 2 builds an OPENROWSET statement for
        /// SQL Server; any other value leaves sRequete empty.
        /// </summary>
        public void ImporterFichier(String sNomFichier, String sNomTable, int iTypBD)
        {
            String sRequete = "";
            try
            {
                FileInfo MonFichier = new FileInfo(sNomFichier);
                switch    ((int)iTypBD)
                {
                    //MSACCESS
                    case 1 :
                        // HDR=no makes the driver read the first line of the file as data rather
                        // than as column names.
                        sRequete = "SELECT * INTO " + sNomTable + " FROM [Text;Database=" + MonFichier.DirectoryName + ";HDR=no;FMT=Delimited].[" + MonFichier.Name + "]";
                        break;
                    //SQL
                    case 2 :
                        sRequete = "SELECT * INTO " + sNomTable + " FROM OPENROWSET('Microsoft.Jet.OLEDB.4.0','Text;Database=" + MonFichier.DirectoryName + ";','SELECT * FROM " + MonFichier.Name + "')";
                        break;
                }
                // SELECT INTO needs the target table not to exist, so it is dropped first; when it
                // is missing, doREQ_ACT ignores the error because the statement starts with
                // "DROP".
                doREQ_ACT("DROP TABLE " + sNomTable);
                doREQ_ACT(sRequete);
            }
            catch (Exception ex)
            {
                throw new BDLibException(ex.Message, ex);
            }
        }


        #endregion
       
   
    }

    /// <summary>
    /// Gives callers one exception type to catch for failures from BDLib, with the usual three
    /// constructors passing through to Exception.
    /// </summary>
    public class BDLibException : Exception
    {
        public BDLibException()
            : base()
        {
        }
        public BDLibException(string message)
            : base(message)
        {
        }
        public BDLibException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
