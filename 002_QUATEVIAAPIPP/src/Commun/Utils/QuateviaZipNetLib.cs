using System.IO;
using System.IO.Compression;

namespace QUATEVIA.API.PP.Commun.Utils {
    /// <summary>
    /// Décompression d'une archive zip (livraison .ldd, archive LEDDARSF_*.zip) dans un dossier :
    /// les sous-dossiers de l'archive sont gardés, les fichiers déjà présents sont remplacés.
    /// </summary>
    public class QuateviaZipNetLib {

        private string zipFileName = string.Empty;
        private string outputFolder = string.Empty;

        public string ZipFileName {
            get { return zipFileName; }
            set { zipFileName = value; }
        }

        public string OutputFolder {
            get { return outputFolder; }
            set { outputFolder = value; }
        }

        public void Unzip() {
            Directory.CreateDirectory(outputFolder);
            using (ZipArchive archive = ZipFile.OpenRead(zipFileName)) {
                foreach (ZipArchiveEntry entree in archive.Entries) {
                    string cible = Path.Combine(outputFolder, entree.FullName.Replace('\\', '/'));
                    // Une entrée sans nom de fichier est un dossier de l'archive.
                    if (entree.Name.Length == 0) {
                        Directory.CreateDirectory(cible);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(cible));
                    entree.ExtractToFile(cible, true);
                }
            }
        }
    }
}
