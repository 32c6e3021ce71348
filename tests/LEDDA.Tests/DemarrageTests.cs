/*
 * Starts the program on a new data folder and checks that the main window has exactly one
 * TabControl, with the pages "Module A" then "Module B".
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LEDDA.Tests
{
    public class DemarrageTests
    {
        [Fact]
        public void LaFenetrePrincipaleSOuvreAvecSesDeuxOnglets()
        {
            Outils.NouveauDossierDonnees();
            Outils.Demarrer(fenetre =>
            {
                TabControl onglets = fenetre.Controls.OfType<TabControl>().Single();
                Assert.Equal(new[] { "Module A", "Module B" }, onglets.TabPages.Cast<TabPage>().Select(p => p.Text));
            });
        }
    }
}
