/*
 * Loads an FE archive and a matching saved archive into a scratch directory and an OLE DB
 * database, checks them, and writes a secured export file. Process is the main entry: it creates
 * the database, then runs LoadFE, Load_TRA, LoadStaFile, CheckRssIntegrity and
 * GenerateSecuredRssFile in that order. LoadFE unzips the FE, compares a stored hash with TRA.XML
 * and SAV.XML, and reads TRA.XML settings into inherited fields. It then picks the first
 * LEDDARSF_*.zip in SavDirName whose computed version equals SignDataArchive and copies or
 * converts its files. Data moves between steps through WksDirName files and database tables such
 * as RSS, Sta and temp_InfoRSF. The steps depend on each other, and CheckRssIntegrity empties
 * WksDirName when it ends.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;
using System.Data;
using System.Data.OleDb;
using QUATEVIA.API.PP.LEDDA;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using QUATEVIA.API.PP.MCO.LEDDA.UTILS;
using Quatevia.Common.Log;
using DataImport;

namespace QUATEVIA.API.PP.LEDDA
{
	/// <summary>
	/// SaveStateOfProcess passes instances of this class to OutilsSerialisation.Serialisation to
	/// write out the object's state.
	/// </summary>
	[Serializable]
	public class LEDDA_A : LEDDA_Engine
	{
		/// <summary>
		/// Holds the references directory given to DatabaseImporter in ControlTra and
		/// CheckRssIntegrity; the constructor sets it to an empty string, so it is not null unless
		/// a caller assigns null.
		/// </summary>
		private string referencesDirectory;

		public string ReferencesDirectory
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.referencesDirectory;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.referencesDirectory = value;
			}
		}

		/// <summary>
		/// Unzips the FE and then checks its hash. The order is required because CheckFEIntegrity
		/// reads ERREUR_SIGN.TXT, TRA.XML and SAV.XML, which exist only after ExtractFE has run.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ExtractAndCheckFE()
		{
			try
			{
				this.ExtractFE();
                this.CheckFEIntegrity();
            }
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Runs DatabaseImporter.ProcessRecords on the extracted TRA.XML, then rebuilds
		/// temp_Facturation with two marker rows holding the lowest and highest RSF administrative
		/// numbers. The finally block empties the whole workspace whether or not the import
		/// succeeded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ControlTra()
		{
			string text = base.WksDirName + "TRA.XML";
			try
			{
				DatabaseImporter importer = new DatabaseImporter();
				// annee is the value that ReadTraInfo parsed from /FICHIER/BS/R9116, so
				// ReadTraInfo must run before this.
				importer.Progress = base.annee;
				int num = importer.ProcessRecords(base.ConnectionString, base.InstallDir, base.WksDirName, ReferencesDirectory, text);
				// Any nonzero return code is turned into text by GetErrorMessage; for example, 3
				// gives "Erreur au chargement du fichier TRA". A code outside 1 to 9 still throws,
				// but its message reads "OK".
				if (num != 0)
				{
					throw new Quatevia.LEDDA.Common.LeddaException(this.GetErrorMessage(num));
				}
				QUATEVIA.API.PP.UTILS.BD.BDLib bDLib = new QUATEVIA.API.PP.UTILS.BD.BDLib(base.ConnectionString);
				// The table is dropped first so the CREATE that follows does not fail when an
				// earlier run left the table behind.
				if (bDLib.TableExists("temp_Facturation"))
				{
					bDLib.doREQ_ACT("Drop Table temp_Facturation");
				}
				bDLib.doREQ_ACT("create table temp_Facturation (Itemp_Code text, Itemp_Num integer)");
				bDLib.doREQ_ACT("CREATE INDEX  itemp_num ON temp_Facturation (Itemp_Num);");
				bDLib.doREQ_ACT("");
				double value = Convert.ToDouble(bDLib.doREQ_SEL("select min([Numero administratif]) from RSF"));
				double value2 = Convert.ToDouble(bDLib.doREQ_SEL("select max([Numero administratif]) from RSF"));
				// The bounds are stored as rows keyed "MINRSF" and "MAXRSF" in Itemp_Code, which
				// lets readers such as GenerateIumSecuredFile find them by code.
				bDLib.doREQ_ACT("Insert into temp_facturation values (\"MINRSF\"," + value.ToString() + ")");
				bDLib.doREQ_ACT("Insert into temp_facturation values (\"MAXRSF\"," + value2.ToString() + ")");
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// Runs on success and on failure, so TRA.XML and any extracted files do not
				// outlive this call.
				base.DeleteDirContent(base.WksDirName);
			}
		}

		/// <summary>
		/// Extracts one zip into outputDir. IsMatchingArchive calls it for both the .zip and its
		/// sibling .rsa, which go into the same folder.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UnzipArchive(string fName, string outputDir)
		{
			try
			{
				new QUATEVIA.API.PP.Commun.Utils.QuateviaZipNetLib
				{
					ZipFileName = fName,
					OutputFolder = outputDir
				}.Unzip();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Writes a header line and then data rows to tempIum.txt in the workspace, has GenFicSec
		/// build EMSST99.TXT in ExportDirectory from it, and always deletes the temporary file. IUM
		/// rows are written only when a MINRSF marker exists; RSS-coded rows from temp_Facturation
		/// are always written.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateIumSecuredFile()
		{
			string text = base.ExportDirectory + "EMSST99.TXT";
			string text2 = base.WksDirName + "tempIum.txt";
			OleDbConnection oleDbConnection = null;
			OleDbCommand oleDbCommand = null;
			OleDbDataReader oleDbDataReader = null;
			StreamWriter streamWriter = null;
			try
			{
				oleDbConnection = new OleDbConnection(base.ConnectionString);
				oleDbConnection.Open();
				oleDbCommand = new OleDbCommand();
				oleDbCommand.Connection = oleDbConnection;
				QUATEVIA.API.PP.UTILS.BD.AccesBD accesBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(base.ConnectionString);
				int num = 0;
				// num is the count of MINRSF marker rows, not the stored number. It is 0 when
				// temp_Facturation is missing, and in that case the IUM block below is skipped.
				num = ((!accesBD.TableExists("temp_Facturation")) ? 0 : Convert.ToInt32(accesBD.doREQ_SEL("SELECT count(*) from temp_Facturation where Itemp_Code = \"MINRSF\"")));
				// Built as "EMSST99" + year + DateFinPeriode(). PadRight pads only short years:
				// 2015 stays "2015", while 15 would become "1500".
				string text3 = string.Format("EMSST99{0}{1}", base.Annee.ToString().PadRight(4, '0'), base.DateFinPeriode());
				base.DeleteIfExistsFile(text2);
				streamWriter = new StreamWriter(text2, append: false, Encoding.Default);
				streamWriter.WriteLine(base.Entete);
				if (num > 0)
				{
					int num2 = Convert.ToInt32(accesBD.doREQ_SEL("SELECT count(*) from temp_Facturation where Itemp_Code = \"MAXRSF\""));
					oleDbCommand.CommandText = "SELECT * FROM IUM ORDER BY ID_Emetteur,ID_Recepteur ASC";
					oleDbDataReader = oleDbCommand.ExecuteReader();
					while (oleDbDataReader.Read())
					{
						// The fields are joined with no separator, so each value's own width
						// decides where the next field starts.
						streamWriter.WriteLine("{0}EMRSFU{1}{2}{3}{4}{5}{6}{7}{8}", base.FINESS, oleDbDataReader["ID_Emetteur"], num2, "RHS", num, text3, oleDbDataReader["ID_Recepteur"], oleDbDataReader["Nb_RSF_Participant"], oleDbDataReader["Numero_IUM"]);
					}
					oleDbDataReader.Close();
				}
				oleDbCommand.CommandText = "SELECT * FROM temp_Facturation where ITemp_Code = \"RSS\" ORDER BY Itemp_Num";
				oleDbDataReader = oleDbCommand.ExecuteReader();
				while (oleDbDataReader.Read())
				{
					// Newlines, carriage returns, tabs and pipes in ITEMP_TEXT become spaces, so
					// each record stays on one output line and holds no '|'. The string and char
					// Replace calls repeat the same substitution.
					streamWriter.WriteLine("{0}EMSST99{1}{2}{3}{4}{5}{6}", base.FINESS, oleDbDataReader["ITEMP_NUM"], oleDbDataReader["ID_EMETTEUR"], oleDbDataReader["ITEMP_TEXT"].ToString().Replace("\n", " ").Replace("\r", " ")
						.Replace("\t", " ")
						.Replace("|", " ")
						.Replace('\n', ' ')
						.Replace('\r', ' ')
						.Replace('\t', ' ')
						.Replace('|', ' '), oleDbDataReader["ITEMP_VALUE"], text3, oleDbDataReader["ITEMP_YEAR"]);
				}
				// The reader, writer, command and connection are closed before GenFicSec runs, so
				// tempIum.txt is fully flushed and released when GenFicSec reads it.
				oleDbDataReader.Close();
				streamWriter.Close();
				oleDbCommand.Dispose();
				oleDbConnection.Close();
				// A nonzero result from GenFicSec means the secured file was not produced, and the
				// method raises DatimException.
				if (LEDDA_Engine.GenFicSec(text, text2) != 0)
				{
					throw new LEDDA_Engine.DatimException("La génération du fichier sécurisé a échoué");
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// Each resource is closed again in case an exception skipped the closes above;
				// closing an already closed StreamWriter or OleDbConnection has no effect.
				if (streamWriter != null)
				{
					streamWriter.Close();
				}
				if (oleDbConnection != null)
				{
					oleDbConnection.Close();
					oleDbConnection.Dispose();
				}
				if (oleDbCommand != null)
				{
					oleDbCommand.Dispose();
				}
				// The unsecured temporary file is removed whatever the outcome, leaving only
				// EMSST99.TXT.
				base.DeleteIfExistsFile(text2);
			}
		}

		/// <summary>
		/// Deletes the three files the FE is expected to hold before unzipping FE_FileName into the
		/// workspace. If the FE lacks one of them, a stale copy from an earlier run therefore
		/// cannot be mistaken for part of this FE.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ExtractFE()
		{
			try
			{
				string fName = base.WksDirName + "ERREUR_SIGN.TXT";
				string text = base.WksDirName + "TRA.XML";
				string text2 = base.WksDirName + "SAV.XML";
				base.DeleteIfExistsFile(fName);
				base.DeleteIfExistsFile(text);
				base.DeleteIfExistsFile(text2);
				new QUATEVIA.API.PP.Commun.Utils.QuateviaZipNetLib
				{
					ZipFileName = base.FE_FileName,
					OutputFolder = base.WksDirName
				}.Unzip();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Copies values from TRA.XML's /FICHIER/BS elements into inherited fields, picks the
		/// active key, and chooses SavDirName when none is set. A missing element makes
		/// SelectNodes(...)[0] return null, so the FirstChild access throws NullReferenceException.
		/// Convert.ToBoolean accepts only "True" or "False" in any case; "1" throws
		/// FormatException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReadTraInfo()
		{
			try
			{
				string nomFichier = base.WksDirName + "TRA.XML";
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.Load(nomFichier);
				XmlNode insertBefore = xmlDocument.SelectNodes("/FICHIER/BS/RFCD")[0];
				signref = insertBefore.FirstChild.Value;
				insertBefore = xmlDocument.SelectNodes("/FICHIER/BS/RFCF")[0];
				signdata = insertBefore.FirstChild.Value;
				insertBefore = xmlDocument.SelectNodes("/FICHIER/BS/R9115")[0];
				nofiness = insertBefore.FirstChild.Value;
				insertBefore = xmlDocument.SelectNodes("/FICHIER/BS/R9116")[0];
				annee = Convert.ToInt32(insertBefore.FirstChild.Value);
				insertBefore = xmlDocument.SelectNodes("/FICHIER/BS/R0961")[0];
				periode = Convert.ToInt32(insertBefore.FirstChild.Value);
				insertBefore = xmlDocument.SelectNodes("/FICHIER/BS/R0957")[0];
				ssr = Convert.ToBoolean(insertBefore.FirstChild.Value);
				insertBefore = xmlDocument.SelectNodes("/FICHIER/BS/R0958")[0];
				longsej = Convert.ToBoolean(insertBefore.FirstChild.Value);
				insertBefore = xmlDocument.SelectNodes("/FICHIER/BS/R0959")[0];
				psy = Convert.ToBoolean(insertBefore.FirstChild.Value);
				insertBefore = xmlDocument.SelectNodes("/FICHIER/BS/R0954")[0];
				statut = Convert.ToInt32(insertBefore.FirstChild.Value);
				insertBefore = xmlDocument.SelectNodes("/FICHIER/BS/R0953")[0];
				typetab = Convert.ToInt32(insertBefore.FirstChild.Value);
				// Maps typetab codes 1 to 5 to display names; any other code leaves nomtypetab
				// empty.
				switch (typetab)
				{
				case 1:
					nomtypetab = "Court Séjour";
					break;
				case 2:
					nomtypetab = "HAD";
					break;
				case 3:
					nomtypetab = "PSY";
					break;
				case 4:
					nomtypetab = "SSR";
					break;
				case 5:
					nomtypetab = "USLD";
					break;
				default:
					nomtypetab = "";
					break;
				}
				// Takes the first /FICHIER/CLES/R0955 value that is not "NON PARAMETREE". If every
				// key reads that, or there are none, CleActive keeps its previous value.
				XmlNodeList xmlNodeList = xmlDocument.SelectNodes("/FICHIER/CLES/R0955");
				for (int i = 0; i < xmlNodeList.Count; i++)
				{
					insertBefore = xmlNodeList[i];
					if (!(insertBefore.FirstChild.Value != "NON PARAMETREE"))
					{
						continue;
					}
					base.CleActive = insertBefore.FirstChild.Value;
					break;
				}
				// A SavDirName already set by the caller wins, and the settings-based choice below
				// is skipped.
				if (!string.IsNullOrEmpty(base.SavDirName))
				{
					return;
				}
				// With statut 1, SignRef "TEST" selects the LeddaProdArchivesFolder setting and
				// any other value selects LeddaPreprodArchivesFolder; statut 2 selects
				// LeddaTestArchivesFolder. The setting is appended to the ApplicationData path
				// with no separator, so it must begin with one. Any other statut leaves SavDirName
				// empty.
				if (statut == 1)
				{
					if (base.SignRef == "TEST")
					{
						base.SavDirName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + System.Configuration.ConfigurationManager.AppSettings["LeddaProdArchivesFolder"];
					}
					else
					{
						base.SavDirName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + System.Configuration.ConfigurationManager.AppSettings["LeddaPreprodArchivesFolder"];
					}
				}
				else if (statut == 2)
				{
					base.SavDirName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + System.Configuration.ConfigurationManager.AppSettings["LeddaTestArchivesFolder"];
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Turns the return codes of DatabaseImporter.ProcessRecords and ImportDataPackage into
		/// French messages. Codes 1 to 9 have their own text; every other value, including 0, maps
		/// to "OK".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetErrorMessage(int retCode)
		{
			try
			{
				string result = string.Empty;
				switch (retCode)
				{
				case 1:
					result = "Paramètres d'appel insuffisants du CTRFLUX";
					break;
				case 2:
					result = "Erreur au chargement du fichier RSS";
					break;
				case 3:
					result = "Erreur au chargement du fichier TRA";
					break;
				case 4:
					result = "Le calcul de la clé à échoué.\nIl se peut que la date du jour du poste de travail soit antérieur à la date présente dans le fichier TRA<=LEDDA>.XML\nMerci de vérifier le bon positionnement de la date du système sur le poste de travail (doit être égal ou supérieur à <TRA>/DATE/DE)\nEn cas de besoin contactez l'assitance L.E.D.D.A.";
					break;
				case 5:
					result = "Aucun enregistrement du type séjour n'a pu être trouvé dans le fichier RSS";
					break;
				case 6:
					result = "Aucun enregistrement du type actes n'a pu être trouvé dans le fichier RSS";
					break;
				case 7:
					result = "Le fichier TRA indique que cette période n'a pas pu être calculée comme étant une période finale au moment de la génération des fichiers.\nSi la date do jour du poste est supérieure à la date de fin de période du fichier TRA, \nle PMSI peut considérer que cette règle ne s'applique pas sur cette période.";
					break;
				case 8:
					result = "Le fichier RSS ne correspond pas a celui qui a servi à la génération du fichier TRA";
					break;
				case 9:
					result = "La clé final renvoyée par SignRef ne correspond pas à celle attendue. Merci de contacter l'assistance L.E.D.D.A.";
					break;
				default:
					result = "OK";
					break;
				}
				return result;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Runs once IsMatchingArchive has left the matching archive unzipped in recupzip. Copies
		/// or converts its files into WksDirName\temp\ under one base name, stores those paths in
		/// the rsafile, trafile, stafile, iumfile and rssfile fields, writes the ium files from SAV
		/// lines, and then calls CalcSignFiles2Proc.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PrepareArchiveFiles()
		{
			StreamWriter streamWriter = null;
			StreamReader streamReader = null;
			StreamWriter streamWriter2 = null;
			try
			{
				// Base name example: nofiness "123456789", annee 2016 and periode 12 give
				// "123456789.2016.00000012", because D8 pads periode to eight digits.
				string text = string.Format("{0}.{1}.{2:D8}", nofiness, annee, periode);
				string text2 = base.WksDirName + "temp\\";
				string nomFichier = text2 + "recup" + text;
				new FileInfo(Directory.GetFiles(base.WksDirName + "recupzip\\", "*.SEC")[0]).Name.Replace(".SEC", "");
				if (!Directory.Exists(text2))
				{
					Directory.CreateDirectory(text2);
				}
				// The temp folder is emptied because File.Copy without overwrite throws when the
				// target file already exists.
				base.DeleteDirContent(text2);
				rsafile = nomFichier + ".SEC";
				trafile = nomFichier + ".tragz";
				stafile = nomFichier + ".stagz";
				iumfile = nomFichier + ".ium";
				rssfile = nomFichier + ".rss";
				fichieriumNoEncoding = nomFichier + ".ium.txt";
				File.Copy(Directory.GetFiles(base.WksDirName + "recupzip\\", "Factu*.txt")[0], rssfile);
				// For a non-TEST SignRef with a year from 2015 to 2016, the TRA and SAV data are
				// rebuilt through the database by ConvertArchiveFiles, and the .SEC file is copied
				// with truncFile. Otherwise every file is copied as it is.
				bool num = base.SignRef != "TEST" && base.Annee >= 2015 && base.Annee <= 2016;
				if (num)
				{
					ConvertArchiveFiles(rssfile, Directory.GetFiles(base.WksDirName + "recupzip\\", "*.TRA")[0], trafile, Directory.GetFiles(base.WksDirName + "recupzip\\", "*.STA")[0], base.WksDirName + "recupzip\\SAV.tmp");
					File.Copy(Directory.GetFiles(base.WksDirName + "recupzip\\", "*.STA")[0], stafile);
					truncFile(Directory.GetFiles(base.WksDirName + "recupzip\\", "*.SEC")[0], rsafile);
				}
				else
				{
					File.Copy(Directory.GetFiles(base.WksDirName + "recupzip\\", "*.TRA")[0], trafile);
					File.Copy(Directory.GetFiles(base.WksDirName + "recupzip\\", "*.SEC")[0], rsafile);
					File.Copy(Directory.GetFiles(base.WksDirName + "recupzip\\", "*.STA")[0], stafile);
				}
				// The rebuilt SAV.tmp is read in the conversion case and the archive's own SAV.XML
				// otherwise.
				streamReader = new StreamReader(Directory.GetFiles(base.WksDirName + "recupzip\\", num ? "SAV.tmp" : "SAV.XML")[0], Encoding.Default);
				string text3 = "";
				streamWriter = new StreamWriter(iumfile, append: false, Encoding.Default);
				// The same lines are written twice: to iumfile in the system default code page and
				// to FichieriumNoEncoding in UTF-16 (Encoding.Unicode).
				streamWriter2 = new StreamWriter(base.FichieriumNoEncoding, append: false, Encoding.Unicode);
				while ((text3 = streamReader.ReadLine()) != null)
				{
					// Each output line is "AccuserReception" followed by characters 26–29, then
					// 17–25, then 30–42 of the source line, using zero-based positions. An input
					// line shorter than 43 characters throws ArgumentOutOfRangeException.
					streamWriter2.WriteLine("AccuserReception{0}{1}{2}", text3.Substring(26, 4), text3.Substring(17, 9), text3.Substring(30, 13));
					streamWriter.WriteLine("AccuserReception{0}{1}{2}", text3.Substring(26, 4), text3.Substring(17, 9), text3.Substring(30, 13));
				}
				// Both writers are closed before CalcSignFiles2Proc runs, so their output is fully
				// written to disk by then.
				streamWriter.Close();
				streamWriter2.Close();
				base.CalcSignFiles2Proc();
				return;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (streamWriter != null)
				{
					streamWriter.Close();
				}
				if (streamWriter2 != null)
				{
					streamWriter2.Close();
				}
				if (streamReader != null)
				{
					streamReader.Close();
				}
			}
		}

		/// <summary>
		/// Rebuilds archive files through the database. Each writer reads a table filled by the
		/// import just before it: WriteTraFile reads RSSTmp and WriteStaFile reads STA. The
		/// archive's .TRA path arrives as fichierRssTmp, and fichierTra is the output path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertArchiveFiles(string fichierRss, string fichierRssTmp, string fichierTra, string fichierSta, string savTmp)
		{
			try
			{
				ImportRss(fichierRss);
				ImportRssTmp(fichierRssTmp);
				WriteTraFile(fichierTra);
				ImportSta(fichierSta);
				WriteStaFile(savTmp);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// For each RSSTmp row in NumAdm order, writes "0" + NumRSF left-padded to 10 digits +
		/// characters 10–29 of Settings_Import + NumAdm padded to 10 + the rest of Settings_Import
		/// from position 40, followed by a fixed tail. For example, NumRSF 42 becomes "0000000042".
		/// A Settings_Import shorter than 40 characters throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteTraFile(string fichierTra)
		{
			try
			{
				using StreamWriter streamWriter = new StreamWriter(fichierTra, append: false, Encoding.Default);
				using OleDbConnection oleDbConnection = new OleDbConnection(base.ConnectionString);
				oleDbConnection.Open();
				using OleDbCommand oleDbCommand = new OleDbCommand();
				oleDbCommand.Connection = oleDbConnection;
				oleDbCommand.CommandText = "SELECT * FROM RSSTmp ORDER BY NumAdm ASC";
				using OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader();
				string text = string.Empty;
				while (oleDbDataReader.Read())
				{
					text = oleDbDataReader["Settings_Import"].ToString();
					streamWriter.WriteLine("0{0}{1}{2}{3}0000000008000001130                                               ", oleDbDataReader["NumRSF"].ToString().PadLeft(10, '0'), text.Substring(10, 20), oleDbDataReader["NumAdm"].ToString().PadLeft(10, '0'), text.Substring(40));
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Copies the STA file into the workspace, writes its column layout, imports it as table
		/// STA, and indexes NumAdm. The existing copy is deleted first because File.Copy will not
		/// overwrite it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ImportSta(string fichierSta)
		{
			try
			{
				if (File.Exists(base.WksDirName + "STAImport"))
				{
					File.Delete(base.WksDirName + "STAImport");
				}
				File.Copy(fichierSta, base.WksDirName + "STAImport");
				WriteStaSchema(base.WksDirName);
				QUATEVIA.API.PP.UTILS.BD.AccesBD accesBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(base.ConnectionString);
				accesBD.ImporterFichier(base.WksDirName + "STAImport", "STA", 1);
				// If the import produced no table, an empty one with the same columns is created,
				// so the later SELECT on STA still runs.
				if (!accesBD.TableExists("STA"))
				{
					accesBD.doREQ_ACT("create table STA (NumAdm text,TYPENUM text,num text,backup_message text)");
				}
				accesBD.doREQ_ACT("CREATE INDEX  id_emet_numero_administratif ON STA (NumAdm);");
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Writes STAImportSchema.ini with a fixed-width [STA] layout: NumAdm takes characters 0–8,
		/// TYPENUM 9–18, num 19–31, and backup_message the rest of the line.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteStaSchema(string dir)
		{
			string text = dir + "STAImportSchema.ini";
			if (File.Exists(text))
			{
				File.Delete(text);
			}
			using StreamWriter streamWriter = new StreamWriter(text, append: false, Encoding.Default);
			streamWriter.WriteLine("[STA]");
			streamWriter.WriteLine("Format=FixedLength");
			streamWriter.WriteLine("DateTimeFormat=dd/mm/yy");
			streamWriter.WriteLine("Col1=NumAdm text width 9");
			streamWriter.WriteLine("Col2=TYPENUM text width 10");
			streamWriter.WriteLine("Col3=num text width 13");
			streamWriter.WriteLine("Col4=backup_message text");
		}

		/// <summary>
		/// For each STA row in NumAdm order, writes "AccuserReception" + the first 9 characters of
		/// backup_message + NumRSF padded to 10 digits + backup_message from position 19. A
		/// backup_message shorter than 19 characters throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteStaFile(string fichierSav)
		{
			try
			{
				using (StreamWriter streamWriter = new StreamWriter(fichierSav, append: false, Encoding.Default))
				{
					using OleDbConnection oleDbConnection = new OleDbConnection(base.ConnectionString);
					oleDbConnection.Open();
					using OleDbCommand oleDbCommand = new OleDbCommand();
					oleDbCommand.Connection = oleDbConnection;
					oleDbCommand.CommandText = "Select * from STA ORDER BY NumAdm";
					using OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader();
					string text = string.Empty;
					while (oleDbDataReader.Read())
					{
						text = oleDbDataReader["backup_message"].ToString();
						streamWriter.WriteLine("AccuserReception{0}{1}{2}", text.Substring(0, 9), oleDbDataReader["NumRSF"].ToString().PadLeft(10, '0'), text.Substring(19));
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Rewrites each line of the input as 12 spaces, then characters 10–29 of the line, then
		/// the whole original line, and imports the result as table RSSTmp. Any line shorter than
		/// 30 characters throws ArgumentOutOfRangeException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ImportRssTmp(string fichierRssTmp)
		{
			try
			{
				if (File.Exists(base.WksDirName + "RSSTmpImport"))
				{
					File.Delete(base.WksDirName + "RSSTmpImport");
				}
				using (StreamWriter streamWriter = new StreamWriter(base.WksDirName + "RSSTmpImport", append: false, Encoding.Default))
				{
					using StreamReader streamReader = new StreamReader(fichierRssTmp, Encoding.Default);
					string text = string.Empty;
					while ((text = streamReader.ReadLine()) != null)
					{
						streamWriter.WriteLine("            {0}{1}", text.Substring(10, 20), text);
					}
				}
				WriteRssTmpSchema(base.WksDirName);
				QUATEVIA.API.PP.UTILS.BD.AccesBD accesBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(base.ConnectionString);
				accesBD.ImporterFichier(base.WksDirName + "RSSTmpImport", "RSSTmp", 1);
				if (!accesBD.TableExists("RSSTmp"))
				{
					accesBD.doREQ_ACT("create table RSSTmp (Settings_Import text,NumAdm text)");
				}
				accesBD.doREQ_ACT("CREATE INDEX  id_emet_numero_administratif ON RSSTmp (NumAdm);");
			}
			catch
			{
				throw;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ImportRss(string fichierRss)
		{
			try
			{
				if (File.Exists(base.WksDirName + "RSSImport"))
				{
					File.Delete(base.WksDirName + "RSSImport");
				}
				string text = "";
				int num = 0;
				int num2 = 0;
				using (StreamReader streamReader = new StreamReader(fichierRss, Encoding.Default))
				{
					using StreamWriter streamWriter = new StreamWriter(base.WksDirName + "RSSImport", append: false, Encoding.Default);
					string value = string.Empty;
					while ((value = streamReader.ReadLine()) != null)
					{
						num++;
						// text starts empty, and a 20-character substring never equals it, so the
						// first line always opens a run. A line shorter than 47 characters throws.
						if (value.Substring(27, 20) != text)
						{
							num2++;
							streamWriter.WriteLine("            {0}{1}{2}", num.ToString().PadLeft(10, '0'), value.Substring(27, 20), num2.ToString().PadLeft(10, '0'));
						}
						text = value.Substring(27, 20);
					}
				}
				WriteRssSchema(base.WksDirName);
				QUATEVIA.API.PP.UTILS.BD.AccesBD accesBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(base.ConnectionString);
				accesBD.ImporterFichier(base.WksDirName + "RSSImport", "RSS", 1);
				if (!accesBD.TableExists("RSS"))
				{
					accesBD.doREQ_ACT("create table RSS (Settings_Import text,Line_Rss Long Text)");
				}
				accesBD.doREQ_ACT("CREATE INDEX  id_emet_numero_administratif ON RSS (Settings_Import);");
				accesBD.doREQ_ACT("");
				accesBD.doREQ_ACT("");
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Replaces STAImportSchema.ini with an [RSS] section that uses the same four-column fixed
		/// layout as WriteStaSchema.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteRssSchema(string dir)
		{
			string text = dir + "STAImportSchema.ini";
			if (File.Exists(text))
			{
				File.Delete(text);
			}
			using StreamWriter streamWriter = new StreamWriter(text, append: false, Encoding.Default);
			streamWriter.WriteLine("[RSS]");
			streamWriter.WriteLine("Format=FixedLength");
			streamWriter.WriteLine("DateTimeFormat=dd/mm/yy");
			streamWriter.WriteLine("Col1=NumAdm text width 9");
			streamWriter.WriteLine("Col2=TYPENUM text width 10");
			streamWriter.WriteLine("Col3=num text width 13");
			streamWriter.WriteLine("Col4=backup_message text");
			streamWriter.WriteLine("");
		}

		/// <summary>
		/// Replaces STAImportSchema.ini with an [RSSTmp] section that uses the same four-column
		/// fixed layout. ImportRssTmp calls it after writing RSSTmpImport and before importing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteRssTmpSchema(string dir)
		{
			string text = dir + "STAImportSchema.ini";
			if (File.Exists(text))
			{
				File.Delete(text);
			}
			using StreamWriter streamWriter = new StreamWriter(text, append: false, Encoding.Default);
			streamWriter.WriteLine("[RSSTmp]");
			streamWriter.WriteLine("Format=FixedLength");
			streamWriter.WriteLine("DateTimeFormat=dd/mm/yy");
			streamWriter.WriteLine("Col1=NumAdm text width 9");
			streamWriter.WriteLine("Col2=TYPENUM text width 10");
			streamWriter.WriteLine("Col3=num text width 13");
			streamWriter.WriteLine("Col4=backup_message text");
		}

		/// <summary>
		/// Copies source to destination and drops the first 21 characters of every line. A line of
		/// exactly 21 characters becomes empty, and a shorter line throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void truncFile(string source, string destination)
		{
			using StreamReader streamReader = new StreamReader(source, Encoding.Default);
			using StreamWriter streamWriter = new StreamWriter(destination, append: false, Encoding.Default);
			string value = string.Empty;
			while ((value = streamReader.ReadLine()) != null)
			{
				streamWriter.WriteLine(value.Substring(21));
			}
		}

		/// <summary>
		/// Takes the first line of ERREUR_SIGN.TXT as the expected hash and compares it with
		/// CalculHashFiles over TRA.XML, plus SAV.XML when that file exists. A difference throws
		/// "Le FE n'est pas conforme". A missing ERREUR_SIGN.TXT makes the StreamReader throw
		/// FileNotFoundException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CheckFEIntegrity()
		{
			StreamReader streamReader = null;
			string text = base.WksDirName + "ERREUR_SIGN.TXT";
			string text2 = base.WksDirName + "TRA.XML";
			string item = base.WksDirName + "SAV.XML";
			List<string> list = new List<string>
			{
				text2
			};
			try
			{
				string text3 = string.Empty;
				streamReader = new StreamReader(text, Encoding.Default);
				text3 = streamReader.ReadLine();
				streamReader.Close();
				if (File.Exists(item))
				{
					list.Add(item);
				}
				string text4 = new QUATEVIA.API.PP.UTILS.ControlIntegrite().CalculHashFiles(list.ToArray());
				if (text3 != text4)
				{
					throw new Exception("Le FE n'est pas conforme");
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (streamReader != null)
				{
					streamReader.Close();
				}
			}
		}

		/// <summary>
		/// Public loader that extracts and reads the FE and then finds and prepares the matching
		/// archive. ERREUR_SIGN.TXT is removed at the end, while TRA.XML is kept in the workspace.
		/// Unlike LoadFE, it does not import the RSS table.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Load_FE()
		{
			string text = base.WksDirName + "ERREUR_SIGN.TXT";
			string text2 = base.WksDirName + "TRA.XML";
			try
			{
				base.DeleteIfExistsFile(text);
				base.DeleteIfExistsFile(text2);
				LogManager.trace("Domaine FactuRSF - méthode Load_FE : Récupération des informations du FE");
				RetrieveFEInfo();
				LogManager.trace("Domaine FactuRSF - méthode Load_FE : Récupération des fichiers");
				RetrieveArchive();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				base.DeleteIfExistsFile(text);
			}
		}

		/// <summary>
		/// Scans SavDirName for LEDDARSF_*.zip and stops at the first archive that
		/// IsMatchingArchive accepts. Each check empties recupzip and unzips the candidate into it,
		/// so only the accepted archive's files are there when PrepareArchiveFiles runs. If no
		/// archive matches, DatimArchiveNotMatched is thrown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RetrieveArchive()
		{
			base.NomArchive = string.Empty;
			try
			{
				string[] directoryContent = Directory.GetFiles(base.SavDirName, "LEDDARSF_*.zip");
				string[] array = directoryContent;
				foreach (string text in array)
				{
					if (IsMatchingArchive(text))
					{
						// NomArchive keeps the full path without the extension; for example,
						// ".../LEDDARSF_A.zip" becomes ".../LEDDARSF_A".
						base.NomArchive = text.Substring(0, text.LastIndexOf("."));
						PrepareArchiveFiles();
						return;
					}
				}
				throw new LEDDA_Engine.DatimArchiveNotMatched();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Requires FE_FileName to exist and creates the workspace if needed. ReadTraInfo must
		/// follow ExtractAndCheckFE, because it loads the TRA.XML that the extraction produces.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RetrieveFEInfo()
		{
			try
			{
				if (!File.Exists(base.FE_FileName))
				{
					throw new FileNotFoundException("File not found", base.FE_FileName);
				}
				if (!Directory.Exists(base.WksDirName))
				{
					Directory.CreateDirectory(base.WksDirName);
				}
				LogManager.trace("Domaine FactuRSF - méthode RetrieveFEInfo : Extraction du FE");
				ExtractAndCheckFE();
				LogManager.trace("Domaine FactuRSF - méthode RetrieveFEInfo : Exploitation du FE");
				ReadTraInfo();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Empties recupzip, serializes this object to tmpEtatProcess.xml, encrypts the whole text
		/// with CryptoQuatevia.EncryptString into fName, and marks that file ReadOnly and Hidden.
		/// Because it is left read-only, a later call cannot open it for writing until that
		/// attribute is cleared. The plain XML is deleted in the finally block.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveStateOfProcess()
		{
			string fileName = base.WksDirName + "tmpEtatProcess.xml";
			string fName = base.WksDirName + "";
			StreamReader streamReader = null;
			StreamWriter streamWriter = null;
			try
			{
				if (!Directory.Exists(base.WksDirName + "recupzip\\"))
				{
					Directory.CreateDirectory(base.WksDirName + "recupzip\\");
				}
				base.DeleteDirContent(base.WksDirName + "recupzip\\");
				OutilsSerialisation.Serialisation(fileName, this);
				streamReader = new StreamReader(fileName, Encoding.Default);
				streamWriter = new StreamWriter(fName, append: false, Encoding.Default);
				streamWriter.WriteLine(CryptoQuatevia.EncryptString("<encryption-key>", streamReader.ReadToEnd()));
				streamWriter.Close();
				streamReader.Close();
				File.SetAttributes(fName, FileAttributes.ReadOnly | FileAttributes.Hidden);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				base.DeleteIfExistsFile(fileName);
				if (streamReader != null)
				{
					streamReader.Close();
				}
				if (streamWriter != null)
				{
					streamWriter.Close();
				}
			}
		}

		/// <summary>
		/// Unzips the candidate into a freshly emptied recupzip, adding its sibling .rsa when one
		/// exists. Without an .rsa, it matches only when Annee is below 2010 and CalculVersion over
		/// every extracted file equals SignDataArchive. With an .rsa, it tries three sorted file
		/// sets in turn: all files except RSP*.xml, all files except *sav.xml, and then all files.
		/// It returns true on the first set whose version equals SignDataArchive.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsMatchingArchive(string fName)
		{
			string text = base.WksDirName + "recupzip\\";
			try
			{
				if (!Directory.Exists(text))
				{
					Directory.CreateDirectory(text);
				}
				base.DeleteDirContent(text);
				UnzipArchive(fName, text);
				string fName2 = fName.Substring(0, fName.LastIndexOf(".")) + ".rsa";
				if (File.Exists(fName2))
				{
					UnzipArchive(fName2, text);
				}
				else
				{
					if (Annee < 2010 && base.CalculVersion(Directory.GetFiles(text)) == base.SignDataArchive)
					{
						return true;
					}
					return false;
				}
				string[] array = Directory.GetFiles(text);
				// Sorting gives CalculVersion the same file order every time, whatever order
				// Directory.GetFiles returns.
				Array.Sort(array);
				string text2 = string.Empty;
				string[] array2;
				foreach (string text3 in array)
				{
					// Paths are joined with '?', which cannot occur in Windows paths, and split
					// apart again. Names such as "RSP12.xml" or "rsp.XML" are left out. If every
					// file is left out, Split returns one empty string.
					if (!Regex.IsMatch(text3, "^.*RSP[0-9]*\\.xml$", RegexOptions.IgnoreCase))
					{
						text2 = text2 + text3 + "?";
					}
				}
				if (text2 != string.Empty)
				{
					text2 = text2.Substring(0, text2.Length - 1);
				}
				array2 = text2.Split("?".ToCharArray());
				if (base.CalculVersion(array2) == base.SignDataArchive)
				{
					return true;
				}
				text2 = string.Empty;
				string[] array3 = array;
				foreach (string text4 in array3)
				{
					// Leaves out names ending like "SAV.XML" (case is ignored) before the second
					// version comparison.
					if (!Regex.IsMatch(text4, ".*sav.xml$", RegexOptions.IgnoreCase))
					{
						text2 = text2 + text4 + "?";
					}
				}
				if (text2 != string.Empty)
				{
					text2 = text2.Substring(0, text2.Length - 1);
				}
				array2 = text2.Split("?".ToCharArray());
				if (base.CalculVersion(array2) == base.SignDataArchive)
				{
					return true;
				}
				return base.CalculVersion(array) == base.SignDataArchive;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// The steps run in this order because each needs the previous one's output. LoadFE leaves
		/// TRA.XML and the RSS table. CheckRssIntegrity builds temp_InfoRSF, which
		/// GenerateSecuredRssFile queries, and it also empties the workspace. RsaFileName is
		/// deleted whatever the outcome.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ExecuteProcess()
		{
			try
			{
				LogManager.trace("Domaine FactuRSF - méthode Process : Extraction du FE et contrôle du fichier TRA");
				LoadFE();
				LogManager.trace("Domaine FactuRSF - méthode Process : Chargement du fichier TRA en Base");
				base.Load_TRA();
				LogManager.trace("Domaine FactuRSF - méthode Process : Chargement du fichier RSS en Base");
				LoadStaFile();
				LogManager.trace("Domaine FactuRSF - méthode Process : Contrôle d'intégrité du fichier RSS");
				CheckRssIntegrity(base.RssFile);
				LogManager.trace("Domaine FactuRSF - méthode Process : Génération du fichier RSS Securisé");
				GenerateSecuredRssFile();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				base.DeleteIfExistsFile(base.RsaFileName);
			}
		}

		/// <summary>
		/// Does the same as Load_FE, then copies SAV.XML when present to extractRSSFileName and
		/// imports that copy as the RSS table. The target is deleted beforehand because File.Copy
		/// does not overwrite. TRA.XML is deliberately not deleted in the finally block, since
		/// Load_TRA and CheckRssIntegrity read it afterward.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadFE()
		{
			string text = base.WksDirName + "ERREUR_SIGN.TXT";
			string text2 = base.WksDirName + "TRA.XML";
			string text3 = base.WksDirName + "SAV.XML";
			string extractRSSFileName = base.WksDirName + "";
			try
			{
				base.DeleteIfExistsFile(text);
				base.DeleteIfExistsFile(text2);
				base.DeleteIfExistsFile(text3);
				base.DeleteIfExistsFile(extractRSSFileName);
				LogManager.trace("Domaine FactuRSF - méthode Load_FE : Récupération des informations du FE");
				RetrieveFEInfo();
				LogManager.trace("Domaine FactuRSF - méthode Load_FE : Récupération des fichiers");
				RetrieveArchive();
				if (File.Exists(text3))
				{
					File.Copy(text3, extractRSSFileName);
				}
				LogManager.trace("Domaine FactuRSF - méthode FE_Load : Chargement du fichier RSS en Base et contrôle d'intégrité");
				ImportExtractedRss(extractRSSFileName);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				base.DeleteIfExistsFile(text);
				base.DeleteIfExistsFile(text3);
				base.DeleteIfExistsFile(extractRSSFileName);
			}
		}

		/// <summary>
		/// Replaces the RSS table with the imported file. It creates an empty table when the import
		/// yields none, then adds the integer columns ID_EMETTEUR and `Numero administratif`.
		/// GenerateSecuredRssFile later filters and sorts on these columns.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ImportExtractedRss(string aDriverSource)
		{
			try
			{
				QUATEVIA.API.PP.UTILS.BD.AccesBD accesBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(base.ConnectionString);
				if (accesBD.TableExists("RSS"))
				{
					accesBD.doREQ_ACT("Drop Table RSS");
				}
				WriteExtractedRssSchema();
				accesBD.ImporterFichier(aDriverSource, "RSS", 1);
				if (!accesBD.TableExists("RSS"))
				{
					accesBD.doREQ_ACT("create table RSS (Settings_Import text,Line_Rss Long Text)");
				}
				accesBD.doREQ_ACT("alter table RSS add column ID_EMETTEUR int");
				accesBD.doREQ_ACT("alter table RSS add column `Numero administratif` int");
				// Access Mid is 1-based, so this takes characters 11 to 19 as the administrative
				// number and 1 to 9 as the emitter. Every row is filled but a heading row, whose
				// uppercased slice reads "NUMERODEM"; that row keeps both columns null.
				accesBD.doREQ_ACT("update RSS set `Numero administratif` = mid(Settings_Import,11,9), ID_EMETTEUR = mid(Settings_Import,1,9) where StrComp(ucase(Mid([Settings_Import],11,9)),\"NUMERODEM\") <> 0");
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Writes RSS.ini with the same fixed layout as the other schemas. Path.Combine is used
		/// here, so this path is valid even without a trailing separator. The other paths are built
		/// by concatenation and need WksDirName to end with one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteExtractedRssSchema()
		{
			try
			{
				string text = Path.Combine(base.WksDirName, "RSS.ini");
				base.DeleteIfExistsFile(text);
				using StreamWriter streamWriter = new StreamWriter(text, append: false, Encoding.Default);
				streamWriter.WriteLine("[RSS]");
				streamWriter.WriteLine("Format=FixedLength");
				streamWriter.WriteLine("DateTimeFormat=dd/mm/yy");
				streamWriter.WriteLine("Col1=NumAdm text width 9");
				streamWriter.WriteLine("Col2=TYPENUM text width 10");
				streamWriter.WriteLine("Col3=num text width 13");
				streamWriter.WriteLine("Col4=backup_message text");
				streamWriter.WriteLine("");
				streamWriter.WriteLine("");
				streamWriter.WriteLine("");
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Selects the RSS rows whose `Numero administratif` appears in temp_InfoRSF.FixNumAdm,
		/// ordered by ID_EMETTEUR. It copies each row's Line_Rss to RssFile + ".tmp" and writes a
		/// numbered record to tempIum.txt.tmp. It then points rssfile at the .tmp copy, builds
		/// tempIum.txt as the header followed by the records, and has GenFicSec produce EMSST99.TXT
		/// from it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateSecuredRssFile()
		{
			string text = base.ExportDirectory + "EMSST99.TXT";
			string text2 = base.WksDirName + "tempIum.txt";
			try
			{
				using OleDbConnection oleDbConnection = new OleDbConnection(base.ConnectionString);
				oleDbConnection.Open();
				using OleDbCommand oleDbCommand = new OleDbCommand();
				oleDbCommand.Connection = oleDbConnection;
				new QUATEVIA.API.PP.UTILS.BD.AccesBD(base.ConnectionString);
				string text3 = string.Format("EMSST99{0}{1}", base.Annee.ToString().PadRight(4, '0'), base.DateFinPeriode());
				base.DeleteIfExistsFile(text2);
				base.DeleteIfExistsFile(text2 + ".tmp");
				using (StreamWriter streamWriter = new StreamWriter(base.RssFile + ".tmp", append: false, Encoding.Default))
				{
					using StreamWriter streamWriter2 = new StreamWriter(text2 + ".tmp", append: false, Encoding.Default);
					oleDbCommand.CommandText = "Select * from RSS where `Numero administratif` in (Select FixNumAdm from temp_InfoRSF) ORDER BY ID_EMETTEUR ASC";
					using OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader();
					int num = 0;
					while (oleDbDataReader.Read())
					{
						// num counts the rows written, starting at 1, and becomes each record's
						// sequence field.
						num++;
						streamWriter2.WriteLine("{0}EMSST99{1}{2}{3}{4}{5}{6}", base.FINESS, num, oleDbDataReader["ID_EMETTEUR"], oleDbDataReader["ITEMP_TEXT"].ToString().Replace("\n", " ").Replace("\r", " ")
							.Replace("\t", " ")
							.Replace("|", " ")
							.Replace('\n', ' ')
							.Replace('\r', ' ')
							.Replace('\t', ' ')
							.Replace('|', ' '), oleDbDataReader["ITEMP_VALUE"], text3, oleDbDataReader["ITEMP_YEAR"]);
						streamWriter.WriteLine(oleDbDataReader["Line_Rss"]);
					}
				}
				rssfile = base.RssFile + ".tmp";
				// The records are first written to a .tmp file and then copied after the header,
				// because the header must open the file but is added only once all records exist.
				// The writers above are already closed, so ReadAllText sees complete content.
				using (StreamWriter streamWriter3 = new StreamWriter(text2, append: false, Encoding.Default))
				{
					streamWriter3.WriteLine(base.Entete);
					streamWriter3.Write(File.ReadAllText(text2 + ".tmp", Encoding.Default));
				}
				base.DeleteIfExistsFile(text2 + ".tmp");
				// A nonzero GenFicSec result raises DatimException. tempIum.txt is deleted in the
				// finally block either way.
				if (LEDDA_Engine.GenFicSec(text, text2) != 0)
				{
					throw new LEDDA_Engine.DatimException("La génération du fichier sécurisé a échoué");
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				base.DeleteIfExistsFile(text2);
			}
		}

		/// <summary>
		/// Runs DatabaseImporter.ImportDataPackage on TRA.XML, the given RSS file and SavDirName,
		/// and throws LeddaException for any nonzero code. It then rebuilds temp_InfoRSF with
		/// MINRSF and MAXRSF bound rows. The finally block empties the whole workspace, so later
		/// steps cannot rely on any file left there.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CheckRssIntegrity(string aFileToCompare)
		{
			string text = base.WksDirName + "TRA.XML";
			try
			{
				DatabaseImporter importer = new DatabaseImporter();
				importer.Progress = base.annee;
				int num = importer.ImportDataPackage(base.ConnectionString, base.InstallDir, base.WksDirName, ReferencesDirectory, text, aFileToCompare, base.SavDirName);
				if (num != 0)
				{
					throw new Quatevia.LEDDA.Common.LeddaException(GetErrorMessage(num));
				}
				QUATEVIA.API.PP.UTILS.BD.BDLib bDLib = new QUATEVIA.API.PP.UTILS.BD.BDLib(base.ConnectionString);
				if (bDLib.TableExists("temp_InfoRSF"))
				{
					bDLib.doREQ_ACT("Drop Table temp_InfoRSF");
				}
				// FixNumAdm is the first 8 characters of Num_Adm plus its last character; for
				// example, "1234567890" gives "123456780". GenerateSecuredRssFile matches RSS rows
				// against this column.
				bDLib.doREQ_ACT("create table temp_InfoRSF (Itemp_Code text, Itemp_Num integer, Statut_Final boolean, Num_Adm text, FixNumAdm as Mid(Num_Adm,1,8) & Mid(Num_Adm,len(Num_Adm),1))");
				bDLib.doREQ_ACT("CREATE INDEX  itemp_num ON temp_InfoRSF (Itemp_Num);");
				bDLib.doREQ_ACT("");
				double value = Convert.ToDouble(bDLib.doREQ_SEL("select min([Numero administratif]) from RSF"));
				double value2 = Convert.ToDouble(bDLib.doREQ_SEL("select max([Numero administratif]) from RSF"));
				bDLib.doREQ_ACT("Insert into temp_InfoRSF (Itemp_Code, Itemp_Num) values (\"MINRSF\"," + value.ToString() + ")");
				bDLib.doREQ_ACT("Insert into temp_InfoRSF (Itemp_Code, Itemp_Num) values (\"MAXRSF\"," + value2.ToString() + ")");
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				base.DeleteDirContent(base.WksDirName);
			}
		}

		/// <summary>
		/// Rebuilds the Sta table from StaFile. Each '|'-separated line becomes 12 spaces +
		/// characters 9–18 of the first field + the second field. For example,
		/// "ABCDEFGHI0123456789|msg" becomes 12 spaces then "0123456789msg". A line with no '|', or
		/// a first field shorter than 19 characters, throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadStaFile()
		{
			try
			{
				QUATEVIA.API.PP.UTILS.BD.BDLib bDLib = new QUATEVIA.API.PP.UTILS.BD.BDLib(base.ConnectionString);
				if (bDLib.TableExists("Sta"))
				{
					bDLib.doREQ_ACT("Drop Table Sta");
				}
				WriteSavSchema();
				// File.Delete does not throw when the file is absent, so this works on a first run
				// as long as the workspace exists.
				File.Delete(base.WksDirName + "SAVImport");
				using (StreamReader streamReader = new StreamReader(base.StaFile, Encoding.Default))
				{
					using StreamWriter streamWriter = new StreamWriter(base.WksDirName + "SAVImport", append: false, Encoding.Default);
					string value = string.Empty;
					while ((value = streamReader.ReadLine()) != null)
					{
						string[] array = value.Split("|".ToCharArray());
						streamWriter.WriteLine("            {0}{1}", array[0].Substring(9, 10), array[1]);
					}
				}
				bDLib.ImporterFichier(base.WksDirName + "SAVImport", "Sta", 1);
				// An empty Sta table is created if the import produced none, so the index and
				// later queries still find it.
				if (!bDLib.TableExists("Sta"))
				{
					bDLib.doREQ_ACT("create table Sta (Settings_Import text, Backup_Message text)");
				}
				bDLib.doREQ_ACT("create index backupmessage on Sta (Settings_Import)");
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Replaces STAImportSchema.ini with a three-column fixed layout for [Sta]: NumAdm 9
		/// characters, TYPENUM 10 and Dummy 13.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteSavSchema()
		{
			try
			{
				File.Delete(base.WksDirName + "STAImportSchema.ini");
				using StreamWriter streamWriter = new StreamWriter(base.WksDirName + "STAImportSchema.ini", append: false, Encoding.Default);
				streamWriter.WriteLine("[Sta]");
				streamWriter.WriteLine("Format=FixedLength");
				streamWriter.WriteLine("DateTimeFormat=dd/mm/yy");
				streamWriter.WriteLine("Col1=NumAdm text width 9");
				streamWriter.WriteLine("Col2=TYPENUM text width 10");
				streamWriter.WriteLine("Col3=Dummy text width 13");
				streamWriter.WriteLine("");
				streamWriter.WriteLine("");
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Returns every row of Tab_Right joined with droits where RightLevel is 0, ordered by
		/// ID_Right. Each row is a list of column values as strings in column order, and a DBNull
		/// becomes an empty string. When nothing matches, the result is an empty list, not null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<List<string>> RecupererActivite()
		{
			OleDbConnection oleDbConnection = null;
			OleDbCommand oleDbCommand = null;
			OleDbDataReader oleDbDataReader = null;
			List<List<string>> result = null;
			try
			{
				oleDbConnection = new OleDbConnection(base.ConnectionString);
				oleDbConnection.Open();
				oleDbCommand = new OleDbCommand();
				oleDbCommand.Connection = oleDbConnection;
				oleDbCommand.CommandText = "SELECT * FROM Tab_Right INNER JOIN droits ON Tab_Right.ID_Right = droits.ID_Right  WHERE RightLevel = 0 Order By Tab_Right.ID_Right";
				oleDbDataReader = oleDbCommand.ExecuteReader();
				result = new List<List<string>>();
				while (oleDbDataReader.Read())
				{
					List<string> list = new List<string>();
					for (int i = 0; i < oleDbDataReader.FieldCount; i++)
					{
						list.Add(oleDbDataReader.GetValue(i).ToString());
					}
					result.Add(list);
				}
				oleDbDataReader.Close();
				oleDbCommand.Dispose();
				oleDbConnection.Close();
				return result;
			}
			catch
			{
				throw;
			}
			finally
			{
				if (oleDbDataReader != null)
				{
					oleDbDataReader.Close();
				}
				if (oleDbConnection != null)
				{
					oleDbConnection.Close();
				}
			}
		}

		/// <summary>
		/// Public entry point. It requires FE_FileName to exist, creates the workspace if needed,
		/// creates the backup database with CreateDB, and then runs the full ExecuteProcess
		/// sequence.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Process()
		{
			try
			{
				LogManager.trace("Domaine FactuRSF - méthode Process");
				if (!File.Exists(base.FE_FileName))
				{
					throw new FileNotFoundException("File not found", base.FE_FileName);
				}
				if (!Directory.Exists(base.WksDirName))
				{
					Directory.CreateDirectory(base.WksDirName);
				}
				LogManager.trace("Domaine FactuRSF - méthode Process : Création base sauvegarde");
				base.CreateDB();
				LogManager.trace("Domaine FactuRSF - méthode Process : Exécution");
				ExecuteProcess();
				LogManager.trace("Domaine FactuRSF - méthode Process : Fin exécution");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Starts ReferencesDirectory as an empty string, so it is passed to DatabaseImporter as
		/// empty rather than null when no caller sets it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LEDDA_A()
		{
			this.referencesDirectory = string.Empty;
		}
	}
}
