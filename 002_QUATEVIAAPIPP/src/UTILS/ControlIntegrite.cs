/*
 * Computes MD5 fingerprints of files and buffers, each written as 32 characters drawn from 0-9 and
 * A-V, and uses them to write and check manifests. Each of the 16 hash bytes is turned into a
 * 10-digit binary string by IntToBin, then into two characters by BinToBase32. CalculHashFiles and
 * CalculVersion combine several files through a temporary file and hash that file. GenereManifeste
 * and GenereManifesteMulti store a fingerprint as the first line of a manifest, which
 * VerifieIntegrite compares with a fresh hash of a file.
 */
using System;
using System.IO;
using System.CodeDom.Compiler;
using System.Security.Cryptography;

namespace QUATEVIA.API.PP.UTILS {
    public class ControlIntegrite {

        /// <summary>
        /// Hashes the files' contents joined in array order into one temporary file, so the same
        /// files in another order give another fingerprint. An empty list, or any read or write
        /// failure, gives an empty string rather than an exception; the temporary file is removed
        /// either way.
        /// </summary>
        public string CalculHashFiles(string[] sFilesPath) {
            if (sFilesPath.Length == 0) {
                return "";
            }
            TempFileCollection cTemp = new TempFileCollection();
            FileStream cTempFile = null;
            try {
                string sHash="";
                cTemp.AddFile(cTemp.BasePath + "~ctlint.tmp", false);
                cTempFile = new FileStream(cTemp.BasePath + "~ctlint.tmp", FileMode.Create);
                for (int i = 0; i < sFilesPath.Length; i++) {
                    // Read access only: a read-only file, or one another process reads, is hashed too.
                    FileStream cFichier = new FileStream(sFilesPath[i], FileMode.Open, FileAccess.Read);
                    // Each file is read whole and appended with no separator. Because file
                    // boundaries leave no mark, the same bytes split differently across files give
                    // the same fingerprint.
                    byte[] aBuf=new byte[cFichier.Length];
                    cFichier.Read(aBuf, 0, (int)cFichier.Length);
                    cTempFile.Write(aBuf, 0, (int)cFichier.Length);
                    cTempFile.Flush();
                    cFichier.Close();
                }
                cTempFile.Close();
                sHash = CalculHashFile(cTemp.BasePath + "~ctlint.tmp");
                return sHash;
            }
            catch (Exception) {
                return "";
            }
            finally {
                if (cTempFile != null) {
                    cTempFile.Close();
                }
                cTemp.Delete();
            }
        }

        /// <summary>
        /// For example, byte 255 becomes '0011111111', split as 00111 and 11111, giving '7V'; byte
        /// 0 gives '00'. Since a byte never exceeds 255, the first character of each pair is 0-7.
        /// Unlike CalculHashFiles, an unreadable file throws here.
        /// </summary>
        public string CalculHashFile(string sFilePath) {
            string sHash="";
            FileStream cFichier = new FileStream(sFilePath, FileMode.Open, FileAccess.Read);
            MD5 cMD5=new MD5CryptoServiceProvider();
            byte[] abyHash=cMD5.ComputeHash(cFichier);
            cFichier.Close();
            for (int i = 0; i < abyHash.Length; i++) {
                sHash=sHash + BinToBase32(IntToBin(System.Convert.ToInt32(abyHash[i]), 10));
            }
            return sHash;
        }

        /// <summary>
        /// Uses the same encoding as CalculHashFile, applied to an in-memory buffer.
        /// </summary>
        public string CalculHashBuf(byte[] aTable) {
            string sHash="";
            MD5 cMD5=new MD5CryptoServiceProvider();
            byte[] abyHash=cMD5.ComputeHash(aTable);
            for (int i = 0; i < abyHash.Length; i++) {
                sHash=sHash + BinToBase32(IntToBin(System.Convert.ToInt32(abyHash[i]), 10));
            }
            return sHash;
        }

