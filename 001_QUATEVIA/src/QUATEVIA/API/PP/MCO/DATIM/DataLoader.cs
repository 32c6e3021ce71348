using System;
using System.Runtime.InteropServices;

namespace QUATEVIA.API.PP.MCO.DATIM
{
    /// <summary>
    /// Cette classe permet l'appel à des méthodes permetant l'importation d'un fichier externe
    /// lié à la production P2 et à son traitement par RefDATIM
    /// </summary>
    public class DataLoader
    {
        /// <summary>
        /// Chaine de connexion
        /// </summary>
        private string sConxString;

        /// <summary>
        /// Répertoire de travail de l'application
        /// </summary>
        private string sWksDir;

        #region "variables et méthodes externes"

        /// <summary>
        /// Native entry point that splits one stay summary file into four text tables inside the
        /// output directory, using one format descriptor per table. A nonzero return means failure.
        /// Strings are passed with the default marshalling, so the paths must suit the library's
        /// expected character set.
        /// </summary>
        [DllImport("rsa2csv.dll", EntryPoint = "rsa2csv", CallingConvention = CallingConvention.Cdecl)]
        private static extern int rsa2csv(string sNomFicEnt,
                                         string sNomRepOut,
                                         string sFmt_RSA_Fix,
                                         string sFmt_RSA_Dia,
                                         string sFmt_RSA_Act,
                                         string sFmt_RSA_Var);

        #endregion

        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        /// <param name="sConnexion">Chaine de connexion à la base de données</param>
        /// <param name="sRepTrav">Répertoire de travail</param>
        public DataLoader(string sConnexion, string sRepTrav)
        {
            this.sConxString = sConnexion;
            this.sWksDir = sRepTrav;
        }

        /// <summary>
        /// Méthode qui importe les fichiers de production dans la base
        /// </summary>
        /// <param name="sNomFic">Nom du fichier externe RSAX</param>
        public bool ImporterFicExt(string sNomFic, string sFmt, int iTypBD)
        {
            // By default the format descriptors are read from the "sys\fmt" folder under the
            // working directory. Example: working directory "C:\w" gives
            // "C:\w\sys\fmt\rsa_fix_214.fmt".
            return this.ImporterFicExt(sNomFic, this.sWksDir + "\\sys\\fmt", sFmt, iTypBD);
        }

