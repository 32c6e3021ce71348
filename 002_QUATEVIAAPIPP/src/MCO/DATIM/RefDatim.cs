/*
 * Loads a reference kit into a database and derives fingerprints from its files. ImporterKitRef
 * runs IntegrerKit, and so does every read of ReferenceSign or ReferencesVersionInfo. IntegrerKit
 * extracts the kit into the reftmp folder under WksDirectory, then drops, recreates and fills
 * GES_REF_DATIM from the extracted XML, then imports each listed text file into the table named on
 * its row. The two getters then hash the extracted files and, in a finally block, empty reftmp.
 * FileName, ConnectionString and WksDirectory must therefore be set before any of these runs, and
 * every read repeats the whole import.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using QUATEVIA.API.PP.UTILS;
using QUATEVIA.API.PP.UTILS.BD;
using System.Security.Cryptography;

namespace QUATEVIA.API.PP.MCO.DATIM {
    public class RefDATIM {
        private string nomfickitref;
        private string cnxstr;
        private string refrep;
        /// <summary>
        /// Filled only by CalcRefSig, as refkitverinfo is only by CalcRefInfo; each getter
        /// recomputes its value on every read and never returns an earlier result.
        /// </summary>
        private string sigofrefkit;
        private string refkitverinfo;
        private string wksdir;

        public string FileName {
            get {
                return nomfickitref;
            }
            set {
                nomfickitref=value;
            }
        }

        public string ConnectionString {
            get {
                return cnxstr;
            }
            set {
                cnxstr=value;
            }
        }

        public string ReferenceDir {
            get {
                return refrep;
            }
            set {
                refrep=value;
            }
        }

        /// <summary>
        /// Each read drops and re-imports GES_REF_DATIM before hashing, so it writes to the
        /// database and throws RefDATIMException if the kit cannot be extracted or imported.
        /// </summary>
        public string ReferenceSign {
            get {
                CalcRefSig();
                return sigofrefkit;
            }
        }

        /// <summary>
        /// Besides re-importing the kit, each read rewrites the SIGN column of GES_REF_DATIM with
        /// fresh file hashes.
        /// </summary>
        public string ReferencesVersionInfo {
            get {
                CalcRefInfo();
                return refkitverinfo;
            }
        }
        
        public string WksDirectory {
            get {
                return wksdir;
            }
            set {
                wksdir=value;
            }
        }

        public RefDATIM() {
            nomfickitref=string.Empty;
            cnxstr=string.Empty;
            refrep=string.Empty;
            sigofrefkit=string.Empty;
            refkitverinfo=string.Empty;
            wksdir=string.Empty;
        }

        /// <summary>
        /// A missing kit file throws FileNotFoundException before anything is extracted. On success
        /// or failure, the files left in reftmp are deleted, but the folder itself and any
        /// subfolders stay.
        /// </summary>
        public void ImporterKitRef() {
            string refdir=WksDirectory + @"\reftmp";
            try {
                if (File.Exists(FileName)) {
                    IntegrerKit();
                } else {
                    throw new FileNotFoundException("Kit de références introuvable", FileName);
                }
            } catch (Exception x) {
                throw x;
            } finally {
                this.DeleteDirContent(refdir);
            }
        }
        
        private void Import2BD() {
            BDLib cmdservice;
            DataSet ds=null;
            DataSet dscopy=null;
            OleDbConnection cnx=null;
            OleDbDataAdapter da=null;
            OleDbCommand cmd=null;
            string refdir=WksDirectory + @"\reftmp";
            try {
                cmdservice=new BDLib(ConnectionString);
                cmdservice.doREQ_ACT("DROP TABLE GES_REF_DATIM");
                // These column widths match the parameter sizes given below, so changing one means
                // changing the other.
                cmdservice.doREQ_ACT("CREATE TABLE GES_REF_DATIM (NOMREF TEXT(85),TABLEBD TEXT(80),NOVER TEXT(50),SIGN TEXT(50),FICTXT TEXT(85),LIBELLE TEXT(255),INSIGN TEXT(1))");
                ds=new DataSet();
                dscopy=new DataSet();
                cnx=new OleDbConnection(ConnectionString);
                cnx.Open();
                da=new OleDbDataAdapter("SELECT * FROM GES_REF_DATIM", ConnectionString);
                cmd=new OleDbCommand("INSERT INTO GES_REF_DATIM (NOMREF,TABLEBD,NOVER,SIGN,FICTXT,LIBELLE,INSIGN) VALUES (NOMREF,TABLEBD,NOVER,SIGN,FICTXT,LIBELLE,INSIGN)", cnx);
                // The schema is read before the data so that the XML rows take the typed columns
                // of the xsd.
                dscopy.ReadXmlSchema(refdir + @"\ges_ref_datim.xsd");
                dscopy.ReadXml(refdir + @"\ges_ref_datim.xml");
                da.Fill(ds, "GES_REF_DATIM");
                // Each parameter takes its value from the same-named column of the row being
                // saved.
                cmd.Parameters.Add("@NOMREF", OleDbType.VarChar, 85, "NOMREF");
                cmd.Parameters.Add("@TABLEBD", OleDbType.VarChar, 80, "TABLEBD");
                cmd.Parameters.Add("@NOVER", OleDbType.VarChar, 50, "NOVER");
                cmd.Parameters.Add("@SIGN", OleDbType.VarChar, 50, "SIGN");
                cmd.Parameters.Add("@FICTXT", OleDbType.VarChar, 85, "FICTXT");
                cmd.Parameters.Add("@LIBELLE", OleDbType.VarChar, 255, "LIBELLE");
                cmd.Parameters.Add("@INSIGN", OleDbType.VarChar, 1, "INSIGN");
                da.InsertCommand=cmd;
                // Merge copies the XML rows into ds, and Update then writes ds's table back
                // through the insert command.
                ds.Merge(dscopy);
                da.Update(ds, "GES_REF_DATIM");
                ds.AcceptChanges();
                // The command object is reused, on the connection opened above, to list the files;
                // tables are imported in TABLEBD order.
                cmd.CommandText="SELECT FICTXT,TABLEBD FROM GES_REF_DATIM ORDER BY TABLEBD";
                OleDbDataReader res=null;
                res=cmd.ExecuteReader();
                while (res.Read()) {
                    // CheminReference rejects any FICTXT that resolves outside reftmp before the
                    // file is passed to ImporterFichier.
                    cmdservice.ImporterFichier(CheminReference(refdir, res["FICTXT"].ToString()), res["TABLEBD"].ToString(), 1);
                }
                res.Close();
                dscopy.Dispose();
                ds.Dispose();
                cmd.Dispose();
                da.Dispose();
                cnx.Dispose();
            }
            catch (Exception x) {
                // The wrapper carries the original message and the original's own inner exception,
                // not the caught exception itself.
                throw new RefDATIMException(x.Message, x.InnerException);
            } finally {
                if (ds != null)
                    ds.Dispose();
                if (dscopy != null)
                    dscopy.Dispose();
                if (cnx != null) {
                    cnx.Close();
                    cnx.Dispose();
                }
                if (da != null)
                    da.Dispose();
                if (cmd != null)
                    cmd.Dispose();
            }
        }

        private void IntegrerKit() {
            EchSec cSec=new EchSec();
            string refdir=WksDirectory + @"\reftmp";
            try {
                if (!Directory.Exists(refdir))
                    Directory.CreateDirectory(refdir);
                // ExtractFicSec receives the kit path and refdir. Import2BD then expects
                // ges_ref_datim.xsd, ges_ref_datim.xml and each FICTXT file to be in refdir.
                cSec.ExtractFicSec(this.FileName, refdir);
                this.Import2BD();
            } catch (Exception x) {
                throw new RefDATIMException(x.Message, x.InnerException);
            }
        }
        
        /// <summary>
        /// Resolves nom against dir and refuses anything that lands outside it. With dir
        /// C:\w\reftmp, 'a.txt' gives C:\w\reftmp\a.txt, while '..\a.txt' or a rooted 'D:\x'
        /// resolves elsewhere and throws. The check uses the normalised path, but the returned
        /// value is the unnormalised dir + '\' + nom.
        /// </summary>
        private static string CheminReference(string dir, string nom) {
            // The trailing separator stops a sibling folder such as reftmp2 from passing the
            // prefix test.
            string baseFull=Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full=Path.GetFullPath(Path.Combine(baseFull, nom));
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                throw new RefDATIMException("Fichier hors du répertoire de références : " + nom);
            return dir + @"\" + nom;
        }

        /// <summary>
        /// Deletes only the top-level files, clearing the read-only flag first because File.Delete
        /// refuses read-only files. A missing folder is a no-op.
        /// </summary>
        private void DeleteDirContent(string DirName) {
            try {
                if (!Directory.Exists(DirName))
                    return;
                string[] saFile=Directory.GetFiles(DirName);
                foreach (string f in saFile) {
                    if ((File.GetAttributes(f) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        File.SetAttributes(f, FileAttributes.Normal);
                    File.Delete(f);
                }
            } catch (Exception x) {
                throw x;
            }
        }
        
        private void CalcRefSig() {
            BDLib cmdservice;
            OleDbConnection cnx=null;
            OleDbCommand cmd=null;
            OleDbDataReader res=null;
            string[] saSignKit;
            string refdir=WksDirectory + @"\reftmp";
            try {
                this.IntegrerKit();
                cnx=new OleDbConnection(ConnectionString);
                cnx.Open();
                cmdservice=new BDLib(ConnectionString);
                // The array is sized from a COUNT with the same INSIGN filter as the query that
                // fills it.
                saSignKit=new string[Convert.ToInt32(cmdservice.doREQ_SEL("SELECT COUNT(*) FROM GES_REF_DATIM WHERE INSIGN='Y'"))];
                // Ordering by FICTXT keeps the signature independent of the order rows were stored
                // in the table.
                cmd=new OleDbCommand("SELECT FICTXT FROM GES_REF_DATIM WHERE INSIGN='Y' ORDER BY FICTXT", cnx);
                int count=0;
                res=cmd.ExecuteReader();
                while (res.Read()) {
                    saSignKit[count]=CheminReference(refdir, res["FICTXT"].ToString());
                    count++;
                }
                ControlIntegrite ctlint=new ControlIntegrite();
                // CalculVersion hashes each flagged file and then the list of those hashes, so
                // changing any flagged file's content, or which files are flagged, changes the
                // signature.
                this.sigofrefkit=ctlint.CalculVersion(saSignKit);
                res.Close();
                cmd.Dispose();
                cnx.Dispose();
            } catch (Exception x) {
                throw new RefDATIMException(x.Message, x.InnerException);
            } finally {
                if (cnx != null) {
                    cnx.Close();
                    cnx.Dispose();
                }
                if (cmd != null)
                    cmd.Dispose();
                if (res != null)
                    res.Close();

                // This runs even on failure, because IntegrerKit leaves the extracted files in
                // reftmp.
                this.DeleteDirContent(refdir);
            }
        }

        private void CalcRefInfo() {
            BDLib cmdservice;
            OleDbConnection cnx=null;
            OleDbCommand cmd=null;
            OleDbDataReader res=null;
            string refdir=WksDirectory + @"\reftmp";
            try {
                this.IntegrerKit();
                cnx=new OleDbConnection(ConnectionString);
                cnx.Open();
                cmdservice=new BDLib(ConnectionString);
                cmd=new OleDbCommand("SELECT FICTXT,TABLEBD FROM GES_REF_DATIM ORDER BY TABLEBD", cnx);
                ControlIntegrite ctlint=new ControlIntegrite();
                res=cmd.ExecuteReader();
                while (res.Read()) {
                    // Rows are updated by TABLEBD, so rows that share a TABLEBD all end up with
                    // the hash of the last of them read. The hash contains only 0-9 and A-V and
                    // needs no quote escaping; TABLEBD has its quotes doubled.
                    cmdservice.doREQ_ACT("UPDATE GES_REF_DATIM SET SIGN='" + ctlint.CalculHashFile(CheminReference(refdir, res["FICTXT"].ToString()))
                        + "' WHERE TABLEBD='" + res["TABLEBD"].ToString().Replace("'", "''") + "'");
                }
                // The result is the XML of a dataset named REF_INFO, holding each entry's name,
                // version, fresh hash and label, ordered by NOMREF.
                this.refkitverinfo=cmdservice.doREQ_SEL_DS("SELECT NOMREF,NOVER,SIGN,LIBELLE FROM GES_REF_DATIM ORDER BY NOMREF", "REF_INFO").GetXml();
                res.Close();
                cmd.Dispose();
                cnx.Dispose();
            } catch (Exception x) {
                throw new RefDATIMException(x.Message, x.InnerException);
            } finally {
                if (cnx != null) {
                    cnx.Close();
                    cnx.Dispose();
                }
                if (cmd != null)
                    cmd.Dispose();
                if (res != null)
                    res.Close();

                this.DeleteDirContent(refdir);
            }
        }
    }

    /// <summary>
    /// Thrown by RefDATIM when kit extraction, import, a path check or hashing fails.
    /// </summary>
    public class RefDATIMException : Exception {
        public RefDATIMException() :
            base() {
        }

        public RefDATIMException(string message) :
            base(message) {
        }

        public RefDATIMException(string message, Exception inner) :
            base(message, inner) {
        }
    }
}
