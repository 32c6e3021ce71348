using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LEDDA.Tests
{
    public class ModuleBTests
    {
        /// <summary>
        /// Traiter du module B après celui du module A : l'onglet B reprend l'état du module A à
        /// sa mise en page, puis le traitement va jusqu'à la création de la base, faite de
        /// chaînes cachées, et l'erreur est affichée.
        /// </summary>
        [Fact]
        public void TraiterBApresLeModuleAVaJusquALaCreationDeLaBase()
        {
            string donnees = Outils.NouveauDossierDonnees();
            string dossier = Path.GetDirectoryName(donnees);
            string ldd = Outils.Livraison(dossier);
            Outils.Demarrer(fenetre =>
            {
                Outils.Champ<TextBox>(fenetre, "txtFileAProcessA").Text = ldd;
                Outils.Champ<TextBox>(fenetre, "txtReferentiel").Text = dossier;
                Outils.MessagesAffiches(() => Outils.Champ<Button>(fenetre, "btnTraiterA").PerformClick());

                // La mise en page de l'onglet B relie l'état du module A, arrêté avant la lecture
                // de TRA.XML : son type d'établissement manque et l'erreur est affichée.
                Outils.MessagesAffiches(() => Outils.Champ<TabControl>(fenetre, "tabControl").SelectedIndex = 1);
                Assert.Equal(dossier, Outils.Champ<TextBox>(fenetre, "txtModuleBDestOutput").Text);
                Outils.Champ<TextBox>(fenetre, "txtFileToProcessB").Text = ldd;

                // Les choix de l'onglet B tiennent aux mises en page suivantes de l'onglet.
                string sortie = Directory.CreateDirectory(Path.Combine(dossier, "sortie B")).FullName;
                string sauvegarde = Directory.CreateDirectory(Path.Combine(dossier, "sauvegarde B")).FullName;
                Outils.Champ<TextBox>(fenetre, "txtModuleBDestOutput").Text = sortie;
                Outils.Champ<TextBox>(fenetre, "txtModuleBSauvegarde").Text = sauvegarde;
                Outils.MessagesAffiches(() => Outils.Champ<TabPage>(fenetre, "tabModuleB").PerformLayout());
                Assert.Equal(ldd, Outils.Champ<TextBox>(fenetre, "txtFileToProcessB").Text);
                Assert.Equal(sortie, Outils.Champ<TextBox>(fenetre, "txtModuleBDestOutput").Text);
                Assert.Equal(sauvegarde, Outils.Champ<TextBox>(fenetre, "txtModuleBSauvegarde").Text);

                var messages = Outils.MessagesAffiches(() => Outils.Champ<Button>(fenetre, "btnTraiterB").PerformClick());

                Assert.Equal("ADOX : chaîne de connexion refusée, aucune source de données (Data Source=) : \"" + donnees + "\"", messages.Last());
            });
        }

        [Theory]
        [InlineData("fichier vide", "ASErrTxtFEProcessB")]
        [InlineData("sortie vide", "ASErrTxtRepProcessB")]
        [InlineData("sauvegarde absente", "ASErrDirNotFoundA")]
        [InlineData("fichier absent", "ASErrFileNotFoundA")]
        [InlineData("sortie absente", "ASErrDirNotFoundA")]
        public void TraiterBRefuseUnChampVideOuUnCheminAbsent(string cas, string ressource)
        {
            string donnees = Outils.NouveauDossierDonnees();
            string dossier = Path.GetDirectoryName(donnees);
            string ldd = Outils.Livraison(dossier);
            string absent = Path.Combine(dossier, "absent");
            string fichier = cas == "fichier vide" ? "" : cas == "fichier absent" ? absent + ".ldd" : ldd;
            string sortie = cas == "sortie vide" ? "" : cas == "sortie absente" ? absent : dossier;
            string sauvegarde = cas == "sauvegarde absente" ? absent : "";
            Outils.Demarrer(fenetre =>
            {
                Outils.Champ<TabControl>(fenetre, "tabControl").SelectedIndex = 1;
                Outils.Champ<TextBox>(fenetre, "txtFileToProcessB").Text = fichier;
                Outils.Champ<TextBox>(fenetre, "txtModuleBDestOutput").Text = sortie;
                Outils.Champ<TextBox>(fenetre, "txtModuleBSauvegarde").Text = sauvegarde;

                var messages = Outils.MessagesAffiches(() => Outils.Champ<Button>(fenetre, "btnTraiterB").PerformClick());

                Assert.Equal(new[] { string.Format(Outils.Ressource(ressource), cas == "fichier absent" ? fichier : absent) }, messages);
            });
        }
    }
}
