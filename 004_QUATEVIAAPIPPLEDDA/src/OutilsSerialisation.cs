using System.IO;
using System.Runtime.Serialization.Formatters.Soap;

namespace QUATEVIA.API.PP.LEDDA
{
    /// <summary>
    /// Sauvegarde et relecture de l'état d'un traitement ([Serializable]) dans un fichier XML
    /// (format SOAP), tous ses champs compris.
    /// </summary>
    public static class OutilsSerialisation
    {
        public static void Serialisation(string chemin, object objet)
        {
            using (FileStream flux = new FileStream(chemin, FileMode.Create, FileAccess.Write))
            {
                new SoapFormatter().Serialize(flux, objet);
            }
        }

        public static object Deserialisation(string chemin)
        {
            using (FileStream flux = new FileStream(chemin, FileMode.Open, FileAccess.Read))
            {
                return new SoapFormatter().Deserialize(flux);
            }
        }
    }
}
