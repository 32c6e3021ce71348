/*
 * Holds the identity values and input file paths of one delivery, builds a working database with
 * ADOX in the user's roaming application-data folder, loads fixed-format input files into it, and
 * signs the input files with a hash. CreateDB must run before ImportFile, Load_TRA or Load_STA,
 * because they open the database through ConnectionString, which only CreateDB sets. Loading goes
 * through a native converter that writes a CSV work file into WksDirName; BDLib then imports that
 * file into a table. The signature is built by CalculVersion: each file gets an MD5 hash written
 * as 32 base-32 characters, and the list of those hashes is hashed again. Entete, EnteteNoEncoding
 * and FE_Info format these values into text, and each read of the two header properties hashes the
 * files again.
 */
using System;
using System.Configuration;
using System.Runtime.InteropServices;
using QUATEVIA.API.PP.UTILS.BD;
using System.Text;
using ADOX;
using System.IO;
using System.CodeDom.Compiler;
using System.Security.Cryptography;

namespace QUATEVIA.API.PP.LEDDA
{
    [Serializable()]
    public class LEDDA_Engine
    {
        /// <summary>
        /// Path settable by the caller through FE_FileName; no method here reads it.
        /// </summary>
        private string feFileName = string.Empty;
        private string dbConnectionString = string.Empty;
        private string savDirName = string.Empty;
        private string nomArchive = string.Empty;
        /// <summary>
        /// Signature cache, filled each time FilesUsed4ctlSignNoEncoding is read, from the
        /// unencoded ium path rather than iumfile.
        /// </summary>
        private string signFilesNoEncoding;
        private string installDir = string.Empty;
        protected string rsafile = string.Empty;
        protected string trafile = string.Empty;
        protected string stafile;
        protected string iumfile = string.Empty;
        protected string rssfile = string.Empty;
        protected string fichieriumNoEncoding;
        private string exportDirectory = string.Empty;
        /// <summary>
        /// Signature cache that FilesUsedForCtlSign rebuilds on every read; it has no meaning until
        /// that getter runs.
        /// </summary>
        private string signFiles = string.Empty;
        /// <summary>
        /// Working directory for converter output, fixed once in the constructor.
        /// </summary>
        private string wksDirName;
        /// <summary>
        /// Thirty-two symbols, digits then A to V, indexed by the value 0 to 31 of one 5-bit group
        /// in BinaryToBase32.
        /// </summary>
        private char[] base32Chars = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V' };
        protected string signref;
        protected string signdata;
        protected string nofiness;
        /// <summary>
        /// Annee and Periode feed the header, the period codes and DateFinPeriode; Periode is
        /// expected in 0..12 by those methods.
        /// </summary>
        protected int annee;
        protected int periode;
        protected bool ssr;
        protected bool longsej;
        protected bool psy;
        /// <summary>
        /// Statut and typetab are shown through GetStatutLibelle and GetTypeEtabLibelle, which give
        /// a default label for unknown codes.
        /// </summary>
        protected int statut;
        protected int typetab;
        protected string nomtypetab;
        private string cheminDsModuleA;
        private string cheminDsModuleB;
        private string cleActive;
        private string nomArchiveOut;

        /// <summary>
        /// Native converter used by ConvertFile, with the cdecl convention; ImportFile treats any
        /// non-zero return as failure.
        /// </summary>
        [DllImport("any2csv.dll", EntryPoint = "any2csv", CallingConvention = CallingConvention.Cdecl)]
        private extern static int Any2Csv(string p0, string p1, string p2, string p3);

        /// <summary>
        /// Native routine called only through GenFicSec, with the stdcall convention, which passes
        /// a fixed first argument.
        /// </summary>
        [DllImport("echsecur.dll", EntryPoint = "creer_ficsec", CallingConvention = CallingConvention.StdCall)]
        public extern static int creer_ficsec(string sSigProduit, string sFicEch, string sLstFic);

        public LEDDA_Engine()
        {
            // Joined by plain concatenation with no Path.Combine, so any separator has to come
            // from the configured setting.
            wksDirName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + ConfigurationManager.AppSettings[StringLookup.Texts.S6JTC1MJA(0)];
        }


