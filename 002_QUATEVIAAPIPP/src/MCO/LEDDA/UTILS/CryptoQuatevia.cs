using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QUATEVIA.API.PP.MCO.LEDDA.UTILS {
    /// <summary>
    /// Chiffrement d'un texte par une clé (AES, clé tirée du SHA-256 de la clé donnée, vecteur
    /// d'initialisation tiré au hasard et placé en tête). Le résultat est en base 64 ;
    /// DecipherString avec la même clé rend le texte d'origine.
    /// </summary>
    public static class CryptoQuatevia {

        public static string EncryptString(string cle, string texte) {
            using (Aes aes = CreerAes(cle)) {
                aes.GenerateIV();
                using (MemoryStream sortie = new MemoryStream()) {
                    sortie.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream crypto = new CryptoStream(sortie, aes.CreateEncryptor(), CryptoStreamMode.Write)) {
                        byte[] octets = Encoding.UTF8.GetBytes(texte);
                        crypto.Write(octets, 0, octets.Length);
                    }
                    return Convert.ToBase64String(sortie.ToArray());
                }
            }
        }

        public static string DecipherString(string cle, string texteChiffre) {
            // Les blancs (fin de ligne du fichier) sont ignorés par le décodage base 64.
            byte[] donnees = Convert.FromBase64String(texteChiffre);
            using (Aes aes = CreerAes(cle)) {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(donnees, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform dechiffreur = aes.CreateDecryptor()) {
                    byte[] clair = dechiffreur.TransformFinalBlock(donnees, iv.Length, donnees.Length - iv.Length);
                    return Encoding.UTF8.GetString(clair);
                }
            }
        }

        private static Aes CreerAes(string cle) {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create()) {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(cle));
            }
            return aes;
        }
    }
}
