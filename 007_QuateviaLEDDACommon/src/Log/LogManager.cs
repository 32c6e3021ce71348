using System;
using System.IO;

namespace Quatevia.Common.Log
{
    /// <summary>
    /// Journal de l'application : chaque appel ajoute une ligne datée au fichier LEDDA.log, rangé
    /// dans le dossier LEDDA des données locales de l'utilisateur (hors du répertoire de travail,
    /// que les traitements vident).
    /// </summary>
    public static class LogManager
    {
        private static readonly object verrou = new object();

        private static string CheminJournal
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LEDDA"), "LEDDA.log");
            }
        }

        public static void fatal(string message)
        {
            Ecrire("FATAL", message);
        }

        public static void trace(string message)
        {
            Ecrire("TRACE", message);
        }

        private static void Ecrire(string niveau, string message)
        {
            lock (verrou)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(CheminJournal));
                File.AppendAllText(CheminJournal, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + niveau + " " + message + Environment.NewLine);
            }
        }
    }
}