        public string CheminDsModuleA
        {
            get
            {
                return cheminDsModuleA;
            }
            set
            {
                cheminDsModuleA = value;
            }
        }

        public string CheminDsModuleB
        {
            get
            {
                return cheminDsModuleB;
            }
            set
            {
                cheminDsModuleB = value;
            }
        }

        public string ExportDirectory
        {
            get
            {
                return exportDirectory;
            }
            set
            {
                exportDirectory = value;
            }
        }

        /// <summary>
        /// Each read rehashes the rss, tra, ium and sta files through CalcSignFiles2Proc, so it
        /// costs file I/O and throws if any of the four paths is null or missing.
        /// </summary>
        public string FilesUsedForCtlSign
        {
            get
            {
                CalcSignFiles2Proc();
                return signFiles;
            }
        }

        /// <summary>
        /// Same as FilesUsedForCtlSign, but the third file is fichieriumNoEncoding instead of
        /// iumfile.
        /// </summary>
        public string FilesUsed4ctlSignNoEncoding
        {
            get
            {
                CalcSignFiles2ProcNoEncoding(rssfile, trafile, fichieriumNoEncoding, stafile);
                return signFilesNoEncoding;
            }
        }

        public string CleActive
        {
            get
            {
                return cleActive;
            }
            set
            {
                cleActive = value;
            }
        }

        /// <summary>
        /// Format arguments are the period code, year, status, signature and active key; the key is
        /// padded with spaces to 36 characters, a longer key stays as it is, and a null key throws
        /// NullReferenceException.
        /// </summary>
        public string Entete
        {
            get
            {
                return string.Format(StringLookup.Texts.S6JTC1MJA(18), new object[]
				{
					GetPeriodeEntete(),
					Annee,
					Statut,
					FilesUsedForCtlSign,
					CleActive.PadRight(36, ' ')
				});
            }
        }

        /// <summary>
        /// Differs from Entete only in the signature, which here comes from
        /// FilesUsed4ctlSignNoEncoding.
        /// </summary>
        public string EnteteNoEncoding
        {
            get
            {
                return string.Format(StringLookup.Texts.S6JTC1MJA(18), new object[]
				{
					GetPeriodeEntete(),
					Annee,
					Statut,
					FilesUsed4ctlSignNoEncoding,
					CleActive.PadRight(36, ' ')
				});
            }
        }

        public int Statut
        {
            get
            {
                return statut;
            }
        }

        public int TypeEtab
        {
            get
            {
                return typetab;
            }
        }

        public string NomTypEtab
        {
            get
            {
                return nomtypetab;
            }
        }

        public bool PSY
        {
            get
            {
                return psy;
            }
        }

        public bool LongSej
        {
            get
            {
                return longsej;
            }
        }

        public bool SSR
        {
            get
            {
                return ssr;
            }
        }

        public int Periode
        {
            get
            {
                return periode;
            }
        }

        public int Annee
        {
            get
            {
                return annee;
            }
        }

        public string FINESS
        {
            get
            {
                return nofiness;
            }
        }

        public string RsaFileName
        {
            get
            {
                return rsafile;
            }
        }

        public string TraFile
        {
            get
            {
                return trafile;
            }
            set
            {
                trafile = value;
            }
        }

        public string StaFile
        {
            get
            {
                return stafile;
            }
            set
            {
                stafile = value;
            }
        }

        public string RssFile
        {
            get
            {
                return rssfile;
            }
        }

        public string FichieriumNoEncoding
        {
            get
            {
                return fichieriumNoEncoding;
            }
        }

        public string IumFile
        {
            get
            {
                return iumfile;
            }
        }

        public string FE_FileName
        {
            get
            {
                return feFileName;
            }
            set
            {
                feFileName = value;
            }
        }

        public string ConnectionString
        {
            get
            {
                return dbConnectionString;
            }
        }

        public string SavDirName
        {
            get
            {
                return savDirName;
            }
            set
            {
                savDirName = value;
            }
        }

        public string SignRef
        {
            get
            {
                return signref;
            }
        }

