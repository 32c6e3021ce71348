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
                // Under Mono an unhandled exception of the window (at Load, when VERSION.txt is
                // missing) ends the message loop when no handler is set; on Windows the default
                // exception box lets it go on. The exception is written to the error output and
                // the window stays open.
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
