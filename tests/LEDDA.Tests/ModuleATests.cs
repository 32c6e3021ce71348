using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;
using QUATEVIA.API.PP.LEDDA;
using Xunit;

namespace LEDDA.Tests
{
    public class ModuleATests
    {
        /// <summary>
        /// Choix d'une livraison, comme trouverFichierExtraction_Click : la livraison est
        /// décompressée dans le dossier de travail, puis la lecture s'arrête sur le nom de
        /// fichier bâti sans le réglage du dossier de travail (chaîne cachée 0). Un second
        /// choix remplace les fichiers déjà extraits.
        /// </summary>
        [Fact]
        public void LeChoixDUneLivraisonLExtraitPuisSArreteSurLaChaineCachee()
        {
            string donnees = Outils.NouveauDossierDonnees();
            string ldd = Outils.Livraison(Path.GetDirectoryName(donnees));
            for (int choix = 0; choix < 2; choix++)
            {
                LEDDA_A leddaA = new LEDDA_A();
                leddaA.FE_FileName = ldd;
                leddaA.ReferencesDirectory = Application.StartupPath + @"\Referentiels";
                leddaA.SavDirName = "";
                leddaA.InstallDir = Application.StartupPath;
                leddaA.ExportDirectory = "";

                FileNotFoundException arret = Assert.Throws<FileNotFoundException>(() => leddaA.RetrieveFEInfo());

                Assert.Equal(donnees, leddaA.WksDirName);
                Assert.Equal(donnees + "ERREUR_SIGN.TXT", arret.FileName);
                Assert.Equal(File.ReadAllText(Path.Combine(Path.GetDirectoryName(donnees), "livraison", "TRA.XML")), File.ReadAllText(Path.Combine(donnees, "TRA.XML")));
            }
        }

        /// <summary>
        /// Traiter du module A, par son bouton : une fois ses contrôles passés, le traitement va
        /// jusqu'à la création de la base, dont la chaîne de connexion est faite de chaînes
        /// cachées, et l'erreur est affichée.
        /// </summary>
        [Fact]
        public void TraiterAVaJusquALaCreationDeLaBase()
        {
            string donnees = Outils.NouveauDossierDonnees();
            string ldd = Outils.Livraison(Path.GetDirectoryName(donnees));
            Outils.Demarrer(fenetre =>
            {
                Outils.Champ<TextBox>(fenetre, "txtFileAProcessA").Text = ldd;
                Outils.Champ<TextBox>(fenetre, "txtReferentiel").Text = Path.GetDirectoryName(donnees);

                var messages = Outils.MessagesAffiches(() => Outils.Champ<Button>(fenetre, "btnTraiterA").PerformClick());

                Assert.Equal(new[] { "ADOX : chaîne de connexion refusée, aucune source de données (Data Source=) : \"" + donnees + "\"" }, messages);
                Assert.Equal(ldd, Outils.Champ<LEDDA_A>(fenetre, "leddaA").FE_FileName);
            });
        }

        /// <summary>
        /// Reconnaissance d'une archive LEDDARSF_*.zip et de son .rsa par leur signature, dans un
        /// dossier de travail dont le chemin porte un tiret (« ledda-tests »).
        /// </summary>
        [Fact]
        public void UneArchiveSeReconnaitQuandLeCheminPorteUnTiret()
        {
            string donnees = Outils.NouveauDossierDonnees();
            string dossier = Path.GetDirectoryName(donnees);
            Assert.Contains("-", donnees);
            string zip = Directory.CreateDirectory(Path.Combine(dossier, "zip")).FullName;
            string rsa = Directory.CreateDirectory(Path.Combine(dossier, "rsa")).FullName;
            File.WriteAllText(Path.Combine(zip, "A.TRA"), "facturation");
            File.WriteAllText(Path.Combine(rsa, "B.SEC"), "résumés");
            string archive = Path.Combine(dossier, "LEDDARSF_1.zip");
            ZipFile.CreateFromDirectory(zip, archive);
            ZipFile.CreateFromDirectory(rsa, Path.Combine(dossier, "LEDDARSF_1.rsa"));
            LEDDA_A leddaA = new LEDDA_A();
            typeof(LEDDA_Engine).GetField("signdata", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(leddaA, new QUATEVIA.API.PP.UTILS.ControlIntegrite().CalculVersion(new[] { Path.Combine(zip, "A.TRA"), Path.Combine(rsa, "B.SEC") }));

            object reconnue = typeof(LEDDA_A).GetMethod("IsMatchingArchive", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(leddaA, new object[] { archive });

            Assert.Equal(true, reconnue);
        }

        /// <summary>
        /// Deux accès à la base gardent chacun leur chaîne de connexion.
        /// </summary>
        [Fact]
        public void DeuxAccesALaBaseGardentChacunLeurChaine()
        {
            QUATEVIA.API.PP.UTILS.BD.BDLib premiere = new QUATEVIA.API.PP.UTILS.BD.BDLib("Data Source=premiere.mdb");
            new QUATEVIA.API.PP.UTILS.BD.BDLib("Data Source=seconde.mdb");

            Assert.Equal("Data Source=premiere.mdb", premiere.ConnectionString);
        }

        [Theory]
        [InlineData("livraison vide", "ASErrTxtFEProcessA")]
        [InlineData("export vide", "ASErrTxtRefProcessA")]
        [InlineData("sauvegarde absente", "ASErrDirNotFoundA")]
        [InlineData("livraison absente", "ASErrFileNotFoundA")]
        [InlineData("export absent", "ASErrDirNotFoundA")]
        public void TraiterARefuseUnChampVideOuUnCheminAbsent(string cas, string ressource)
        {
            string donnees = Outils.NouveauDossierDonnees();
            string dossier = Path.GetDirectoryName(donnees);
            string ldd = Outils.Livraison(dossier);
            string absent = Path.Combine(dossier, "absent");
            string livraison = cas == "livraison vide" ? "" : cas == "livraison absente" ? absent + ".ldd" : ldd;
            string export = cas == "export vide" ? "" : cas == "export absent" ? absent : dossier;
            string sauvegarde = cas == "sauvegarde absente" ? absent : "";
            Outils.Demarrer(fenetre =>
            {
                Outils.Champ<TextBox>(fenetre, "txtFileAProcessA").Text = livraison;
                Outils.Champ<TextBox>(fenetre, "txtReferentiel").Text = export;
                Outils.Champ<TextBox>(fenetre, "txtSauvegarde").Text = sauvegarde;

                var messages = Outils.MessagesAffiches(() => Outils.Champ<Button>(fenetre, "btnTraiterA").PerformClick());

                string attendu = string.Format(Outils.Ressource(ressource), cas == "livraison absente" ? livraison : absent);
                Assert.Equal(new[] { attendu }, messages);
                Assert.Null(Outils.Champ<LEDDA_A>(fenetre, "leddaA"));
            });
        }
    }
}