        public string SignDataArchive
        {
            get
            {
                return signdata;
            }
        }

        public string NomArchive
        {
            get
            {
                return nomArchive;
            }
            set
            {
                nomArchive = value;
            }
        }

        public string NomArchiveOut
        {
            get
            {
                return nomArchiveOut;
            }
            set
            {
                nomArchiveOut = value;
            }
        }

        public string WksDirName
        {
            get
            {
                return wksDirName;
            }
        }

        public string InstallDir
        {
            get
            {
                return installDir;
            }
            set
            {
                installDir = value;
            }
        }

        /// <summary>
        /// Multi-line summary: each boolean is lowercased to "true" or "false", then both words are
        /// swapped through two lookup replacements; status and type pass through their label
        /// helpers, and the last line is signdata.
        /// </summary>
        public string FE_Info
        {
            get
            {
                return StringLookup.Texts.S6JTC1MJA(52) + nofiness + Environment.NewLine + (StringLookup.Texts.S6JTC1MJA(106)) + annee.ToString() + Environment.NewLine + (StringLookup.Texts.S6JTC1MJA(160)) + periode.ToString() + Environment.NewLine + (StringLookup.Texts.S6JTC1MJA(214)) + ssr.ToString().ToLower().Replace(StringLookup.Texts.S6JTC1MJA(268), StringLookup.Texts.S6JTC1MJA(280)).Replace(StringLookup.Texts.S6JTC1MJA(290), StringLookup.Texts.S6JTC1MJA(304)) + Environment.NewLine + (StringLookup.Texts.S6JTC1MJA(314)) + longsej.ToString().ToLower().Replace(StringLookup.Texts.S6JTC1MJA(268), StringLookup.Texts.S6JTC1MJA(280)).Replace(StringLookup.Texts.S6JTC1MJA(290), StringLookup.Texts.S6JTC1MJA(304)) + Environment.NewLine + (StringLookup.Texts.S6JTC1MJA(368)) + psy.ToString().ToLower().Replace(StringLookup.Texts.S6JTC1MJA(268), StringLookup.Texts.S6JTC1MJA(280)).Replace(StringLookup.Texts.S6JTC1MJA(290), StringLookup.Texts.S6JTC1MJA(304)) + Environment.NewLine + (StringLookup.Texts.S6JTC1MJA(422)) + GetStatutLibelle(statut) + Environment.NewLine + (StringLookup.Texts.S6JTC1MJA(476)) + GetTypeEtabLibelle(typetab) + Environment.NewLine + (StringLookup.Texts.S6JTC1MJA(530)) + signdata;
            }
        }

