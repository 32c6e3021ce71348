/*
 * Checks the main window's last commands by starting the real program with Outils.Demarrer, after
 * Outils.NouveauDossierDonnees gives it a fresh data folder. Each test clicks a private control,
 * read by reflection, inside the running message loop. The About test inspects the label texts of
 * the one open APropos form. The quit test expects the window to be hidden and gone from
 * Application.OpenForms.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LEDDA.Tests
{
    /// <summary>
    /// Le reste de la fenêtre : « À propos » par le menu Aide, Quitter par le bouton et par le
    /// menu Fichier.
    /// </summary>
    public class FenetreTests
    {
        [Fact]
        public void LeMenuAideOuvreLAProposDuProduit()
        {
            Outils.NouveauDossierDonnees();
            Outils.Demarrer(fenetre =>
            {
                Outils.Champ<ToolStripMenuItem>(fenetre, "aProposToolStripMenuItem").PerformClick();

                // Single fails if the click opened no About form or more than one.
                APropos aPropos = Application.OpenForms.OfType<APropos>().Single();
                string[] textes = aPropos.Controls.OfType<Label>().Select(l => l.Text).ToArray();
                Assert.Contains("LEDDA", textes);
                // The expected version is read from frmTraitement's assembly, so the label must
                // match whatever version the build stamps.
                Assert.Contains("Version " + typeof(frmTraitement).Assembly.GetName().Version, textes);
            });
        }

        [Theory]
        [InlineData("btQuiter")]
        [InlineData("quitterToolStripMenuItem")]
        public void QuitterFermeLaFenetre(string commande)
        {
            Outils.NouveauDossierDonnees();
            Outils.Demarrer(fenetre =>
            {
                // This is read as object because btQuiter is a Button and the menu entry is a
                // ToolStripItem, and each type has its own PerformClick.
                object controle = Outils.Champ<object>(fenetre, commande);
                if (controle is Button)
                {
                    ((Button)controle).PerformClick();
                }
                else
                {
                    ((ToolStripItem)controle).PerformClick();
                }

                Assert.False(fenetre.Visible);
                Assert.DoesNotContain(fenetre, Application.OpenForms.Cast<Form>());
            });
        }
    }
}
