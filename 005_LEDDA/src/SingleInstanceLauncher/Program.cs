using System;
using System.Windows.Forms;
using LEDDA;

namespace SingleInstanceLauncher
{
    static class Program
    {
        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [STAThread]
        private static void Main()
        {
            bool createdNew;
            string key = ProtectedStrings.StringTable.Get(11844);
            // The named mutex is created already owned, so createdNew is true only for the first
            // running copy; any later copy gets false and shows the warning instead.
            System.Threading.Mutex mut = new System.Threading.Mutex(true, key, out createdNew);
            if (createdNew)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Bootstrapper.StartupInitializer.Initialize();
                // Sous Mono, sans ce gestionnaire, une exception non gérée de la fenêtre (ainsi au
                // Load, quand VERSION.txt manque) arrête la boucle de messages ; sous Windows la
                // boîte d'exception par défaut laisse continuer. L'exception est écrite sur la
                // sortie d'erreur et la fenêtre reste ouverte.
                Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs e) { Console.Error.WriteLine(e.Exception); };
                Application.Run(new frmTraitement());
                // This call after Run keeps the mutex referenced while the window is open, and
                // lets the next launch start.
                mut.ReleaseMutex();
            }
            else
            {
                MessageBox.Show(ProtectedStrings.StringTable.Get(11928), ProtectedStrings.StringTable.Get(12012), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
