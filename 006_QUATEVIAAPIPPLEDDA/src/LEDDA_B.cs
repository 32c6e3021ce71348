using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data.OleDb;
using System.Runtime.InteropServices;

namespace QUATEVIA.API.PP.LEDDA
{
    /// <summary> Classe de traitements des fichiers RSS </summary>
    /// <remarks> 
    /// On va chercher les informations spécifiques aux fichiers RSS dans un fichier LEDDA
    /// pour les intégrer dans l'export final 
    /// </remarks>
    public class LEDDA_B : LEDDA_Engine
    {
        [DllImport("echsecur.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int extract_ficsec(string RefImportFile, string FileNameIn, string DirectoryOut);

        /// <summary> Variable static donnant accès au LeddaEngine A </summary>
        private static LEDDA_A lmA = null;
        private string sFileToProcess;

        /// <summary> Constructeur </summary>
        public LEDDA_B()
        {
            this.sFileToProcess = string.Empty;
            // lmA is static, so it is shared by all instances and loaded only by the first
            // constructor that finds it null. Setting Statemod_a replaces it for every instance.
            if (lmA == null) Initialiser_LEDDA_A();
        }

        /// <summary> Propriété du fichier LEDDA à traiter </summary>
        public string FileToProcess
        {
            set { this.sFileToProcess = value; }
            get { return this.sFileToProcess; }
        }

        /// <summary> Propriété retournant le LeddaEngine A de façon statique </summary>
        public LEDDA_A Statemod_a
        {
            set { lmA = value; }
            get { return lmA; }
        }

        /// <summary>Initialisation du LeddaEngine A</summary>
        private void Initialiser_LEDDA_A()
        {
            const string DEFAULT_EXTRACT_SETTING_FILE_PATH = @"PP_Export_Obj.dat";
            const string TRANSIENT_EXTRACT_SETTING_FILE_PATH = @"PP_Export.dll.config";
            string outputPath = this.WksDirName + DEFAULT_EXTRACT_SETTING_FILE_PATH;
            StreamReader readerF = null;
            StreamWriter wrtF = null;
            try
            {
                string extractSettingFilePath = this.WksDirName + TRANSIENT_EXTRACT_SETTING_FILE_PATH;
                if (File.Exists(extractSettingFilePath))
                {
                    // Any leftover plain file from an earlier run is removed before the new one is
                    // written.
                    DeleteIfExistsFile(outputPath);
                    readerF = new StreamReader(extractSettingFilePath, Encoding.Default);
                    string raw = readerF.ReadToEnd();
                    readerF.Close();
                    wrtF = new StreamWriter(outputPath, false, Encoding.Default);
                    wrtF.WriteLine(QUATEVIA.API.PP.MCO.LEDDA.UTILS.CryptoQuatevia.DecipherString("MCO", raw));
                    wrtF.Close();
                    // The deciphered settings exist on disk only between these lines. The finally
                    // block deletes the temporary file whether or not deserialization succeeds. If
                    // the config file is absent, lmA stays null.
                    lmA = (LEDDA_A)OutilsSerialisation.Deserialisation(outputPath);
                }
            }
            catch (Exception e) { throw e; }
            finally
            {
                if (readerF != null) readerF.Close();
                if (wrtF != null) wrtF.Close();
                DeleteIfExistsFile(outputPath);
            }
        }

        /// <summary>
        /// Création du fichier d'activité isolé grâce au logiciel externe
        /// </summary>
        private int CreateActiviteAssoRSS(string file_in, string dir_out)
        {
            try
            {
                // An empty reference string is passed to the native extractor, and a return of 0
                // is read as success.
                return extract_ficsec("", file_in, dir_out);
            }
            catch (Exception e)
            {
                throw (e);
            }
        }

        /// <summary>
        /// Vérifier le résultat de l'extraction du fichier d'activité 
        /// </summary>
        private void CheckFile()
        {
            StreamReader InF = null;
            try
            {
                // Chemin du fichier à checker
                string sFicsecFile = this.WksDirName + "FicSec.srv";

                // Suppression du répertoire de travail
                this.DeleteDirContent(this.WksDirName);

                // Extraction du fichier grâce au programme externe
                if (this.CreateActiviteAssoRSS(this.FileToProcess, this.WksDirName) != 0)
                    throw new LEDDA_Engine.DatimException("Fichier illisible - Arrêt du traitement");

                // Si le fichier n'existe pas : On sort avec une exception
                if (!File.Exists(sFicsecFile))
                    throw new FileNotFoundException("Fichier inexistant", sFicsecFile);

                // Ouverture du fichier à checker
                InF = new StreamReader(sFicsecFile, Encoding.Default);
                string sLine = InF.ReadLine();
                InF.Close();

                if (sLine == null) throw new LEDDA_Engine.DatimException("Fichier incorrect - Arrêt du traitement");
                // Lines shorter than 39 characters are rejected before the comparison, and a
                // missing first line (an empty file) is rejected just above.
                if (sLine.Length < 39) throw new LEDDA_Engine.DatimException("Fichier incorrect - Arrêt du traitement");
                // The header line must match one of the two allowed headers exactly and
                // case-sensitively, with no trimming. Any other sender header stops processing
                // before anything is imported.
                if ((string.Compare(lmA.Entete, sLine, false) != 0) && (string.Compare(lmA.EnteteNoEncoding, sLine, false) != 0)) throw new LEDDA_Engine.DatimException("L'établissement n'est pas autorisé à envoyer ce type de fichiers." + Environment.NewLine + "Vérrouillage par l'ARH.");
            }
            catch (Exception e) { throw e; }
            finally
            {
                // Suppression du répertoire de travail
                this.DeleteDirContent(this.WksDirName);
                // Fermeture du fichier
                if (InF != null) InF.Close();
            }
        }

        /// <summary>
        /// Création du fichier pour l'import en base de donnée
        /// </summary>
        private void CreateDefFileToImport()
        {
            StreamWriter OutF = null;
            try
            {
                // This file holds the column layout used for the import. The order and widths here
                // must follow the record layout of the extracted file. It is deleted in
                // ImportToDB's finally block.
                OutF = new StreamWriter(this.WksDirName + "tmp2RSS.mdb", false, Encoding.Default);
                OutF.WriteLine("NUMSEQECH nvarchar(14),");
                OutF.WriteLine("ENTETE nvarchar(1),");
                OutF.WriteLine("FINESS nvarchar(9),");
                OutF.WriteLine("NUMRSS nvarchar(10),");
                OutF.WriteLine("RESERVE nvarchar(20),");
                OutF.WriteLine("RESERVE2 nvarchar(4),");
                OutF.WriteLine("INTACT nvarchar(2),");
                OutF.WriteLine("EFFACT nvarchar(3),");
                OutF.WriteLine("EFFECH nvarchar(3),");
                OutF.WriteLine("DATEDEB nvarchar(8),");
                OutF.WriteLine("DATEFIN nvarchar(8),");
                OutF.WriteLine("DATA nvarchar(3168),");
                OutF.WriteLine("CPT nvarchar(2),");
                OutF.WriteLine("TYPRSS nvarchar(3),");
                OutF.WriteLine("NUMLIGNE nvarchar(10))");
                OutF.Close();
            }
            catch (Exception e) { throw e; }
            finally
            {
                if (OutF != null) OutF.Close();
            }
        }

        /// <summary>
        /// Importation en base de donnée
        /// </summary>
        private void ImportToDB()
        {
            string defFilePath = this.WksDirName + "tmp2RSS.mdb";

            try
            {
                // Création du fichier contenant la définition de la table à importer
                this.CreateDefFileToImport();

                // Instance de la classe en charge de l'accès à la base de données
                QUATEVIA.API.PP.UTILS.BD.BDLib bdll = new QUATEVIA.API.PP.UTILS.BD.BDLib(this.ConnectionString);

                // Réinitialisation des variables
                bdll.doREQ_ACT("DELETE FROM [RSS]");

                // Import du fichier
                bdll.ImporterFichier(this.WksDirName + "FicSec.mdb", "RSS", 1);

                // On vérifie que la table a bien été crée
                if (!bdll.TableExists("RSS"))
                    throw new Exception("Echec de la création de la table RSS en base");
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Suppression du fichier contenant la définition de la table à créer
                this.DeleteIfExistsFile(defFilePath);
            }
        }

        private void PreTraitement()
        {
            StreamReader InF = null;
            StreamWriter OutF = null;
            try
            {
                // Chemin du fichier à checker
                string sFicsecFile = this.WksDirName + "FicSec.srv";
                string sFicsecCreated = this.WksDirName + "FicSec.mdb";

                // Suppression du répertoire de travail
                this.DeleteDirContent(this.WksDirName);

                // Extraction du fichier grâce au programme externe
                if (this.CreateActiviteAssoRSS(this.FileToProcess, this.WksDirName) != 0)
                    throw new LEDDA_Engine.DatimException("Fichier illisible - Arrêt du traitement");

                // Si le fichier n'existe pas : On sort avec une exception
                if (!File.Exists(sFicsecFile))
                    throw new FileNotFoundException("Fichier inexistant", sFicsecFile);

                // Ouverture du fichier à checker
                InF = new StreamReader(sFicsecFile, Encoding.Default);
                // FicSec.mdb holds the records without the header and is the file imported into
                // the RSS table.
                OutF = new StreamWriter(sFicsecCreated, false, Encoding.Default);
                string sLine = InF.ReadLine();
                // The first line of FicSec.srv is the header already validated in CheckFile, so it
                // is read and discarded here and only the records after it go into FicSec.mdb for
                // import.
                while ((sLine = InF.ReadLine()) != null)
                {
                    OutF.WriteLine(sLine);
                }
                OutF.Close();
                InF.Close();

                // The import must happen before the finally block clears the work directory,
                // because FicSec.mdb lives there.
                this.ImportToDB();
            }
            catch (Exception e) { throw e; }
            finally
            {
                // Suppression du répertoire de travail
                this.DeleteDirContent(this.WksDirName);
                // Fermeture du fichier
                if (InF != null) InF.Close();
                if (OutF != null) OutF.Close();
            }
        }

        /// <summary>
        /// Création du fichier de sortie
        /// </summary>
        private void ProduceFile()
        {
            OleDbConnection cnn = null;
            OleDbCommand cmd = null;
            OleDbDataReader dtr = null;
            try
            {
                cnn = new OleDbConnection(lmA.ConnectionString);
                cmd = new OleDbCommand();
                cnn.Open();
                cmd.Connection = cnn;

                #region Requete des informations provenant du base access des FICSEC pour les RSS

                // The ordering here is not relied on for the output, which is sorted again after
                // the join.
                cmd.CommandText = "SELECT [NUMSEQECH],[FINESS],[NUMLIGNE],[CPT] AS [CPTSEQUENCE],[INTACT],[EFFACT],[EFFECH],[DATEDEB],[DATEFIN],[DATA],[NUMRSS] FROM [RSS] ORDER BY [NUMSEQECH] ASC,[NUMLIGNE] ASC";
                dtr = cmd.ExecuteReader();

                List<RssDefinition> lst_data_RSS_DEF = dtr.AsEnumerable().ToList();

                // Liste distincte des numeros de rss pour la recherche croisée
                List<string> lst_numRSS = lst_data_RSS_DEF.Select(o => o.NUMRSS).Distinct().ToList();

                #endregion

                using (StreamReader sr = new StreamReader(lmA.RssFile, Encoding.Default))
                {
                    #region Suite des informations à récupérer sur les RSS en fonction de l'export
                    // Only export lines whose stay number is in lst_numRSS are kept, so the file
                    // is filtered during reading instead of being fully joined.
                    List<RssItem> lst_data_RSS = sr.AsEnumerable(lst_numRSS).ToList();
                    #endregion

                    #region Jointure export fichiers assos activité et export fichiers export des RSS
                    var innerJoin =
                        from RSS_DEF in lst_data_RSS_DEF
                        join data in lst_data_RSS on RSS_DEF.NUMRSS.Trim() equals data.NumRSS.Trim()
                        select new
                        {
                            NUMSEQECH = RSS_DEF.NUMSEQECH,
                            FINESS = RSS_DEF.FINESS,
                            NUMLIGNE = data.Counter,
                            CPT = RSS_DEF.BillingCode,
                            INTACT = RSS_DEF.INTACT,
                            EFFACT = RSS_DEF.EFFACT,
                            EFFECH = RSS_DEF.EFFECH,
                            DATEDEB = RSS_DEF.DATEDEB,
                            DATEFIN = RSS_DEF.DATEFIN,
                            DATA = data.Data
                        };
                    #endregion

                    #region Ecriture finale dans le fichier de sortie
                    using (StreamWriter sw = new StreamWriter(this.WksDirName + "Importv3.out", false, Encoding.Default))
                    {
                        // Distinct compares every field of the anonymous type by value, so only
                        // fully identical joined rows collapse into one. Rows are then ordered by
                        // sequence number, then by line counter.
                        foreach (var o in innerJoin.Distinct().OrderBy(o => o.NUMSEQECH).ThenBy(o => o.NUMLIGNE))
                        {
                            sw.WriteLine(
                            "{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}",
                            o.NUMSEQECH.ToString().PadLeft(7, '0'),
                            o.FINESS.ToString().PadLeft(9, '0'),
                            o.NUMLIGNE.ToString().PadLeft(10, '0'),
                            o.CPT.ToString(),
                            o.INTACT.ToString().Replace("\"", "").Replace("'", "").Replace("\\", "").Replace("/", "").Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' ').Replace('|', ' '),
                            o.EFFACT.ToString(),
                            o.EFFECH.ToString(),
                            o.DATEDEB.ToString().PadLeft(8, '0'),
                            o.DATEFIN.ToString().PadLeft(8, '0'),
                            o.DATA
                            );
                        }
                    }
                    #endregion
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Cleanup runs on success and on failure, so the database connection is always
                // closed.
                if (cnn != null) { cnn.Close(); cnn.Dispose(); }
                if (cmd != null) cmd.Dispose();
                if (dtr != null) { dtr.Close(); dtr.Dispose(); }
            }
        }

        /// <summary>
        /// Produire le fichier d'activité pour le STATEMOD
        /// </summary>
        private void ProduireSortie()
        {

            StreamReader InF = null;
            StreamWriter OutF = null;
            StreamWriter OutF2 = null;
            StreamReader InF2 = null;
            string inFile = string.Empty;
            try
            {
                // Suppression des fichiers du répertoire de travail
                this.DeleteDirContent(this.WksDirName);

                // Répertoire ou sera crée les exports
                string exportPath = lmA.ExportDirectory + @"CODE_EFFECTIF.txt";
                string IntF = this.WksDirName + "IntF.srv";
                string extFSecFile = this.WksDirName + @"EXTF_SEC.txt";
                string oSortie = this.WksDirName + "Importv3.out";

                // Production du fichier de sortie à partir de la base de données
                this.ProduceFile();

                // Fichier en lecture, contenant tout les fichiers d'activités 
                OutF = new StreamWriter(IntF, false, Encoding.Default);
                InF = new StreamReader(oSortie, Encoding.Default);
                // Ecriture de l'entete du fichier Output
                OutF.WriteLine(lmA.Entete);

                string sLine = string.Empty;
                // Lecture du fichier SortieFinal
                while ((sLine = InF.ReadLine()) != null)
                {
                    OutF.WriteLine(sLine);
                }
                InF.Close();
                OutF.Close();

                if (lmA.Annee >= 2013)
                {
                    // Load_FE is called before the Emetteurs folder is read, since that folder is
                    // in the work directory that was just cleared.
                    lmA.Load_FE();
                    //  Correction suite a validation recette métier
                    bool bBreakParsBateau = lmA.SignRef != "2C" && lmA.Annee >= 2015;
                    // Lecture du fichier du planet pour constuire le VRAI fichier IntF
                    using (StreamReader emetteurFichier = new StreamReader(Directory.GetFiles(this.WksDirName + @"Emetteurs\", bBreakParsBateau ? "CODE_EFFECTIF.txt" : "*")[0], Encoding.Default))
                    {
                        string sLign = "";
                        using (StreamWriter sw = new StreamWriter(this.WksDirName + @"Planet.txt", false, Encoding.Default))
                        {
                            while ((sLign = emetteurFichier.ReadLine()) != null)
                            {
                                // Each sender line is cut at fixed positions: 4 chars at 26, 9 at
                                // 17, 3 at 30, 11 at 34 and 1 at 33. A line shorter than 45
                                // characters makes Substring throw and aborts the whole output.
                                sw.WriteLine("{0}|{1}|{2}|{3}|{4}", sLign.Substring(26, 4), sLign.Substring(17, 9), sLign.Substring(30, 3), sLign.Substring(34, 11), sLign.Substring(33, 1));
                            }
                        }
                    }
                }

                // Lecture du fichier Planet
                inFile = lmA.IumFile;
                // From 2013 onward, the Planet.txt built above replaces IumFile as the sender
                // data. Before 2013 IumFile is copied unchanged.
                if (lmA.Annee >= 2013)
                {
                    inFile = this.WksDirName + @"Planet.txt";
                }
                InF2 = new StreamReader(inFile, Encoding.Default);
                string sLine2 = InF2.ReadToEnd();
                OutF2 = new StreamWriter(extFSecFile, false, Encoding.Default);
                OutF2.Write(sLine2);
                OutF2.Close();
                InF2.Close();

                OutF2 = null;
                InF2 = null;

                int i = 0;
                // GenFicSec receives the two input paths as one string separated by a newline: the
                // activity file first, then the sender file. Any non-zero return is treated as
                // failure.
                i = LEDDA_Engine.GenFicSec(exportPath, IntF + Environment.NewLine + extFSecFile);

                if (i != 0)
                {
                    new Quatevia.LEDDA.Common.LeddaException(@"Code d'erreur V3 : कििि: " + i);
                    throw new LEDDA_Engine.DatimException(@"::RSS via v3 -> fichier activité impossible à produire");
                }
            }
            catch (Exception e) { throw e; }
            finally
            {
                if (InF != null) InF.Close();
                if (OutF != null) OutF.Close();
                if (InF2 != null) InF2.Close();
                if (OutF2 != null) OutF2.Close();
            }
        }

        /// <summary>
        /// Récupérer les activité RSS provenant de la base de données
        /// </summary>
        /// <returns>liste liste data ligne/ligne</returns>
        public List<List<string>> RecupererActiviteRSS()
        {
            OleDbConnection cnn = null;
            OleDbCommand cmd = null;
            OleDbDataReader dataReader_rss = null;
            List<List<string>> _data_RSS_DEF = null;

            try
            {
                cnn = new OleDbConnection(this.ConnectionString);
                cnn.Open();
                cmd = new OleDbCommand();
                cmd.Connection = cnn;

                #region Requete des informations provenant de l'export du generateur de fichier d'activité
                cmd.CommandText = "SELECT * FROM RSS ORDER BY [NUMSEQECH],[NUMLIGNE]";
                dataReader_rss = cmd.ExecuteReader();
                _data_RSS_DEF = new List<List<string>>();
                while (dataReader_rss.Read())
                {
                    List<string> _lst = new List<string>();
                    for (int i = 0; i < dataReader_rss.FieldCount; i++)
                    {
                        _lst.Add(dataReader_rss.GetValue(i).ToString());
                    }
                    _data_RSS_DEF.Add(_lst);
                }
                #endregion
                dataReader_rss.Close();
                cmd.Dispose();
                cnn.Close();
            }
            catch (Exception e) { throw e; }
            finally
            {
                if (dataReader_rss != null) dataReader_rss.Close();
                if (cnn != null) cnn.Close();
            }
            // Any exception is rethrown, so when this method returns, the list is never null. It
            // is empty if the table has no rows, and each row holds every column converted to a
            // string.
            return _data_RSS_DEF;
        }

        /// <summary>
        /// Méthode en charge du traitement des fichiers RSS
        /// </summary>
        public void Process()
        {
            // Suppression du répertoire de travail
            this.DeleteDirContent(this.WksDirName);
            // FileToProcess must point to an existing file. Otherwise nothing is created and the
            // work directory is cleared again in the finally block.
            try
            {
                // Si le fichier n'existe pas : On sort avec une exception
                if (!File.Exists(FileToProcess))
                    throw new FileNotFoundException("Fichier inexistant", FileToProcess);

                // On commence par créer la base
                this.CreateDB();
                // Vérification et lecture de l'entête du fichier envoyé.
                this.CheckFile();
                // These settings are copied from lmA only after the header check has passed and
                // before PreTraitement uses them.
                this.TraFile = lmA.TraFile;
                this.InstallDir = lmA.InstallDir;
                // Effectuer le traitement avec le progiciel pour transformer le fichier et produire le fichier d'activité correspondant
                this.PreTraitement();
                // Production des fichiers d'extraction depuis la base de données
                this.ProduireSortie();
            }
            catch (Exception e) { throw e; }
            finally
            {
                // Suppression du répertoire de travail
                this.DeleteDirContent(this.WksDirName);
            }
        }

    }
}
