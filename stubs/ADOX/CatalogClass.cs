// Stand-in for the ADOX COM library (Microsoft ADO Extensions), which is not available here.
// It is not the real catalogue: Create only makes the empty database file named by the
// connection string's "Data Source=" and returns an object; no table is ever defined in it.
using System;
using System.IO;

namespace ADOX
{
    public class CatalogClass
    {
        /// <summary>
        /// Crée le fichier de base nommé par "Data Source=" et rend un objet non nul. Une chaîne
        /// sans Data Source est refusée, comme ADOX la refuse.
        /// </summary>
        public object Create(string connectString)
        {
            string source = null;
            foreach (string partie in (connectString ?? string.Empty).Split(';'))
            {
                int egal = partie.IndexOf('=');
                if (egal > 0 && partie.Substring(0, egal).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    source = partie.Substring(egal + 1).Trim();
                }
            }
            if (string.IsNullOrEmpty(source))
            {
                throw new ArgumentException("ADOX : chaîne de connexion refusée, aucune source de données (Data Source=) : \"" + connectString + "\"");
            }
            File.WriteAllBytes(source, new byte[0]);
            return new object();
        }
    }
}
