/*
 * Loads a specific data file into the T_DQP_PBQP table through OLE DB and then adds rows derived
 * from the SEJOUR table for each ANCT number found there. ProcessImportBatch is the entry point.
 * It calls RecoptionDonnees to rebuild the table and bulk-insert the XML rows, then dispatches
 * each distinct ANCT_NUM to a file-based import, a double file-based import or an inline INSERT
 * ... SELECT, and finally runs cleanup statements and CalculsBAs twice. The text helpers share
 * nothing but files written under FichierDonnees, which later steps read by path. Integer results
 * report the first failing stage: 0 success, 1 table setup, 2 file copy, 3 XML load or insert, 5
 * unexpected ANCT number, 9 file import.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Xml.XPath;
using Quatevia.LEDDA.Common;
using QUATEVIA.API.PP.UTILS.BD;

namespace DataImport
{
    /// <summary>
    /// Holds no state used by the import itself; every method works from its arguments, the
    /// database behind the SGBD connection string and files on disk.
    /// </summary>
    class DataImporter
    {

        #region Propriétés
        /// <summary>
        /// Written only by SetFlag and read only by GetFlag; no import method in this class reads
        /// or changes it.
        /// </summary>
        private int _IdFEH;

        public void SetFlag(int value)
        {
            _IdFEH = value;
        }

        public int GetFlag()
        {
            return _IdFEH;
        }
        #endregion

        #region Réception des données
        /// <summary>
        /// Returns 0 on success. It returns 1 when CREATE TABLE or the primary-key ALTER fails, 2
        /// when copying FluxSpecifique to FichierDonnees.part0 throws, and 3 when the XML load or
        /// the insert throws. FluxGenerique is treated as a folder that holds GEN_PBQP.struct.
        /// </summary>
        private int RecoptionDonnees(string FluxGenerique, string FluxSpecifique, string SGBD, string FichierDonnees)
        {

            StreamWriter sw = null;
            StreamReader sr = null;
            int intresultat;
            //création de la base de données
            AccesBD oAccesBD = new AccesBD(SGBD);
            // The DROP result is ignored, so a missing table on a first run does not stop the
            // import; the CREATE that follows decides whether setup succeeded.
            oAccesBD.doREQ_ACT("DROP TABLE T_DQP_PBQP");
            if (!oAccesBD.doREQ_ACT("CREATE TABLE T_DQP_PBQP (cd_type int, tx_modif int, nb_modif int, cd_origine char(1), cd_motif char(1), as_aier int, tx_an_ctrl float, as_dans_rum char(1), duree_quatevia int, duree_aph int, tx_etab_public float, cd_statut int, duree_ch int, tx_ume float, tx_medic_disp float, tx_vigilance float, cd_erreur char(255), tx_ghs float)"))
            {
                return 1;
            }
            oAccesBD.doREQ_ACT("DELETE FROM T_DQP_PBQP");
            // The key (cd_type, tx_modif, nb_modif) makes two incoming rows with the same triple
            // fail during the adapter update, which ends in code 3.
            if (!oAccesBD.doREQ_ACT("ALTER TABLE T_DQP_PBQP ADD CONSTRAINT T_DQP_PBQP_PK PRIMARY KEY (cd_type, tx_modif, nb_modif) ON ERROR FAIL;"))
            {
                return 1;
            }
            //préparation du fichier de données
            try
            {
                //copie du fichier pour changer l'extension
                if (File.Exists(FichierDonnees + @".part0"))
                {
                    File.Delete(FichierDonnees + @".part0");
                }
                 // Copies the file line by line with the same default encoding on both sides.
                 // ReadLine strips the line ends and WriteLine adds the platform newline, so only
                 // the line endings can change.
                 sw = new StreamWriter(FichierDonnees + @".part0", false, Encoding.Default);
                 sr = new StreamReader(FluxSpecifique, Encoding.Default);
                string strLire = string.Empty;
                while ((strLire = sr.ReadLine()) != null)
                {
                    sw.WriteLine(strLire);
                }
                //fermerture des flux
                sr.Close();
                sr.Dispose();
                sw.Close();
                sw.Dispose();
            }
            catch
            {
                // On a copy failure the streams are closed and the partial .part0 file is left on
                // disk.
                if (sr != null)
                    sr.Close();
                if (sw != null)
                    sw.Close();
                return 2;
            }

            DataSet ds = new DataSet();
            DataSet dsX = new DataSet();
            OleDbConnection cnn = null;
            OleDbDataAdapter da = null;
            OleDbCommand cmd = null;
            try
            {
                cnn = new OleDbConnection(SGBD);
                cnn.Open();
                // The always-false WHERE returns the column layout with no rows, so Fill creates
                // an empty DataTable shaped like the database table, ready to receive merged rows.
                da = new OleDbDataAdapter("SELECT * FROM T_DQP_PBQP WHERE 1 = 0", SGBD);
                // OLE DB binds parameters by position, so the Add calls below must list the
                // columns in exactly this VALUES order; their names do not affect binding.
                cmd = new OleDbCommand("INSERT INTO T_DQP_PBQP(cd_type, tx_modif, nb_modif, cd_origine, cd_motif, as_aier, tx_an_ctrl, as_dans_rum, duree_quatevia, duree_aph, tx_etab_public, cd_statut, duree_ch, tx_ume, tx_medic_disp, tx_vigilance, cd_erreur, tx_ghs) Values (@cd_type, @tx_modif, @nb_modif, @cd_origine, @cd_motif, @as_aier, @tx_an_ctrl, @as_dans_rum, @duree_quatevia, @duree_aph, @tx_etab_public, @cd_statut, @duree_ch, @tx_ume, @tx_medic_disp, @tx_vigilance, @cd_erreur, @tx_ghs)", cnn);
                // The schema is read before the data, so ReadXml types the columns from
                // GEN_PBQP.struct rather than inferring them from the file.
                dsX.ReadXmlSchema(FluxGenerique + @"\GEN_PBQP.struct");
                dsX.ReadXml(FichierDonnees + @".part0");

                //paramétrage des commandes d'ajout de lignes
                da.Fill(ds, "T_DQP_PBQP");
                //un paramètre par colonne, dans l'ordre et au type de T_DQP_PBQP
                cmd.Parameters.Add("@code_type", OleDbType.Integer, 0, "cd_type");
                cmd.Parameters.Add("@tx_modif", OleDbType.Integer, 0, "tx_modif");
                cmd.Parameters.Add("@nb_modif", OleDbType.Integer, 0, "nb_modif");
                // A size of 1 matches the char(1) columns; cd_erreur further down uses 255 to
                // match its char(255) definition.
                cmd.Parameters.Add("@cd_origine", OleDbType.VarChar, 1, "cd_origine");
                cmd.Parameters.Add("@cd_motif", OleDbType.VarChar, 1, "cd_motif");
                cmd.Parameters.Add("@as_aier", OleDbType.Integer, 0, "as_aier");
                cmd.Parameters.Add("@tx_an_ctrl", OleDbType.Double, 0, "tx_an_ctrl");
                cmd.Parameters.Add("@as_dans_rum", OleDbType.VarChar, 1, "as_dans_rum");
                cmd.Parameters.Add("@duree_quatevia", OleDbType.Integer, 0, "duree_quatevia");
                cmd.Parameters.Add("@duree_aph", OleDbType.Integer, 0, "duree_aph");
                cmd.Parameters.Add("@tx_etab_public", OleDbType.Double, 0, "tx_etab_public");
                cmd.Parameters.Add("@cd_statut", OleDbType.Integer, 0, "cd_statut");
                cmd.Parameters.Add("@duree_ch", OleDbType.Integer, 0, "duree_ch");
                cmd.Parameters.Add("@tx_ume", OleDbType.Double, 0, "tx_ume");
                cmd.Parameters.Add("@tx_medic_disp", OleDbType.Double, 0, "tx_medic_disp");
                cmd.Parameters.Add("@tx_vigilance", OleDbType.Double, 0, "tx_vigilance");
                cmd.Parameters.Add("@cd_erreur", OleDbType.VarChar, 255, "cd_erreur");
                cmd.Parameters.Add("@tx_ghs", OleDbType.Double, 0, "tx_ghs");
                da.InsertCommand = cmd;
                // Merge matches tables by name, so only an XML table named T_DQP_PBQP lands in the
                // table that Update writes. Update then runs the InsertCommand for each row it
                // holds in the Added state.
                ds.Merge(dsX);
                da.Update(ds, "T_DQP_PBQP");
                ds.AcceptChanges();

                //fermerture des connections et nettoyage des objets
                dsX.Dispose();
                ds.Dispose();
                cmd.Dispose();
                da.Dispose();
                cnn.Close();
                // In LIKE, '_' stands for exactly one character, so '2A' or '201' is removed while
                // a cd_erreur of just '2' is kept.
                oAccesBD.doREQ_ACT("DELETE FROM T_DQP_PBQP WHERE cd_erreur like '2_%';");
                intresultat = 0;
            }
            catch (Exception e)
            {
                // The failure is reported through a LeddaException instance, and the method
                // returns 3 instead of letting the exception propagate.
                new LeddaException(e.Message, e, "DataImport.DataImporter.RecoptionDonnees");
                intresultat = 3;
            }
            finally
            {
                // Releases the connection and streams even when an exception skipped the cleanup
                // inside the try.
                if (dsX != null)
                    dsX.Dispose();
                if (cnn != null)
                {
                    cnn.Close();
                    cnn.Dispose();
                }
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }
                if (sw != null)
                {
                    sw.Close();
                    sw.Dispose();
                }
            }
            return intresultat;
            }
        #endregion

        #region TRAITEMENTS BDD
        /// <summary>
        /// For each cd_type 15 row it inserts another cd_type 15 row whose tx_modif is AnctypEtab
        /// and whose nb_modif is copied from the source row. The insert result is not checked. A
        /// failure is rethrown as a new Exception with the same message.
        /// </summary>
        private void CalculsBAs(String SGBD, string AnctypEtab)
        {
            OleDbConnection cnn = null;
            OleDbCommand cmd = null;
            OleDbDataReader dr = null;
            try
            {
                cnn = new OleDbConnection(SGBD);
                cnn.Open();
                cmd = new OleDbCommand();
                cmd.Connection = cnn;
                cmd.CommandText = @"SELECT * FROM T_DQP_PBQP WHERE cd_type = 15;";
                dr = cmd.ExecuteReader();
                AccesBD AccessBase = new AccesBD(SGBD);
                while (dr.Read())
                {
                    // With no column list, the values follow the CREATE TABLE order. For
                    // AnctypEtab "3" and nb_modif 12 this gives
                    // (15,'3',12,'F',4,0,0,'Y',0,12,0,0,0,0,0,0,'COE',1): nb_modif is copied into
                    // both nb_modif and duree_aph.
                    AccessBase.doREQ_ACT(@"INSERT INTO T_DQP_PBQP VALUES (15,'" + AnctypEtab + "'," + dr["nb_modif"].ToString() + ", 'F', 4, 0, 0, 'Y',0, " + dr["nb_modif"].ToString() + ",0,0,0,0,0,0, 'COE', 1)");
                }
                dr.Close();
                cmd.Dispose();
                cnn.Close();
                cnn.Dispose();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
            finally
            {
                if (dr != null)
                    dr.Close();
                if (cmd != null)
                    cmd.Dispose();
                if (cnn != null)
                {
                    cnn.Close();
                    cnn.Dispose();
                }
            }
        }
        #endregion

        #region TRANSFORMATION GENERIQUE
        /// <summary>
        /// Looks up the ANCT text in FichierDonnees\T_D_GEN_DONNEES_ANCT and rewrites
        /// FichierDonnees\T_DQP_PBQP_Anct.xml as fixed 33-character lines. A missing source or node
        /// leaves an empty output file.
        /// </summary>
        private void GeneriqueCreationEnteteXML(int NumAnct, string FichierDonnees)
        {
            //initialisation des variables
            int limite = 33;
            //entete du fichier XML
            StreamWriter sw = null;
            try
            {
                if (File.Exists(FichierDonnees + @"\T_DQP_PBQP_Anct.xml"))
                {
                    File.Delete(FichierDonnees + @"\T_DQP_PBQP_Anct.xml");
                }
                sw = new StreamWriter(FichierDonnees + @"\T_DQP_PBQP_Anct.xml", false, Encoding.Default);

                String Chaine = GeneriqueRechercheChaineXML(NumAnct, FichierDonnees + @"\T_D_GEN_DONNEES_ANCT");

                //debut de la conversion pour excrire dans le fichier XML
                if (!string.IsNullOrEmpty(Chaine))
                {
                    // Integer division drops an incomplete tail: a 70-character string gives 2
                    // lines (characters 0–32 and 33–65), and the last 4 characters are not
                    // written.
                    int nbre = Chaine.Length / limite;
                    for (int i = 0; i < nbre; i++)
                    {
                        sw.WriteLine(Chaine.Substring(i * limite, limite));
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                    sw.Dispose();
                }
            }
        }

        /// <summary>
        /// Same lookup as the single variant, but each output line receives two consecutive
        /// 33-character segments as format arguments.
        /// </summary>
        private void GeneriqueCreationEnteteXMLDouble(int NumAnct, string FichierDonnees)
        {
            //initialisation des variables
            int limite = 33;
            StreamWriter sw = null;
            try
            {
                if (File.Exists(FichierDonnees + ""))
                {
                    File.Delete(FichierDonnees + "");
                }
                sw = new StreamWriter(FichierDonnees + "", false, Encoding.Default);

                String Chaine = GeneriqueRechercheChaineXML(NumAnct, FichierDonnees + "");

                //chaque ligne regroupe deux segments consécutifs
                if (!string.IsNullOrEmpty(Chaine))
                {
                    // One line needs 66 characters, so a 70-character string gives 1 line from
                    // characters 0–65, and a 65-character string writes nothing.
                    int nbre = Chaine.Length / (2 * limite);
                    for (int i = 0; i < nbre; i++)
                    {
                        sw.WriteLine("", Chaine.Substring(i * (2 * limite), limite), Chaine.Substring(i * (2 * limite) + limite, limite));
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                    sw.Dispose();
                }
            }
        }
        #endregion

        #region GENERIQUE
        /// <summary>
        /// Returns the text content of the first matching ANCT element, or an empty string when the
        /// file or the node is missing.
        /// </summary>
        private String GeneriqueRechercheChaineXML(int NumAnct, string xmlLocalisation)
        {
            string xResult = string.Empty;
            if (File.Exists(xmlLocalisation))
            {
                XPathDocument docCfg = new XPathDocument(xmlLocalisation);
                XPathNavigator navCfg = docCfg.CreateNavigator();
                // NumAnct is formatted in plain decimal, so 3 selects [@NUMERO='3'], and an
                // attribute stored as '03' would not match.
                string xmlCfg = @"//FICHIER_RETOUR_MCO/DONNEES/ANCT[@NUMERO='{0}']";
                //sans noeud pour cet ANCT, la chaîne reste vide
                XPathNavigator noeud = navCfg.SelectSingleNode(string.Format(xmlCfg, NumAnct));
                return noeud == null ? xResult : noeud.Value;
            }
            else
                return xResult;
        }
        #endregion

        #region Transformation du fichier de valeurs en format dur
        /// <summary>
        /// Overwrites Chemin\arrivee.dur with a CREATE TABLE header that describes the layout given
        /// to AccesBD.ImporterFichier.
        /// </summary>
        private void CreationEnteteTexte(String Chemin)
        {
            String localisation = Chemin + @"\arrivee.dur";
            //1 Entete du fichier
            StreamWriter sw = null;
            try
            {
                if (File.Exists(localisation))
                {
                    File.Delete(localisation);
                }
                sw = new StreamWriter(localisation, false, Encoding.Default);
                // Doubled quotes inside the verbatim string write literal quote characters, so the
                // line reads CREATE TABLE "T_DQP_PBQP" (.
                sw.WriteLine(@"CREATE TABLE ""T_DQP_PBQP"" (");
                sw.WriteLine(@"""cd_type""  long(4) NULL,");
                sw.WriteLine(@"""tx_modif"" long(4) NULL,");
                sw.WriteLine(@"""nb_modif""  double NULL,");
                sw.WriteLine(@"""cd_origine"" char(1) NULL,");
                sw.WriteLine(@"""cd_motif""  long(4) NULL,");
            }
            catch
            {
                throw;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                    sw.Dispose();
                }

            }
        }

        /// <summary>
        /// Overwrites the file at the path built from Chemin with a fixed seven-line header for the
        /// double import.
        /// </summary>
        private void CreationEnteteTexteDouble(String Chemin)
        {
            String localisation = Chemin + "";
            //Entete du fichier
            StreamWriter sw = null;
            try
            {
                if (File.Exists(localisation))
                {
                    File.Delete(localisation);
                }
                sw = new StreamWriter(localisation, false, Encoding.Default);
                sw.WriteLine("");
                sw.WriteLine("");
                sw.WriteLine("");
                sw.WriteLine("");
                sw.WriteLine("");
                sw.WriteLine("");
                sw.WriteLine("");
            }
            catch
            {
                throw;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                    sw.Dispose();
                }
            }
        }

        /// <summary>
        /// Both the XML chunk file and the arrivee.dur header are written before ImporterFichier,
        /// which receives their names. The method returns false on any exception instead of
        /// throwing.
        /// </summary>
        private Boolean RemplirFicherTexte(int NumAnct, string SGBD, string FichierDonnees)
        {
            try
            {
               //Entete du fichier.
                GeneriqueCreationEnteteXML(NumAnct, FichierDonnees);
                CreationEnteteTexte(FichierDonnees);
                //Import du fichier dans l'ordre indiqué par le format du fichier.
                AccesBD oAccesBD = new AccesBD(SGBD);
                oAccesBD.ImporterFichier(FichierDonnees + @"\T_DQP_PBQP_Anct.xml", @"\arrivee.dur", 1);
                if (!oAccesBD.TableExists("T_DQP_PBQP"))
                    oAccesBD.doREQ_ACT(@"DROP TABLE T_DQP_PBQP;");
                // ABS makes a stored ANCT_NUM of -3 match NumAnct 3; the result of doREQ_ACT is
                // not used.
                oAccesBD.doREQ_ACT(string.Format(@"SELECT * FROM T_DQP_PBQP WHERE (ABS(ACTIVITE.ANCT_NUM) = {0} ); ", NumAnct));
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {

                // Runs on both success and failure, so the chunk file is removed after every call;
                // arrivee.dur is not deleted here.
                if (File.Exists(FichierDonnees + @"\T_DQP_PBQP_Anct.xml")) File.Delete(FichierDonnees + @"\T_DQP_PBQP_Anct.xml");
                if (File.Exists(FichierDonnees + @"\arrivee.txt")) File.Delete(FichierDonnees + @"\arrivee.txt");
            }
        }

        /// <summary>
        /// Opens the output file first and keeps it open through the import and the queries, so
        /// every row read at the end goes into that same file. Returns false on any exception; the
        /// finally block closes the reader, writer and connection and deletes temporary files.
        /// </summary>
        private Boolean RemplirFicherTexteDouble(int NumAnct, string SGBD, string FichierDonnees)
        {
            OleDbConnection cnn = null;
            OleDbCommand cmd = null;
            StreamWriter sw = null;
            OleDbDataReader dr = null;
            AccesBD oAccesBD = new AccesBD(SGBD);
            try
            {
                //préparation du répertoire et du fichier de sortie
                if (!Directory.Exists(FichierDonnees + ""))
                {
                    Directory.CreateDirectory(FichierDonnees + "");
                }
                if (File.Exists(FichierDonnees + "" + ConfigurationSettings.AppSettings[""]))
                {
                    File.Delete(FichierDonnees + "" + ConfigurationSettings.AppSettings[""]);
                }
                sw = new StreamWriter(FichierDonnees + "" + ConfigurationSettings.AppSettings[""], false, Encoding.Default);
                sw.WriteLine("");

                //Entete du fichier.
                GeneriqueCreationEnteteXMLDouble(NumAnct, FichierDonnees);
                CreationEnteteTexteDouble(FichierDonnees);
                //Import du fichier puis préparation des tables.
                oAccesBD.ImporterFichier(FichierDonnees + "", "", 1);
                if (!oAccesBD.TableExists(""))
                    oAccesBD.doREQ_ACT("");
                if (oAccesBD.TableExists(""))
                    oAccesBD.doREQ_ACT("");
                oAccesBD.doREQ_ACT("");
                oAccesBD.doREQ_ACT("");
                oAccesBD.doREQ_ACT(string.Format("", NumAnct));

                //écriture des lignes lues dans le fichier de sortie
                cnn = new OleDbConnection(SGBD);
                cnn.Open();
                cmd = new OleDbCommand();
                cmd.Connection = cnn;
                cmd.CommandText = string.Format("");
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    sw.WriteLine("", dr[""], dr[""]);
                }
                // Returning inside try still runs finally, so the writer is flushed and closed
                // before the caller sees true.
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                if (sw != null)
                {
                    sw.Close();
                    sw.Dispose();
                }
                if (cnn != null)
                {
                    cnn.Close();
                    cnn.Dispose();
                }
                if (cmd != null)
                    cmd.Dispose();
                if (File.Exists(FichierDonnees + "")) File.Delete(FichierDonnees + "");
                if (File.Exists(FichierDonnees + "")) File.Delete(FichierDonnees + "");
            }
        }
        #endregion

        #region PROCEDURE
        /// <summary>
        /// Returns the RecoptionDonnees code when it is nonzero, 5 for an ANCT number outside 1–4,
        /// 6 and 7, 9 when a file-based import fails, and otherwise 0. Exceptions from CalculsBAs
        /// propagate after the finally block releases the connection.
        /// </summary>
        public Int32 ProcessImportBatch(String SGBD, string FluxGenerique, string FichierDonnees, string FluxComplementaire, string FluxSpecifique, String AnctypEtab, string AntTypeDestinataire, Boolean TypeFichierDUR, Boolean IntegrationFichierBDLink, Boolean IntegrationFichierBDMGD, int DroitsIntegration, int IntegrationBDLink, int IntegrationBDMGD, int Rapprochement, int MAJ_BDD)
        {
            int intResult;
            AccesBD oAccesBD = new AccesBD(SGBD);
            // A nonzero code returns before any connection is opened here, so later steps never
            // see a partly loaded table.
            intResult = RecoptionDonnees(FluxGenerique, FluxSpecifique, SGBD, FichierDonnees);
            if (intResult != 0)
            {
                return intResult;
            }

            System.Data.OleDb.OleDbConnection cnn = new System.Data.OleDb.OleDbConnection(SGBD);
            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
            System.Data.OleDb.OleDbDataReader dr = null;
            try
            {
                cnn.Open();
                cmd.Connection = cnn;
                cmd.CommandText = @"SELECT DISTINCT ANCT_NUM FROM SEJOUR";
                dr = cmd.ExecuteReader();
                //Recherche des ANCTs présents.
                oAccesBD.doREQ_ACT("BEGIN TRANSACTION");
                while (dr.Read())
                {
                    int NumeroAnct = System.Convert.ToInt32(dr["ANCT_NUM"]);
                    // The switch uses the raw stored value while the SQL elsewhere applies ABS, so
                    // an ANCT_NUM of -3 or 0 falls to the default branch and returns 5 at once.
                    switch (NumeroAnct)
                    {
                        case (1):
                        case (2):
                        case (3):
                        case (7):
                            if (!RemplirFicherTexte(System.Convert.ToInt32(dr["ANCT_NUM"]), SGBD, FichierDonnees))
                            {
                                return 9;
                            }
                            break;
                        case (6):
                            if (!RemplirFicherTexteDouble(System.Convert.ToInt32(dr["ANCT_NUM"]), SGBD, FichierDonnees))
                            {
                                return 9;
                            }
                            break;
                        case (4):
                            string NumAnct = dr["ANCT_NUM"].ToString();
                            // Adds one row per ANCT 4. If 25 SEJOUR rows have SEJD_INI = 1 and
                            // ABS(ANCT_NUM) = 4, the row is
                            // (10,1,25,'F',4,0,0,'Y',0,0,25,0,0,0,0,0,'COE',1); the count also
                            // fills the eleventh column, tx_etab_public.
                            oAccesBD.doREQ_ACT(@"INSERT INTO T_DQP_PBQP (cd_type, tx_modif, nb_modif, cd_origine, cd_motif, as_aier, tx_an_ctrl, as_dans_rum, duree_quatevia, duree_aph, tx_etab_public, cd_statut, duree_ch, tx_ume, tx_medic_disp, tx_vigilance, cd_erreur, tx_ghs) SELECT 10, 1, (SELECT COUNT(NOSEJ_NUM) FROM SEJOUR WHERE (SEJOUR.SEJD_INI = 1) AND (ABS(SEJOUR.ANCT_NUM) = " + NumAnct + @" )), 'F', 4, 0, 0, 'Y', 0, 0,(SELECT COUNT(NOSEJ_NUM) FROM SEJOUR WHERE (SEJOUR.SEJD_INI = 1) AND (ABS(SEJOUR.ANCT_NUM) = " + NumAnct + @" )),0,0,0,0,0, 'COE', 1");
                            break;
                        default:
                            return 5;
                    }
                }
                //fermerture des connections aux fichiers nettoyage des objets
                dr.Close();
                oAccesBD.doREQ_ACT("COMMIT WORK");

                // Repeats the '2_%' removal from RecoptionDonnees so that rows added by the
                // per-ANCT steps are filtered the same way.
                oAccesBD.doREQ_ACT(@"DELETE FROM T_DQP_PBQP WHERE cd_erreur LIKE '2_%'");
                //calcul du GHS pour les mouvements qui en ont besoins
                oAccesBD.doREQ_ACT(@"UPDATE T_DQP_PBQP SET tx_ghs = ( SELECT MAX(script) FROM T_T_GRO_SEJOUR WHERE ( SEJOUR.NOSEJ_NUM = T_T_GRO_SEJOUR.NOSEJ_NUM ) ) WHERE (cd_type = 1)");
                //suppression des lignes sans GHS calculé
                oAccesBD.doREQ_ACT(@"DELETE FROM T_DQP_PBQP WHERE tx_ghs = '0'");
                oAccesBD.doREQ_ACT("");
                // The second call runs after the first has finished its inserts, so its cd_type 15
                // query also reads the rows the first call added.
                CalculsBAs(SGBD, "");
                CalculsBAs(SGBD, "");
            }
            finally
            {
                // Also runs on the early returns of 5 and 9 and on exceptions, so the reader and
                // connection are always closed.
                if (dr != null)
                    dr.Close();
                cmd.Dispose();
                cnn.Close();
                cnn.Dispose();
            }
            // intResult still holds the 0 returned by RecoptionDonnees, because every other
            // outcome has already returned.
            return intResult;
        }
        #endregion
    }

}