        /// <summary>
        /// Pads on the left with zeros to a multiple of 5 and maps each 5-bit group through
        /// tabCorIntBase32. For example, '101' becomes '00101', which is 5, giving '5'; an empty
        /// string gives an empty string.
        /// </summary>
        public string BinToBase32(string sValue) {
            int iLenght;
            string sRes="";
            string sTmp="";
            iLenght=sValue.Length;
            if (iLenght%5 != 0) {
                iLenght = (iLenght/5 + 1)*5;
            }
            sTmp = sValue.PadLeft(iLenght, '0');
            for (int i = 0; i < (iLenght)/5; i++) {
                sRes=sRes + tabCorIntBase32[BinToInt(sTmp.Substring(5*i, 5))];
            }
            return sRes;
        }

        /// <summary>
        /// Reads digits most significant first, doubling the running total at each step: '10110'
        /// goes 1, 2, 5, 11, 22. A non-digit character makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public int BinToInt(string sValue) {
            int iRes=0;
            for (int i = 0; i < sValue.Length; i++) {
                iRes = System.Convert.ToInt32(sValue.Substring(i, 1)) + 2*iRes;
            }
            return iRes;
        }

        /// <summary>
        /// Recurses on iValue/2 with one digit less and pads only the leading digit, so the result
        /// is iNbDigit wide when the value fits. For example, IntToBin(5, 4) goes 5, 2, 1 and gives
        /// '0101'. Bytes at width 10 always fit.
        /// </summary>
        public string IntToBin(int iValue, int iNbDigit) {
            if (iValue/2 == 0) {
                return(System.Convert.ToString(iValue%2).PadLeft(iNbDigit, '0'));
            } else {
                return(IntToBin(iValue/2, iNbDigit - 1) + System.Convert.ToString(iValue%2));
            }
        }

        /// <summary>
        /// Writes one hash per line, in list order, as UTF-8, then hashes that file, so the order
        /// of saLstFic matters. An empty list still yields a 32-character result, and an unreadable
        /// file throws rather than returning an empty string.
        /// </summary>
        public string CalculVersion(string[] saLstFic) {
            string sSign="";
            TempFileCollection cTemp = new TempFileCollection();
            // Registering the name with keepFile set to false lets cTemp.Delete remove the file.
            cTemp.AddFile(cTemp.BasePath + "~signver.tmp", false);
            StreamWriter sw = new StreamWriter(cTemp.BasePath + "~signver.tmp", false, System.Text.Encoding.UTF8);
            try {
                for (int i = 0; i < saLstFic.Length; i++) {
                    sw.WriteLine(CalculHashFile(saLstFic[i]));
                }
                sw.Close();
                sSign = CalculHashFile(cTemp.BasePath + "~signver.tmp");
            } finally {
                // A file that cannot be hashed still closes the writer and removes the temporary file.
                sw.Close();
                cTemp.Delete();
            }
            return sSign;
        }

        /// <summary>
        /// Writes the file's fingerprint as the manifest's only line; any failure, including an
        /// unreadable file, returns false instead of throwing.
        /// </summary>
        public bool GenereManifeste(string sFilePath, string sFileManifestePath) {
            try {
                string sValeur = CalculHashFile(sFilePath);
                StreamWriter sw = new StreamWriter(sFileManifestePath);
                sw.WriteLine(sValeur);
                sw.Close();
                return true;
            } catch (Exception) {
                return false;
            }
        }

        public bool GenereManifesteMulti(string[] sFilePath, string sFileManifestePath) {
            try {
                string sValeur=CalculHashFiles(sFilePath);
                // An empty fingerprint means a listed file could not be read: no manifest is written.
                if (sValeur == "") {
                    return false;
                }
                StreamWriter sw=new StreamWriter(sFileManifestePath);
                sw.WriteLine(sValeur);
                sw.Close();
                return true;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Matches what GenereManifeste writes for the same unchanged file. Unlike the writers, a
        /// missing manifest or file throws here.
        /// </summary>
        public bool VerifieIntegrite(string sFilePath, string sFileManifestePath) {
            StreamReader sr=new StreamReader(sFileManifestePath);
            string sValeur=sr.ReadLine();
            sr.Close();
            return (sValeur == CalculHashFile(sFilePath));
        }

        /// <summary>
        /// The index is the 5-bit value: 0-9 map to digits and 10-31 to A-V.
        /// </summary>
        private char[] tabCorIntBase32={'0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F','G','H','I','J','K','L','M','N','O','P','Q','R','S','T','U','V'};
    }
}
