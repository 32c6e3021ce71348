/*
 * Checks that a module A state saved in the work folder is read back whole when the main window
 * switches to tab B. The test fills every string, int and bool field declared by LEDDA_A and
 * LEDDA_Engine. It serializes the state to SOAP XML, encrypts it into PP_Export.dll.config, starts
 * the program and compares every field of the state read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QUATEVIA.API.PP.LEDDA;
using QUATEVIA.API.PP.MCO.LEDDA.UTILS;
using Xunit;

namespace LEDDA.Tests
{
    public class EtatTests
    {
        private static IEnumerable<FieldInfo> ChampsDeLEtat()
        {
            // GetFields with these flags does not return private fields declared in a base type,
            // so the fields of LEDDA_Engine are listed separately and concatenated.
            return typeof(LEDDA_A).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .Concat(typeof(LEDDA_Engine).GetFields(BindingFlags.NonPublic | BindingFlags.Instance));
        }

        /// <summary>
        /// L'état du module A enregistré chiffré dans le dossier de travail (PP_Export.dll.config,
        /// clé lue par LEDDA_B) revient, tous ses champs compris, à la mise en page de l'onglet B
        /// du programme démarré, qui en remplit ses champs.
        /// </summary>
        [Fact]
        public void LOngletBReprendLEtatEnregistreDuModuleA()
        {
            string donnees = Outils.NouveauDossierDonnees();
            LEDDA_A etat = new LEDDA_A();
            int nombre = 0;
            foreach (FieldInfo champ in ChampsDeLEtat())
            {
                if (champ.FieldType == typeof(string))
                {
                    // Each string holds its field's name plus an "é", so swapped fields or a lost
                    // non-ASCII character would fail the comparison.
                    champ.SetValue(etat, "valeur de " + champ.Name + " é");
                }
                else if (champ.FieldType == typeof(int))
                {
                    // Int fields get distinct values 1, 2, 3… in field order. Fields of any other
                    // type keep their defaults.
                    champ.SetValue(etat, ++nombre);
                }
                else if (champ.FieldType == typeof(bool))
                {
                    champ.SetValue(etat, true);
                }
            }
            string clair = Path.Combine(Path.GetDirectoryName(donnees), "etat.xml");
            OutilsSerialisation.Serialisation(clair, etat);
            // The file holds the state's XML, encrypted under the key "MCO" and base-64 encoded,
            // followed by a line end that the decoder skips.
            File.WriteAllText(donnees + "PP_Export.dll.config", CryptoQuatevia.EncryptString("MCO", File.ReadAllText(clair)) + Environment.NewLine);

            Outils.Demarrer(fenetre =>
            {
                // Selecting index 1 opens tab B, which makes the program read the saved state.
                Outils.MessagesAffiches(() => Outils.Champ<TabControl>(fenetre, "tabControl").SelectedIndex = 1);

                // NotSame shows that the state LEDDA_B returns is a new object built from the
                // file, not the one written.
                LEDDA_A relu = new LEDDA_B().Statemod_a;
                Assert.NotSame(etat, relu);
                foreach (FieldInfo champ in ChampsDeLEtat())
                {
                    Assert.Equal(champ.GetValue(etat), champ.GetValue(relu));
                }
                // Tab B's text boxes show the FINESS and NomTypEtab values from the saved state.
                Assert.Equal(etat.FINESS, Outils.Champ<TextBox>(fenetre, "txtIdeFinessB").Text);
                Assert.Equal(etat.NomTypEtab, Outils.Champ<TextBox>(fenetre, "txtTypeETabB").Text);
            });
        }
    }
}