        /// <summary>
        /// Always builds the database file in the same application-data subfolder, so two engines
        /// in one user profile share and overwrite one file.
        /// </summary>
        protected void CreateDB()
        {
            string text = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + StringLookup.Texts.S6JTC1MJA(584);
            string text2 = text + StringLookup.Texts.S6JTC1MJA(616);
            string connectionString = StringLookup.Texts.S6JTC1MJA(640) + text2 + StringLookup.Texts.S6JTC1MJA(734);
            try
            {
                // Any database left from an earlier run is removed first, so creation starts from
                // a new file.
                DeleteIfExistsFile(text2);
                if (!Directory.Exists(text))
                {
                    Directory.CreateDirectory(text);
                }
                // The catalog's Create builds the database file from the connection string and
                // returns its connection object.
                CatalogClass catalog = new CatalogClass();
                object connexion = catalog.Create(connectionString);
                if (connexion == null)
                {
                    throw new Exception(StringLookup.Texts.S6JTC1MJA(786));
                }
                // Create leaves its connection open on the new file: it and the catalog are
                // released here, so DropDB or a later CreateDB can delete the file.
                if (Marshal.IsComObject(connexion))
                {
                    Marshal.FinalReleaseComObject(connexion);
                }
                if (Marshal.IsComObject(catalog))
                {
                    Marshal.FinalReleaseComObject(catalog);
                }
                // Set only after creation succeeds; until then ConnectionString stays empty and
                // any BDLib opened from it has no database.
                dbConnectionString = connectionString;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Periods 0 to 9 become their single digit, for example 7 gives "7"; 10, 11 and 12 each
        /// map to a fixed lookup code; any other value throws DatimException.
        /// </summary>
        private string GetPeriodeCode()
        {
            string result;
            try
            {
                if (Periode >= 0 && Periode <= 9)
                {
                    result = Periode.ToString();
                    return result;
                }
                switch (Periode)
                {
                    case 10:
                        {
                            result = StringLookup.Texts.S6JTC1MJA(858);
                            return result;
                        }
                    case 11:
                        {
                            result = StringLookup.Texts.S6JTC1MJA(864);
                            return result;
                        }
                    case 12:
                        {
                            result = StringLookup.Texts.S6JTC1MJA(870);
                            return result;
                        }
                    default:
                        {
                            string message = StringLookup.Texts.S6JTC1MJA(876) + Periode.ToString();
                            throw new DatimException(message);
                        }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// From 2007 on, periods below 10 get a lookup prefix before the number (period 3 gives
        /// prefix + "3"), and 10 or more are written as they are. A negative period also takes the
        /// prefix branch.
        /// </summary>
        private string GetPeriodeEntete()
        {
            string text = string.Empty;
            if (Annee >= 2007)
            {
                try
                {
                    if (Periode < 10)
                    {
                        text = (StringLookup.Texts.S6JTC1MJA(934)) + Periode.ToString();
                        return text;
                    }
                    text = Periode.ToString();
                    return text;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            // Before 2007 only periods 1 to 4 have a code; any other period returns an empty
            // string without error.
            try
            {
                switch (Periode)
                {
                    case 1:
                        {
                            text = StringLookup.Texts.S6JTC1MJA(940);
                            break;
                        }
                    case 2:
                        {
                            text = StringLookup.Texts.S6JTC1MJA(948);
                            break;
                        }
                    case 3:
                        {
                            text = StringLookup.Texts.S6JTC1MJA(956);
                            break;
                        }
                    case 4:
                        {
                            text = StringLookup.Texts.S6JTC1MJA(964);
                            break;
                        }
                }
            }
            catch (Exception ex2)
            {
                throw ex2;
            }
            return text;
        }

        /// <summary>
        /// Codes 1 and 2 have their own label; every other value gets the same default label that
        /// GetTypeEtabLibelle uses.
        /// </summary>
        private string GetStatutLibelle(int statutValue)
        {
            if (statutValue == 1)
            {
                return StringLookup.Texts.S6JTC1MJA(972);
            }
            if (statutValue == 2)
            {
                return StringLookup.Texts.S6JTC1MJA(988);
            }
            return StringLookup.Texts.S6JTC1MJA(1004);
        }

        /// <summary>
        /// Codes 1 to 6 each map to a label, and anything else falls back to the shared default.
        /// </summary>
        private string GetTypeEtabLibelle(int typeEtabValue)
        {
            if (typeEtabValue == 1)
            {
                return StringLookup.Texts.S6JTC1MJA(1022);
            }
            if (typeEtabValue == 2)
            {
                return StringLookup.Texts.S6JTC1MJA(1032);
            }
            if (typeEtabValue == 3)
            {
                return StringLookup.Texts.S6JTC1MJA(1040);
            }
            if (typeEtabValue == 4)
            {
                return StringLookup.Texts.S6JTC1MJA(1052);
            }
            if (typeEtabValue == 5)
            {
                return StringLookup.Texts.S6JTC1MJA(1064);
            }
            if (typeEtabValue == 6)
            {
                return StringLookup.Texts.S6JTC1MJA(1072);
            }
            return StringLookup.Texts.S6JTC1MJA(1004);
        }

        /// <summary>
        /// Reads the bits left to right by doubling and adding, for example "101" gives 1, then 2,
        /// then 5; an empty string gives 0 and a non-digit character throws FormatException.
        /// </summary>
        private int BinaryToInt(string data)
        {
            int result;
            try
            {
                int num = 0;
                for (int i = 0; i < data.Length; i++)
                {
                    num = Convert.ToInt32(data.Substring(i, 1)) + 2 * num;
                }
                result = num;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Builds the bits by recursion: each level emits val % 2 and calls itself with one less
        /// width, and the top bit is left-padded to the remaining width. Example, val 5 and size
        /// 10: "00000001" + "0" + "1" = "0000000101". PadLeft never truncates, so a value wider
        /// than size gives a longer string.
        /// </summary>
        private string IntToBinary(int val, int size)
        {
            string result;
            try
            {
                if (val / 2 == 0)
                {
                    result = Convert.ToString(val % 2).PadLeft(size, '0');
                }
                else
                {
                    result = IntToBinary(val / 2, size - 1) + Convert.ToString(val % 2);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Rounds the length up to a multiple of 5, left-pads with zeros, then maps each 5-bit
        /// group to a character. Example: "0000000101" splits into "00000" and "00101", giving
        /// "05"; a byte of 255, as "0011111111", gives "7V". An empty input gives an empty string.
        /// </summary>
        private string BinaryToBase32(string bits)
        {
            string result;
            try
            {
                int num = bits.Length;
                string text = string.Empty;
                string data = string.Empty;
                if (num % 5 != 0)
                {
                    num = (num / 5 + 1) * 5;
                }
                data = bits.PadLeft(num, '0');
                for (int i = 0; i < num / 5; i++)
                {
                    text += base32Chars[BinaryToInt(data.Substring(5 * i, 5))].ToString();
                }
                result = text;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Passes the four paths straight to the native converter; if the library cannot be loaded,
        /// the interop exception propagates to the caller.
        /// </summary>
        private int ConvertFile(string sPathEntree, string sPathSortie, string sAlg1files, string sPathUnl)
        {
            int result;
            try
            {
                result = Any2Csv(sPathEntree, sPathSortie, sAlg1files, sPathUnl);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Arguments are the input file, the work-file name created in WksDirName, the target
        /// table, the path handed to the converter as its fourth argument, and the message used if
        /// conversion fails.
        /// </summary>
        private void ImportFile(string sFichierEntree, string sFichierSortie, string sTable, string pathunl, string sLibelleErreur)
        {
            try
            {
                // Clears leftovers from an earlier run, so the import never reads a stale CSV.
                DeleteIfExistsFile(WksDirName + StringLookup.Texts.S6JTC1MJA(1116) + sFichierSortie);
                DeleteIfExistsFile(WksDirName + StringLookup.Texts.S6JTC1MJA(1122));
                BDLib bDLib = new BDLib(ConnectionString);
                // Runs a lookup statement against the upper-cased table name before the new data
                // is imported.
                bDLib.doREQ_ACT(StringLookup.Texts.S6JTC1MJA(1148) + sTable.ToUpper());
                if (ConvertFile(sFichierEntree, sFichierSortie, WksDirName, pathunl) != 0)
                {
                    throw new Exception(sLibelleErreur);
                }
                // After the import, the table is checked to exist under its upper-cased name, and
                // a missing table raises an exception.
                bDLib.ImporterFichier(WksDirName + StringLookup.Texts.S6JTC1MJA(1116) + sFichierSortie, sTable, 1);
                if (!bDLib.TableExists(sTable.ToUpper()))
                {
                    throw new Exception(StringLookup.Texts.S6JTC1MJA(1174) + sTable.ToUpper() + StringLookup.Texts.S6JTC1MJA(1266));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and failure alike, so the work files never outlive one import.
                DeleteIfExistsFile(WksDirName + StringLookup.Texts.S6JTC1MJA(1116) + sFichierSortie);
                DeleteIfExistsFile(WksDirName + StringLookup.Texts.S6JTC1MJA(1122));
            }
        }

        /// <summary>
        /// Removes the same file that CreateDB builds; the folder stays, and an absent file is not
        /// an error.
        /// </summary>
        public void DropDB()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + StringLookup.Texts.S6JTC1MJA(584) + StringLookup.Texts.S6JTC1MJA(616);
            try
            {
                DeleteIfExistsFile(path);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes one hash line per file, in array order, to a UTF-8 temporary file, then hashes
        /// that file. Reordering the files changes the result.
        /// </summary>
        protected string CalculVersion(string[] saLstFic)
        {
            TempFileCollection tempFileCollection = null;
            StreamWriter streamWriter = null;
            string result;
            try
            {
                tempFileCollection = new TempFileCollection();
                // Registered with keepFile false, so Delete removes it, both on the normal path
                // and in the finally block.
                tempFileCollection.AddFile(tempFileCollection.BasePath + StringLookup.Texts.S6JTC1MJA(1272), false);
                streamWriter = new StreamWriter(tempFileCollection.BasePath + StringLookup.Texts.S6JTC1MJA(1272), false, Encoding.UTF8);
                string[] array = saLstFic;
                for (int i = 0; i < array.Length; i++)
                {
                    string sFilePath = array[i];
                    streamWriter.WriteLine(CalculHashFile(sFilePath));
                }
                // Closing the writer before hashing makes sure every line has been written to disk
                // when the file is read back.
                streamWriter.Close();
                string result2 = CalculHashFile(tempFileCollection.BasePath + StringLookup.Texts.S6JTC1MJA(1272));
                tempFileCollection.Delete();
                result = result2;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (tempFileCollection != null)
                {
                    tempFileCollection.Delete();
                }
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// MD5 yields 16 bytes; each byte becomes a 10-bit string and then two base-32 characters,
        /// so every result is 32 characters long. A missing file throws FileNotFoundException.
        /// </summary>
        protected string CalculHashFile(string sFilePath)
        {
            FileStream fileStream = null;
            string result;
            try
            {
                string text = string.Empty;
                fileStream = new FileStream(sFilePath, FileMode.Open, FileAccess.Read);
                MD5CryptoServiceProvider mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
                byte[] array = mD5CryptoServiceProvider.ComputeHash(fileStream);
                fileStream.Close();
                int num = array.Length;
                for (int i = 0; i < num; i++)
                {
                    text += BinaryToBase32(IntToBinary(Convert.ToInt32(array[i]), 10));
                }
                result = text;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Periods 0 and 12 return a lookup prefix plus the year, right-padded to four characters
        /// with '0'. Any other period gives the last day of that month: period 2 of 2024 becomes 1
        /// March 2024 minus one day, which is the 29th. The day, month and year are zero-padded and
        /// formatted in that order. A period of 13 or more, or below 0, makes the DateTime
        /// constructor throw ArgumentOutOfRangeException.
        /// </summary>
        protected string DateFinPeriode()
        {
            string result;
            try
            {
                if (Periode == 0 || Periode == 12)
                {
                    result = StringLookup.Texts.S6JTC1MJA(1300) + Annee.ToString().PadRight(4, '0');
                }
                else
                {
                    DateTime dateTime = new DateTime(Annee, Periode + 1, 1);
                    dateTime = dateTime.AddDays(-1.0);
                    result = string.Format(StringLookup.Texts.S6JTC1MJA(1312), dateTime.Day.ToString().PadLeft(2, '0'), dateTime.Month.ToString().PadLeft(2, '0'), dateTime.Year.ToString().PadLeft(4, '0'));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Attributes are reset to Normal first, because File.Delete refuses read-only files; a
        /// missing file is a no-op.
        /// </summary>
        protected void DeleteIfExistsFile(string Fic)
        {
            try
            {
                if (File.Exists(Fic))
                {
                    File.SetAttributes(Fic, FileAttributes.Normal);
                    File.Delete(Fic);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Deletes only the files at the top level of the folder and leaves subfolders in place; a
        /// missing folder throws DirectoryNotFoundException.
        /// </summary>
        protected void DeleteDirContent(string DirName)
        {
            try
            {
                string[] files = Directory.GetFiles(DirName);
                for (int i = 0; i < files.Length; i++)
                {
                    string text = files[i];
                    File.SetAttributes(text, FileAttributes.Normal);
                    File.Delete(text);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The native status code is returned as it comes, without any check, so callers must test
        /// it themselves.
        /// </summary>
        protected static int GenFicSec(string sFicEch, string sLstFic)
        {
            int result;
            try
            {
                result = creer_ficsec(StringLookup.Texts.S6JTC1MJA(1334), sFicEch, sLstFic);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// The file in InstallDir is checked first and then handed to the converter as its fourth
        /// argument; once the import is done, three lookup statements run in order on the loaded
        /// data.
        /// </summary>
        protected void Load_TRA()
        {
            try
            {
                string text = InstallDir + StringLookup.Texts.S6JTC1MJA(1410);
                string sTable = StringLookup.Texts.S6JTC1MJA(1442);
                if (!File.Exists(text))
                {
                    throw new FileNotFoundException(StringLookup.Texts.S6JTC1MJA(1470), text);
                }
                // The local named sTable fills ImportFile's work-file parameter, and the table
                // itself is the literal lookup in the third argument.
                ImportFile(TraFile, sTable, StringLookup.Texts.S6JTC1MJA(1550), text, StringLookup.Texts.S6JTC1MJA(1564));
                BDLib bDLib = new BDLib(ConnectionString);
                bDLib.doREQ_ACT(StringLookup.Texts.S6JTC1MJA(1642));
                bDLib.doREQ_ACT(StringLookup.Texts.S6JTC1MJA(1722));
                bDLib.doREQ_ACT(StringLookup.Texts.S6JTC1MJA(1802));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same sequence as Load_TRA for the sta file, followed by two statements.
        /// </summary>
        protected void Load_STA()
        {
            try
            {
                string text = InstallDir + StringLookup.Texts.S6JTC1MJA(1888);
                string sTable = StringLookup.Texts.S6JTC1MJA(1920);
                if (!File.Exists(text))
                {
                    throw new FileNotFoundException(StringLookup.Texts.S6JTC1MJA(1948), text);
                }
                ImportFile(StaFile, sTable, StringLookup.Texts.S6JTC1MJA(2028), text, StringLookup.Texts.S6JTC1MJA(2048));
                BDLib bDLib = new BDLib(ConnectionString);
                bDLib.doREQ_ACT(StringLookup.Texts.S6JTC1MJA(2126));
                bDLib.doREQ_ACT(StringLookup.Texts.S6JTC1MJA(2208));
            }
            catch
            {
                throw;
            }
        }

        protected void CalcSignFiles2Proc()
        {
            try
            {
                // The four paths are joined with a separator and split again on that separator's
                // characters, giving a fixed order of rss, tra, ium, sta; a path containing one of
                // those characters would split into extra entries.
                string[] saLstFic = (rssfile + StringLookup.Texts.S6JTC1MJA(2288) + trafile + StringLookup.Texts.S6JTC1MJA(2288) + iumfile + StringLookup.Texts.S6JTC1MJA(2288) + stafile).Split(StringLookup.Texts.S6JTC1MJA(2288).ToCharArray());
                signFiles = CalculVersion(saLstFic);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        protected void CalcSignFiles2ProcNoEncoding(string fichierrss, string fichiertra, string fichierium, string stafic)
        {
            try
            {
                // Same join and split as CalcSignFiles2Proc, but the file list comes from the
                // parameters, so a caller can sign any four paths.
                string[] saLstFic = (fichierrss + StringLookup.Texts.S6JTC1MJA(2288) + fichiertra + StringLookup.Texts.S6JTC1MJA(2288) + fichierium + StringLookup.Texts.S6JTC1MJA(2288) + stafic).Split(StringLookup.Texts.S6JTC1MJA(2288).ToCharArray());
                signFilesNoEncoding = CalculVersion(saLstFic);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Thrown by GetPeriodeCode for a period outside 0 to 12.
        /// </summary>
        public class DatimException : Exception
        {
            public DatimException()
            {
            }

            public DatimException(string message) : base(message)
            {
            }

            public DatimException(string message, Exception inner) : base(message, inner)
            {
            }
        }

        /// <summary>
        /// Its only constructor sets a fixed message, so callers cannot supply their own text.
        /// </summary>
        public class DatimArchiveNotMatched : Exception
        {
            public DatimArchiveNotMatched() : base("Aucune archive ne correspond à la livraison")
            {
            }
        }
    }
}