        /// <summary>
        /// Imports one file end to end: optional pre-treatment, split into four tables, then load
        /// into T_RSA, T_VAR, T_DIA and T_ACT. It returns false on the first failing step and does
        /// not roll back the steps already done.
        /// </summary>
        public bool ImporterFicExt(string sNomFic, string RefFmt, string sFmt, int iTypBD)
        {
            /*
             * - '209' : RSA 2009
             * - '210' : RSA 2010
             * - '211' : RSA 2011
             * - '212' : RSA 2012
             * - '213' : RSA 2013
             * - '214' : RSA 2014
             */

            string sRepWrk = this.sWksDir;

            // sNomFicCur is the file actually handed to the splitter. It starts as the caller's
            // file and may be replaced by the pre-treated file.
            string sFMT_RSA_Fix, sFMT_RSA_Dia, sFMT_RSA_Act, sFMT_RSA_Var, sNomFicCur = sNomFic;
            sFMT_RSA_Fix = sFMT_RSA_Dia = sFMT_RSA_Act = sFMT_RSA_Var = "";

            QUATEVIA.API.PP.DATIM.RSA.RSA2DATIM RSA2DATIM = new PP.DATIM.RSA.RSA2DATIM();

            // The code is trimmed before matching, so " 212" selects 212. An unrecognised code,
            // including an empty one, falls to the default branch and is handled as 214.
            switch (sFmt.Trim())
            {
                // Codes 209 and 210 pass the input file straight to the splitter without the
                // tt_RSA_DATIM step.
                case "209":
                    sFMT_RSA_Fix = RefFmt + "\\rsa_fix_209.fmt";
                    sFMT_RSA_Dia = RefFmt + "\\rsa_dia_209.fmt";
                    sFMT_RSA_Act = RefFmt + "\\rsa_act_209.fmt";
                    sFMT_RSA_Var = RefFmt + "\\rsa_var_209.fmt";
                    break;

                case "210":
                    sFMT_RSA_Fix = RefFmt + "\\rsa_fix_210.fmt";
                    sFMT_RSA_Dia = RefFmt + "\\rsa_dia_210.fmt";
                    sFMT_RSA_Act = RefFmt + "\\rsa_act_210.fmt";
                    sFMT_RSA_Var = RefFmt + "\\rsa_var_210.fmt";
                    break;
                    
                case "211":
                    sFMT_RSA_Fix = RefFmt + "\\rsa_fix_211.fmt";
                    sFMT_RSA_Dia = RefFmt + "\\rsa_dia_211.fmt";
                    sFMT_RSA_Act = RefFmt + "\\rsa_act_211.fmt";
                    sFMT_RSA_Var = RefFmt + "\\rsa_var_211.fmt";
					// From 211 onward the file is first rewritten by tt_RSA_DATIM, and a nonzero
					// return aborts the import before anything is split or loaded.
					if (RSA2DATIM.tt_RSA_DATIM(sNomFic, sWksDir) != 0)
						return false;
                    // The splitter then reads the rewritten file from its fixed name in the
                    // working directory, not the caller's file, so this name must match what
                    // tt_RSA_DATIM writes.
                    sNomFicCur = sRepWrk + "\\rsa_rtt.txt";
                    break;
                
                case "212":
                    sFMT_RSA_Fix = RefFmt + "\\rsa_fix_212.fmt";
                    sFMT_RSA_Dia = RefFmt + "\\rsa_dia_212.fmt";
                    sFMT_RSA_Act = RefFmt + "\\rsa_act_212.fmt";
                    sFMT_RSA_Var = RefFmt + "\\rsa_var_212.fmt";
                    if (RSA2DATIM.tt_RSA_DATIM(sNomFic, sWksDir) != 0)
						return false;
                    sNomFicCur = sRepWrk + "\\rsa_rtt.txt";
                    break;
                
                case "213":
                    sFMT_RSA_Fix = RefFmt + "\\rsa_fix_213.fmt";
                    sFMT_RSA_Dia = RefFmt + "\\rsa_dia_213.fmt";
                    sFMT_RSA_Act = RefFmt + "\\rsa_act_213.fmt";
                    sFMT_RSA_Var = RefFmt + "\\rsa_var_213.fmt";
                    if (RSA2DATIM.tt_RSA_DATIM(sNomFic, sWksDir) != 0)
						return false;
					sNomFicCur = sRepWrk + "\\rsa_rtt.txt";
                    break;
                
                case "214":
                    sFMT_RSA_Fix = RefFmt + "\\rsa_fix_214.fmt";
                    sFMT_RSA_Dia = RefFmt + "\\rsa_dia_214.fmt";
                    sFMT_RSA_Act = RefFmt + "\\rsa_act_214.fmt";
                    sFMT_RSA_Var = RefFmt + "\\rsa_var_214.fmt";
                    if (RSA2DATIM.tt_RSA_DATIM(sNomFic, sWksDir) != 0)
						return false;
                    sNomFicCur = sRepWrk + "\\rsa_rtt.txt";
                    break;
                
                default:
                    // The default branch uses the 214 descriptors, so files of any later format
                    // are parsed with the 214 layout.
                    sFMT_RSA_Fix = RefFmt + "\\rsa_fix_214.fmt";;
                    sFMT_RSA_Dia = RefFmt + "\\rsa_dia_214.fmt";;
                    sFMT_RSA_Act = RefFmt + "\\rsa_act_214.fmt";;
                    sFMT_RSA_Var = RefFmt + "\\rsa_var_214.fmt";;
                    if (RSA2DATIM.tt_RSA_DATIM(sNomFic, sWksDir) != 0)
						return false;
                    sNomFicCur = sRepWrk + "\\rsa_rtt.txt";
                    break;
            }


            // The split must succeed first, because the four loads below read the text files it
            // writes into the working directory.
            if (this.rsaTocsv(sNomFicCur, sRepWrk, sFMT_RSA_Fix, sFMT_RSA_Dia, sFMT_RSA_Act, sFMT_RSA_Var) != 0)
                return false;

            //Chargement dans la base des fichiers bruts
            QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new PP.UTILS.BD.AccesBD(this.sConxString);

            // Tables are loaded in the fixed order T_RSA, T_VAR, T_DIA, T_ACT. If one load fails,
            // the tables loaded before it stay in the database.
            if (!accBD.ImporterFichier(sRepWrk = this.sWksDir + "\\rsa_fix.txt", "T_RSA", iTypBD))
                return false;

            if (!accBD.ImporterFichier(sRepWrk = this.sWksDir + "\\rsa_var.txt", "T_VAR", iTypBD))
                return false;

            if (!accBD.ImporterFichier(sRepWrk = this.sWksDir + "\\rsa_dia.txt", "T_DIA", iTypBD))
                return false;

            if (!accBD.ImporterFichier(sRepWrk = this.sWksDir + "\\rsa_act.txt", "T_ACT", iTypBD))
                return false;

            return true;
        }

        /// <summary>
        /// Méthode d'appel de la fonction externe rsa2csv.dll permettant
        /// de décomposer le fichier RSAX en 4 fichiers d'entrée pour la
        /// table T_RSA de DATIM en utilisant les fonctions du codage libre
        /// de l'QUATEVIA
        /// </summary>
        /// <param name="sNomFicEnt">Nom du fichier RSAX</param>
        /// <param name="sNomRepOut">Répertoire de travail</param>
        /// <param name="sFmt_RSA_Fix">Nom du fichier décrivant le format des lignes FIX</param>
        /// <param name="sFmt_RSA_Dia">Nom du fichier décrivant le format des lignes DIA</param>
        /// <param name="sFmt_RSA_Act">Nom du fichier décrivant le format des lignes ACT</param>
        /// <param name="sFmt_RSA_Var">Nom du fichier décrivant le format des lignes VAR</param>
        /// <returns></returns>
        private int rsaTocsv(string sNomFicEnt,
                             string sNomRepOut,
                             string sFmt_RSA_Fix,
                             string sFmt_RSA_Dia,
                             string sFmt_RSA_Act,
                             string sFmt_RSA_Var)
        {
            // Exceptions from the native call are rethrown to the caller. A nonzero return code is
            // passed back unchanged.
            try
            {
                return DataLoader.rsa2csv(sNomFicEnt,
                                  sNomRepOut,
                                  sFmt_RSA_Fix,
                                  sFmt_RSA_Dia,
                                  sFmt_RSA_Act,
                                  sFmt_RSA_Var);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
