using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LEDDA.Tests
{
    /// <summary>
    /// Aides des tests : dossier de travail propre à chaque test, accès aux contrôles privés de la
    /// fenêtre, relevé des boîtes de message et livraison .ldd faite pour le test.
    /// </summary>
    internal static class Outils
    {
        /// <summary>
        /// Pointe ApplicationData (XDG_CONFIG_HOME sous Mono) sur un dossier neuf, puisque le
        /// moteur y travaille et le vide ; rend ce dossier.
        /// </summary>
        public static string NouveauDossierDonnees()
        {
            string racine = Path.Combine(Path.GetTempPath(), "ledda-tests", Guid.NewGuid().ToString("N"));
            string donnees = Path.Combine(racine, "config");
            Directory.CreateDirectory(donnees);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", donnees);
            Assert.Equal(donnees, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            // L'état du module A vu par LEDDA_B est statique : chaque test repart sans état.
            new QUATEVIA.API.PP.LEDDA.LEDDA_B().Statemod_a = null;
            return donnees;
        }

        public static T Champ<T>(object objet, string nom)
        {
            return (T)objet.GetType().GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objet);
        }

        public static string Ressource(string nom)
        {
            return new System.Resources.ResourceManager("LEDDA.Properties.Resources", typeof(frmTraitement).Assembly).GetString(nom);
        }

        public static void FixerChamp(object objet, string nom, object valeur)
        {
            objet.GetType().GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objet, valeur);
        }

        /// <summary>
        /// Texte de chaque boîte de message affichée depuis le démarrage (chacune est fermée).
        /// </summary>
        private static readonly List<string> messages = new List<string>();

        /// <summary>
        /// Lance l'action dans le programme démarré et rend le texte des boîtes de message qu'elle
        /// a affichées.
        /// </summary>
        public static List<string> MessagesAffiches(Action action)
        {
            int debut = messages.Count;
            action();
            Application.DoEvents();
            return messages.Skip(debut).ToList();
        }

        /// <summary>
        /// Démarre le programme par son point d'entrée (Program.Main) et, la fenêtre principale
        /// affichée, lui applique l'action dans sa boucle de messages, puis ferme les fenêtres.
        /// Toute boîte de message est relevée puis fermée.
        /// </summary>
        public static void Demarrer(Action<frmTraitement> pendant)
        {
            Exception erreur = null;
            bool lancee = false;
            bool faite = false;
            int attente = 0;
            messages.Clear();
            using (Timer minuterie = new Timer { Interval = 50 })
            {
                minuterie.Tick += delegate
                {
                    foreach (Form boite in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        messages.Add((string)boite.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(boite));
                        boite.Close();
                    }
                    frmTraitement fenetre = Application.OpenForms.OfType<frmTraitement>().FirstOrDefault();
                    if (lancee || ((fenetre == null || !fenetre.Visible) && ++attente < 200))
                    {
                        return;
                    }
                    lancee = true;
                    // L'action part de la boucle de messages, hors de ce Tick, pour que la
                    // minuterie continue de relever les boîtes de message qu'elle affiche.
                    Application.OpenForms[0].BeginInvoke(new MethodInvoker(delegate
                    {
                        try
                        {
                            Assert.NotNull(fenetre);
                            Assert.True(fenetre.Visible);
                            pendant(fenetre);
                            faite = true;
                        }
                        catch (Exception ex)
                        {
                            erreur = ex;
                        }
                        foreach (Form ouverte in Application.OpenForms.Cast<Form>().ToArray())
                        {
                            ouverte.Close();
                        }
                    }));
                };
                minuterie.Start();
                // Le mutex nommé d'un démarrage précédent de ce processus n'est libéré qu'à sa
                // finalisation ; sinon ce démarrage se croirait une seconde instance.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                typeof(frmTraitement).Assembly.EntryPoint.Invoke(null, new object[0]);
            }
            if (erreur != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(erreur).Throw();
            }
            Assert.True(faite);
        }

        /// <summary>
        /// Livraison .ldd : TRA.XML, SAV.XML et ERREUR_SIGN.TXT, qui porte l'empreinte des deux
        /// premiers calculée par ControlIntegrite.CalculHashFiles.
        /// </summary>
        public static string Livraison(string dossier)
        {
            string sources = Path.Combine(dossier, "livraison");
            Directory.CreateDirectory(sources);
            string tra = Path.Combine(sources, "TRA.XML");
            string sav = Path.Combine(sources, "SAV.XML");
            File.WriteAllText(tra, "<FICHIER><BS><RFCD>2C</RFCD><RFCF>SIGNDONNEES</RFCF><R9115>750000001</R9115><R9116>2015</R9116>"
                + "<R0961>3</R0961><R0957>False</R0957><R0958>False</R0958><R0959>False</R0959><R0954>2</R0954><R0953>1</R0953></BS>"
                + "<CLES><R0955>NON PARAMETREE</R0955><R0955>CLE-ACTIVE</R0955></CLES></FICHIER>");
            File.WriteAllText(sav, "AccuserReception ligne de sauvegarde du test, assez longue pour les découpes.");
            File.WriteAllText(Path.Combine(sources, "ERREUR_SIGN.TXT"), new QUATEVIA.API.PP.UTILS.ControlIntegrite().CalculHashFiles(new[] { tra, sav }) + Environment.NewLine);
            string ldd = Path.Combine(dossier, "livraison.ldd");
            ZipFile.CreateFromDirectory(sources, ldd);
            return ldd;
        }
    }
}
