/*
 * Checks both preview buttons when the report data exists only as XML saved without a schema. Each
 * test writes a typed dataset to the fresh data folder and points a new LEDDA_A at that file. It
 * then shares that instance through the static LEDDA_B.Statemod_a before clicking. The report form
 * opened by the click must carry the resource title and show the saved rows in its grid.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUATEVIA.API.PP.LEDDA;
using Xunit;

namespace LEDDA.Tests
{
    /// <summary>
    /// Aperçus : quand la table du bilan est vide, le bouton la recharge du XML enregistré
    /// (sans schéma) et montre ses lignes sous le titre du rapport.
    /// </summary>
    public class PrevisualisationTests
    {
        [Fact]
        public void LApercuARelitLeBilanEnregistreEtMontreSesActivites()
        {
            // This runs first because NouveauDossierDonnees also clears the static module A state
            // that the test sets later inside the window.
            string donnees = Outils.NouveauDossierDonnees();
            dsModuleA bilan = new dsModuleA();
            // The second value of each row is the one expected later under the grid's "libelle"
            // column.
            bilan.ACTIVITE.Rows.Add("1", "Séjours MCO", "10", "12", "11", "Ok", "a.csv");
            bilan.ACTIVITE.Rows.Add("2", "Séances", "3", "4", "3", "", "");
            string xml = Path.Combine(donnees, "dsMA.xml");
            // IgnoreSchema writes only the row data, so the preview has to read it back into its
            // own dataset's schema.
            bilan.WriteXml(xml, XmlWriteMode.IgnoreSchema);
            LEDDA_A leddaA = new LEDDA_A();
            leddaA.CheminDsModuleA = xml;
            Outils.Demarrer(fenetre =>
            {
                // The window's private leddaA field and the static LEDDA_B.Statemod_a get the same
                // instance, so either path finds CheminDsModuleA.
                Outils.FixerChamp(fenetre, "leddaA", leddaA);
                new LEDDA_B().Statemod_a = leddaA;

                Outils.MessagesAffiches(() => Outils.Champ<Button>(fenetre, "btnPrevisualiserA").PerformClick());

                frmReportView rapport = Application.OpenForms.OfType<frmReportView>().Single();
                Assert.Equal(Outils.Ressource("ASReportLeddaA"), rapport.Text);
                Label titre = rapport.Controls.OfType<Label>().Single();
                DataGridView grille = rapport.Controls.OfType<DataGridView>().Single();
                Assert.Equal(rapport.Text, titre.Text);
                // The title label must end at or above the grid's top edge, so the two do not
                // overlap.
                Assert.True(titre.Bottom <= grille.Top);
                Assert.Equal(new[] { "Séjours MCO", "Séances" }, grille.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["libelle"].Value));
            });
        }

        [Fact]
        public void LApercuBRelitLeBilanEnregistreEtMontreSesActrss()
        {
            string donnees = Outils.NouveauDossierDonnees();
            dsModuleB bilan = new dsModuleB();
            bilan.ACTRSS.Rows.Add("7", "0000000042");
            string xml = Path.Combine(donnees, "dsMB.xml");
            bilan.WriteXml(xml, XmlWriteMode.IgnoreSchema);
            LEDDA_A leddaA = new LEDDA_A();
            leddaA.CheminDsModuleB = xml;
            Outils.Demarrer(fenetre =>
            {
                // The second tab is selected first, so the B preview is clicked from its own page.
                Outils.Champ<TabControl>(fenetre, "tabControl").SelectedIndex = 1;
                new LEDDA_B().Statemod_a = leddaA;

                Outils.MessagesAffiches(() => Outils.Champ<Button>(fenetre, "btnPrevisuB").PerformClick());

                frmReportView rapport = Application.OpenForms.OfType<frmReportView>().Single();
                Assert.Equal(Outils.Ressource("ASReportLeddaB"), rapport.Text);
                DataGridView grille = rapport.Controls.OfType<DataGridView>().Single();
                // Single fails unless exactly one ACTRSS row reached the grid, and the leading
                // zeros must come back unchanged as text.
                Assert.Equal("0000000042", grille.Rows.Cast<DataGridViewRow>().Single().Cells["NumRss"].Value);
            });
        }
    }
}
