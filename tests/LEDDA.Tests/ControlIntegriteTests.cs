/*
 * Tests ControlIntegrite's file fingerprints against an independent calculation: the MD5 of the
 * data, written as 32 characters from a 32-symbol alphabet. The tests check that several files are
 * hashed as the concatenation of their bytes in order, and that a missing file gives an empty
 * string and stops the manifest from being written. They also check that the version is the
 * fingerprint of the per-file fingerprint lines, with file order mattering. Each test works in its
 * own new folder under the temp directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using QUATEVIA.API.PP.UTILS;
using Xunit;

namespace LEDDA.Tests
{
    /// <summary>
    /// Empreintes de ControlIntegrite, sur lesquelles reposent le contrôle d'une livraison
    /// (ERREUR_SIGN.TXT) et celui du programme au démarrage (VERSION.txt).
    /// </summary>
    public class ControlIntegriteTests
    {
        /// <summary>
        /// There are 32 symbols, one for each 5-bit value from 0 to 31.
        /// </summary>
        private const string Base32 = "0123456789ABCDEFGHIJKLMNOPQRSTUV";

        /// <summary>
        /// Calcul indépendant : MD5, puis chaque octet sur 10 bits, soit deux symboles de 5 bits.
        /// </summary>
        private static string Empreinte(byte[] donnees)
        {
            using (MD5 md5 = MD5.Create())
            {
                // o >> 5 takes the top 3 bits (0 to 7) and o & 31 takes the low 5 bits. So byte
                // 255 becomes "7V" (7 and 31), and byte 0 becomes "00". The 16 MD5 bytes give 32
                // characters.
                return string.Concat(md5.ComputeHash(donnees).Select(o => "" + Base32[o >> 5] + Base32[o & 31]));
            }
        }

        [Fact]
        public void LEmpreinteDesFichiersEstLeMd5DeLeurSuiteEnBase32()
        {
            // A fresh GUID-named folder keeps separate runs from sharing files.
            string dossier = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ledda-tests", Guid.NewGuid().ToString("N"))).FullName;
            string tra = Path.Combine(dossier, "TRA.XML");
            string sav = Path.Combine(dossier, "SAV.XML");
            File.WriteAllText(tra, "<FICHIER><BS><R9115>750000001</R9115></BS></FICHIER>");
            File.WriteAllText(sav, "sauvegarde");
            ControlIntegrite controle = new ControlIntegrite();

            string empreinte = controle.CalculHashFiles(new[] { tra, sav });

            // The expected value is one fingerprint over the TRA bytes followed by the SAV bytes,
            // not a combination of two separate fingerprints.
            Assert.Equal(Empreinte(File.ReadAllBytes(tra).Concat(File.ReadAllBytes(sav)).ToArray()), empreinte);
            Assert.Equal(32, empreinte.Length);
            // Changing one of the files must change the combined fingerprint.
            File.AppendAllText(sav, " modifiée");
            Assert.NotEqual(empreinte, controle.CalculHashFiles(new[] { tra, sav }));
            // A missing file makes the whole result empty, rather than a fingerprint of the files
            // that do exist.
            Assert.Equal("", controle.CalculHashFiles(new[] { tra, Path.Combine(dossier, "absent") }));

            // Un fichier qu'un autre lecteur tient ouvert se lit aussi.
            using (new FileStream(sav, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.Equal(Empreinte(File.ReadAllBytes(tra).Concat(File.ReadAllBytes(sav)).ToArray()), controle.CalculHashFiles(new[] { tra, sav }));
            }
        }

        [Fact]
        public void UnManifesteNEstPasEcritSiUnFichierManque()
        {
            string dossier = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ledda-tests", Guid.NewGuid().ToString("N"))).FullName;
            string tra = Path.Combine(dossier, "TRA.XML");
            string manifeste = Path.Combine(dossier, "ERREUR_SIGN.TXT");
            File.WriteAllText(tra, "<FICHIER/>");
            ControlIntegrite controle = new ControlIntegrite();

            // With a missing file, GenereManifesteMulti returns false and leaves no
            // ERREUR_SIGN.TXT. With every file present, the manifest's first line is the
            // fingerprint that CalculHashFiles gives.
            Assert.False(controle.GenereManifesteMulti(new[] { tra, Path.Combine(dossier, "absent") }, manifeste));
            Assert.False(File.Exists(manifeste));
            Assert.True(controle.GenereManifesteMulti(new[] { tra }, manifeste));
            Assert.Equal(controle.CalculHashFiles(new[] { tra }), File.ReadAllLines(manifeste)[0]);
        }

        [Fact]
        public void LaVersionEstLEmpreinteDeLaListeDesEmpreintesEnUtf8()
        {
            string dossier = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ledda-tests", Guid.NewGuid().ToString("N"))).FullName;
            string exe = Path.Combine(dossier, "LEDDA.exe");
            string dll = Path.Combine(dossier, "LEDDA_A.dll");
            File.WriteAllText(exe, "programme");
            File.WriteAllText(dll, "module A");
            // Each file's fingerprint goes on its own line, and every line ends with
            // Environment.NewLine.
            string lignes = Empreinte(File.ReadAllBytes(exe)) + Environment.NewLine + Empreinte(File.ReadAllBytes(dll)) + Environment.NewLine;

            string version = new ControlIntegrite().CalculVersion(new[] { exe, dll });

            // The version hashes the UTF-8 preamble (byte order mark) followed by the UTF-8 bytes
            // of those lines.
            Assert.Equal(Empreinte(Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(lignes)).ToArray()), version);
            // Swapping the file order changes the version, so callers must pass the files in a
            // fixed order.
            Assert.NotEqual(version, new ControlIntegrite().CalculVersion(new[] { dll, exe }));
        }
    }
}
