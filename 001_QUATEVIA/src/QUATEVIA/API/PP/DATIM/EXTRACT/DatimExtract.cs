using System;
using System.Data;
using System.IO;
using System.Data.OleDb;
using System.Text;
using QUATEVIA.API.PP.LEDDA;
using QUATEVIA.API.PP.MCO.DATIM;
using QUATEVIA.API.PP.UTILS.BD;
namespace QUATEVIA.API.PP.DATIM.EXTRACT
{
    /// <summary>
    /// Classe d'implémentation du traitement de filtrage des séjours selon le feullirage d'extraction
    /// comprenant :<br />
    /// - l'import des informations<br />
    /// - l'application de la recherche<br />
    /// - le traitement des anomalies
    /// </summary>
    /// <date>21-05-2004</date>
    /// <version>v4.4</version>
    internal class DatimExtract
    {
        /// <summary>
        /// Annee is separate from the iYear arguments and must be set before tt_FeuillExtract. It
        /// chooses the "m" or "T" form of the reference file name and whether type-5 activities are
        /// removed. Left at 0 it behaves like a year before 2007.
        /// </summary>
        private int _annee;

        /// <summary>
        /// Année de l'extraction hospitalisation
        /// </summary>
        public int Annee
        {
            set { _annee = value; }
            get { return _annee; }
        }
        /// <summary>
        /// Connverti un fichier de règles (format texte) en une chaîne C# (format texte)
        /// </summary>
        /// <param name="asTabRegles">chemin d'accès complet au fichier de règles RSA</param>
        /// <returns>chaîne du fichier texte au format C#</returns>
        private string GetRulesString(string asTabRegles, string sConnStr)
        {
            // Builds the full C# source of a DATIMRules class whose Main runs the rule body after
            // a fixed preamble of index creation and counts.
            System.Text.StringBuilder sb = new System.Text.StringBuilder("");
            // double Q de la chemin afin prendre en compte les répertoires de type "Application Files"
            sb.Append("using System;\n");
            sb.Append("using System.IO;\n");
            sb.Append("using System.Configuration;\n");
            sb.Append("using QUATEVIA.API.PP.MCO.DATIM;\n");
            sb.Append("using QUATEVIA.API.PP.UTILS.BD;\n");
            sb.Append("class DATIMRules\n");
            sb.Append("{\n");
            // This parameter order matches the arguments passed to ExecuteSource in
            // tt_FeuillExtract (connection string, iTypEtab, bSSR, bLS, bPSY).
            sb.Append("public void Main(string sConnStr,int iTypEtab,bool bPreSSR,bool bPreLS,bool bPrePSY)\n");
            sb.Append("{\n");
            sb.Append("//INITIALISATIONS\n");
            sb.Append("DATIMEngine oDE=new DATIMEngine(@\"" + sConnStr + "\",iTypEtab);\n");
            sb.Append("AccesBD oACBD=new AccesBD(@\"" + sConnStr + "\");\n");
            // Null DP values become six spaces before the DP index is built, so rules comparing DP
            // see a value rather than null.
            sb.Append("oACBD.doREQ_ACT(@\"UPDATE T_RSA SET DP='      '  WHERE DP IS NULL\");\n");
            // Relatifs aux simulations de groupage
            sb.Append("oACBD.doREQ_ACT(@\"CREATE INDEX idxGHM ON T_RSA(GHMGENRSA)\");\n");
            sb.Append("oACBD.doREQ_ACT(@\"CREATE INDEX idxDP ON T_RSA(DP) WITH IGNORE NULL\");\n");
            sb.Append("oACBD.doREQ_ACT(@\"CREATE INDEX idxDR ON T_RSA(DR) WITH IGNORE NULL\");\n");
            sb.Append("oACBD.doREQ_ACT(@\"CREATE INDEX idxDAS ON T_DAS(DAS)\");\n");
            sb.Append("//Absence de SSR, LS, PSY\n");
            sb.Append("string sAbsSSR, sAbsLS, sAbsPSY;\n");
            // The absence flags are strings "true"/"false" so the rule body can splice them
            // straight into text.
            sb.Append("sAbsSSR=sAbsLS=sAbsPSY=\"true\";\n");
            sb.Append("if (bPreSSR)\n");
            sb.Append("  sAbsSSR=\"false\";\n");
            sb.Append("if (bPreLS)\n");
            sb.Append("  sAbsLS=\"false\";\n");
            sb.Append("if (bPrePSY)\n");
            sb.Append("  sAbsPSY=\"false\";\n");
            sb.Append("//Nombre de RSA\n");
            sb.Append("int iNbRSA=Convert.ToInt32(oACBD.doREQ_SEL(\"SELECT COUNT(T_RSA.NOBS) FROM T_RSA\"));\n");
            sb.Append("string sNbRSA=\"\";\n");
            sb.Append("if (iNbRSA==0)\n");
            // A count of 0 becomes "1." so the value can serve as a divisor. Otherwise the count
            // gets a trailing dot, e.g. 250 gives "250.", which reads as a decimal literal.
            sb.Append("  sNbRSA=\"1.\";\n");
            sb.Append("else\n");
            sb.Append("  sNbRSA=iNbRSA.ToString()+\".\";\n");
            sb.Append("//Effectif hors 24/28/90\n");
            // The denominator leaves out RSA whose generated GHM starts with 24, 28 or 90. The
            // same zero-to-"1." rule follows.
            sb.Append("int iDenomH242890=Convert.ToInt32(oACB" +
                      "D.doREQ_SEL(\"SELECT COUNT(T_RSA.NOBS) FROM T_RSA WHERE (LEFT(T_RSA.GHMGENRSA,2) NOT IN ('24','28','90'))\"));\n");
            sb.Append("string sDenomH242890=\"\";\n");
            sb.Append("if (iDenomH242890==0)\n");
            sb.Append("  sDenomH242890=\"1.\";\n");
            sb.Append("else\n");
            sb.Append("  sDenomH242890=iDenomH242890.ToString()+\".\";\n");
            sb.Append("//LES TESTS \n");
            sb.Append("//-------------------------------------------\n");
            // This argument is appended as source text, not read as a file. At the call it is the
            // INFOACTIV content, so it must be statements that fit inside Main before the two
            // closing braces.
            sb.Append(asTabRegles);
            sb.Append("\n");
            sb.Append(" }\n");
            sb.Append("}\n");
            return sb.ToString();
        }
        /// <summary>
        /// Méthode d'intialisation du traitement implémenté (nettoyage, import...)
        /// </summary>
        /// <param name="sRepTrav">chemin d'accès physique sur le disque du répertoire de travail d'QUATEVIA+</param>
        /// <param name="InstallDir">chemin d'accès physique sur le disque du répertoire d'installation d'QUATEVIA+</param>
        /// <param name="sConnStr">chaîne de connexion ODBC à la BD dans laquelle sont importées les informations fichier RSA</param>
        /// <param name="fexml">chemin d'accès complet au fichier d'extraction au format xml</param>
        /// <param name="sNomFicRSA">chemin d'accès complet au fichier RSA</param>
        /// <param name="iYear">année de l'extraction DATIM</param>
        /// <returns>
        /// <ul>
        /// <li>0 : OK - traitement réussi</li>
        /// <li>1 : KO - problème de création d'une table dans la BD de traitement</li>
        /// <li>2 : KO - problème de création (ou de copie) du fichier d'extraction en local dans le répertoire de travail</li>
        /// <li>3 : KO - échec à l'import du fichier d'extraction</li>
        /// <li>4 : KO - échec à l'import du fichier RSA</li>
        /// </ul>
        /// </returns>
        private int init_tt(string sRepTrav, string InstallDir, string sConnStr, string fexml, string sNomFicRSA, int iYear)
        {

            System.IO.StreamWriter swfich = null;
            System.IO.StreamReader srfich = null;
            int iRet;
            QUATEVIA.API.PP.UTILS.BD.AccesBD oAccesBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(sConnStr);
            //Création de la table des résultats.
            oAccesBD.doREQ_ACT("DROP TABLE T_RESULDATIM");
            // The DROP result is ignored so a first run without the table goes on. Only a failed
            // CREATE stops the method, with code 1.
            if (oAccesBD.doREQ_ACT("CREATE TABLE T_RESULDATIM (TEST int,VALEUR int,SCORE int,ALERT int,CATETAB int,MOY int,STD int)") == false)
            {
                return 1;
            }
            //Création de la table des résultats spécifiques à EXTRACT.EXE
            oAccesBD.doREQ_ACT("DROP TABLE RES_RSA_ELUS");
            if (oAccesBD.doREQ_ACT("CREATE TABLE RES_RSA_ELUS (NOTEST int,NOBS int)") == false)
            {
                return 1;
            }
            //Création de la table des codes C/L/D Ambulatoires (CDAMINFO)
            oAccesBD.doREQ_ACT("DROP TABLE CDAMINFO");
            if (oAccesBD.doREQ_ACT("CREATE TABLE CDAMINFO (CODE text(30),acteincpt669 int)") == false)
            {
                return 1;
            }
            //Création de la table des numéros RSS (NORSS)
            oAccesBD.doREQ_ACT("DROP TABLE NORSS");
            if (oAccesBD.doREQ_ACT("CREATE TABLE NORSS (numrss text(30))") == false)
            {
                return 1;
            }

            //Création de la table d'import des feuillets d'extraction
            oAccesBD.doREQ_ACT("DROP TABLE FEUIL_EXTR");
            if (oAccesBD.doREQ_ACT("CREATE TABLE FEUIL_EXTR (signref TEXT(32),signdata TEXT(32),CPT SmallInt,FINESS TEXT(9),annee SmallInt,periode SmallInt, noactiv DOUBLE,typactiv SmallInt,effactiv DOUBLE,libactiv TEXT(255),infoactiv MEMO)") == false)
            {
                return 1;
            }
            //Création de la table des résultats de l'application des filtres d'extraction
            oAccesBD.doREQ_ACT("DROP TABLE RES_EXTRACT");
            if (oAccesBD.doREQ_ACT("CREATE TABLE RES_EXTRACT (CPT SmallInt,NOBS LONG)") == false)
            {
                return 1;
            }

            //Recopie du fichier d'extraction en local dans le répertoire de travail
            string str;
            try
            {
                //Suppression du fichier d'extension s'il existe déjà
                if (System.IO.File.Exists(sRepTrav + "\\" + "feuil_extr.xml"))
                {
                    System.IO.File.Delete(sRepTrav + "\\" + "feuil_extr.xml");
                }

                //Création du fichier feuil_extr.xml
                swfich = new System.IO.StreamWriter(sRepTrav + "\\" + "feuil_extr.xml", false, System.Text.Encoding.Default);
                //ouverture du fichier source : fexml

                srfich = new System.IO.StreamReader(fexml, System.Text.Encoding.Default);

                str = string.Empty;
                // The sheet is copied line by line with the default encoding into the work
                // directory. ReadXml below reads this copy, not fexml.
                while ((str = srfich.ReadLine()) != null)
                {
                    swfich.WriteLine(str);
                }
                srfich.Close();
                swfich.Close();

            }
            catch
            {
                // Both streams are closed here because the method returns 2 before reaching the
                // later finally block.
                if (srfich != null) srfich.Close();
                if (swfich != null) swfich.Close();
                return 2;
            }

            DataSet dsFeuillExtr = new DataSet();
            DataSet dsTemp = new DataSet();
            OleDbConnection conn = new OleDbConnection(sConnStr);
            //Dataset et Dataadapteur rapides
            OleDbDataAdapter oda = new OleDbDataAdapter("SELECT * FROM FEUIL_EXTR ORDER BY CPT", sConnStr);
            //Préparation des requètes d'insertion.
            OleDbCommand cmdInsert = new OleDbCommand("INSERT INTO FEUIL_EXTR (signref,signdata,CPT,FINESS,annee,periode,noactiv,typactiv,effactiv,libactiv,infoactiv) VALUES (@signref,@signdata,@CPT,@FINESS,@annee,@periode,@noactiv,@typactiv,@effactiv,@libactiv,@infoactiv)", conn);

            try
            {
                //Initialisation du jeu de données suivant le schéma et le format
                dsTemp.ReadXmlSchema(InstallDir + "\\sys\\feuil_extr.xsd");
                // The schema is loaded first so the XML columns get the xsd types before the rows
                // are read.
                dsTemp.ReadXml(sRepTrav + "\\feuil_extr.xml");

                //Chargement des données existantes.
                oda.Fill(dsFeuillExtr, "FEUIL_EXTR");

                //Ajouter les requêtes d'insertion.
                cmdInsert.Parameters.Add("@signref", OleDbType.VarChar, 32, "signref");
                cmdInsert.Parameters.Add("@signdata", OleDbType.VarChar, 32, "signdata");
                cmdInsert.Parameters.Add("@CPT", OleDbType.SmallInt, 0, "CPT");
                cmdInsert.Parameters.Add("@FINESS", OleDbType.VarChar, 9, "FINESS");
                cmdInsert.Parameters.Add("@annee", OleDbType.SmallInt, 0, "annee");
                cmdInsert.Parameters.Add("@periode", OleDbType.SmallInt, 0, "periode");
                cmdInsert.Parameters.Add("@noactiv", OleDbType.Double, 0, "noactiv");
                cmdInsert.Parameters.Add("@typactiv", OleDbType.SmallInt, 0, "typactiv");
                // The effactiv value is taken from the dataset column effactivnodoub, not from a
                // column named effactiv.
                cmdInsert.Parameters.Add("@effactiv", OleDbType.Double, 0, "effactivnodoub");
                cmdInsert.Parameters.Add("@libactiv", OleDbType.VarChar, 255, "libactiv");
                cmdInsert.Parameters.Add("@infoactiv", OleDbType.LongVarChar, 65535, "infoactiv");
                // OLE DB binds parameters by position, so the Add order above must follow the
                // VALUES list. Size 0 leaves fixed-width types at their own width.
                oda.InsertCommand = cmdInsert;
                //Rechargement des données suivant le schéma.

                dsFeuillExtr.Merge(dsTemp);
                //Mettre à jour le DataSet avec le datadapter.
                oda.Update(dsFeuillExtr, "FEUIL_EXTR");
                //Acceptation des modifications dans le DataSet.
                dsFeuillExtr.AcceptChanges();
                //Recherche du nombre d'activités de type '1', '2', '3' ou '4' pour savoir
                //si il faut ou non importer le fichier RSA (cela sert uniquement pour que le traitement DATIM soit plus rapide)
                if (Convert.ToInt32(oAccesBD.doREQ_SEL("SELECT COUNT(*) FROM FEUIL_EXTR WHERE (((FEUIL_EXTR.TYPACTIV) IN (1,2,3,4)))")) > 0)
                {
                    //Import du fichier RSA.
                    if (import_RSA(InstallDir + "\\fmt", sNomFicRSA, iYear, sConnStr, sRepTrav) == false)
                    {
                        return 4;
                    }
                    else
                    {
                        // Results are ignored, so an index that already exists does not stop the
                        // import. The generated rules script repeats the DP update and the GHM,
                        // DP, DR and DAS indexes.
                        oAccesBD.doREQ_ACT("CREATE INDEX idxNOBSRSA ON T_RSA(NOBS)");
                        oAccesBD.doREQ_ACT("CREATE INDEX idxNOBSDIA ON T_DIA(NOBS)");
                        oAccesBD.doREQ_ACT("CREATE INDEX idxNOBSACT ON T_ACT(NOBS)");
                        oAccesBD.doREQ_ACT("UPDATE T_RSA SET DP='      '  WHERE DP IS NULL");
                        oAccesBD.doREQ_ACT("CREATE INDEX idxGHM ON T_RSA(GHMGENRSA)");
                        oAccesBD.doREQ_ACT("CREATE INDEX idxDP ON T_RSA(DP) WITH IGNORE NULL");
                        oAccesBD.doREQ_ACT("CREATE INDEX idxDR ON T_RSA(DR) WITH IGNORE NULL");
                        oAccesBD.doREQ_ACT("CREATE INDEX idxDAS ON T_DAS(DAS)");
                        oAccesBD.doREQ_ACT("CREATE INDEX idxCODACT ON T_ACT(CODACT)");

                        //Suppression du 5eme type à partir de 2007
                        if (Annee >= 2007)
                        {
                            try
                            {
                                conn.Open();
                                OleDbCommand cmd = new OleDbCommand();
                                cmd.Connection = conn;
                                // Each type-5 INFOACTIV is itself a query. Only the first column
                                // of its first row is used, as the NOBS to delete.
                                cmd.CommandText = "SELECT infoactiv FROM FEUIL_EXTR WHERE typactiv = 5";
                                OleDbDataReader odbr = cmd.ExecuteReader();
                                OleDbCommand oCommand = new OleDbCommand();
                                while (odbr.Read())
                                {
                                    OleDbCommand oCmd = new OleDbCommand();
                                    oCmd.Connection = conn;
                                    oCmd.CommandText = odbr[0].ToString();
                                    // The stay is deleted from T_ACT, T_DIA, T_RSA and T_VAR. An
                                    // empty result throws instead, so the whole init ends with
                                    // code 3.
                                    String value = Convert.ToString(oCmd.ExecuteScalar());
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        oCommand.Connection = conn;
                                        oCommand.CommandText = "DELETE FROM T_ACT WHERE NOBS = " + value;
                                        oCommand.ExecuteNonQuery();
                                        oCommand.CommandText = "DELETE FROM T_DIA WHERE NOBS = " + value;
                                        oCommand.ExecuteNonQuery();
                                        oCommand.CommandText = "DELETE FROM T_RSA WHERE NOBS = " + value;
                                        oCommand.ExecuteNonQuery();
                                        oCommand.CommandText = "DELETE FROM T_VAR WHERE NOBS = " + value;
                                        oCommand.ExecuteNonQuery();
                                        oCommand.Dispose();
                                    }
                                    else
                                    {
                                        throw new Exception(string.Format(QUATEVIA.API.PP.LEDDA.Log.REQUETE_NOT_FIND_NOBS, oCmd.CommandText));
                                    }
                                }
                                // The type-5 rows are removed only after every one of their
                                // queries has been run.
                                oCommand.Connection = conn;
                                oCommand.CommandText = "DELETE FROM FEUIL_EXTR WHERE typactiv = 5";
                                oCommand.ExecuteNonQuery();
                                oCommand.Dispose();
                            }
                            catch (Exception ioe)
                            {
                                // The exception object is built only for its constructor's effect.
                                // The rethrow reaches the outer catch, which maps it to code 3.
                                new Quatevia.LEDDA.Common.LeddaException(ioe.Message, ioe, "Suppression activité 5");
                                throw ioe;
                            }
                        }
                    }
                }
                iRet = 0;
            }
            catch(System.Exception exp)
            {
                // Any exception here gives 3, including one raised inside import_RSA. Only a false
                // return from import_RSA gives 4.
                new Quatevia.LEDDA.Common.LeddaException(exp.Message, exp, "DatimExtract");
                //Echec à l'import du fichier feuil_extr.xml
                iRet = 3;
            }
            finally
            {
                // The streams were already closed after the copy. Closing them again has no
                // effect.
                dsTemp.Dispose();
                dsFeuillExtr.Dispose();
                cmdInsert.Dispose();
                oda.Dispose();
                conn.Dispose();
                if (srfich != null)
                {
                    srfich.Close();
                }
                if (swfich != null)
                {
                    swfich.Close();
                }
            }
            return iRet;
        }
        /// <summary>
        /// Création et initialisation de la table ACTIV_INFOS à partir des feuillets d'extraction
        /// </summary>
        /// <param name="sConnStr">chaîne de connexion à la BD de travail</param>
        private void init_tt_doub(string sConnStr)
        {
            try
            {
                QUATEVIA.API.PP.UTILS.BD.AccesBD oAccesBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(sConnStr);
                oAccesBD.doREQ_ACT("DROP TABLE ACTIV_INFOS");
                // One row is made per sheet activity. The ePMSI count comes from EFFACTIV, and
                // both LEDDA counts start at 0 until MAJ_Eff_LEDDA fills them.
                oAccesBD.doREQ_ACT("CREATE TABLE ACTIV_INFOS (CPT SHORT, TYPACTIV SHORT,EFF_EPMSI_NODOUB DOUBLE, EFF_LEDDA_INIT DOUBLE, EFF_LEDDA_NODOUB DOUBLE)");
                oAccesBD.doREQ_ACT("INSERT INTO ACTIV_INFOS (CPT,TYPACTIV,EFF_EPMSI_NODOUB,EFF_LEDDA_INIT,EFF_LEDDA_NODOUB) SELECT CPT,TYPACTIV,EFFACTIV,0,0 FROM FEUIL_EXTR");
            }
            catch (System.Exception ex)
            {
                // The new exception carries the caught message and the caught inner exception, not
                // the caught exception itself.
                throw new System.Exception(ex.Message, ex.InnerException);
            }
          }
        /// <summary>
        /// Initialise le traitement en fonction des informations contenue dans le RSA en cours d'import et
        ///      la référence DATIM
        /// </summary>
        /// <param name="sConnStr">chaîne de connexion à la BD utilisée pour le traitement</param>
        /// <param name="RepWks">chemin du répertoire de travail d'QUATEVIA+</param>
        /// <param name="RefDirectory">chemin du répertoire où sont stockées les références d'QUATEVIA+</param>
        /// <param name="refSign">Signature de la référence chargée</param>
        /// <param name="iStatut">Statut du RSA</param>
        /// <param name="iYear">Année de la référence à utilisée</param>
        /// <param name="iPeriod">Période de la référence à utilisée</param>
        /// <returns>true si la référence a été chargée, false sinon</returns>
        private bool InitTraitement(string sConnStr,string RepWks, string RefDirectory,out string refSign,  int iStatut, int iYear,int iPeriod)
        {

            string sRefControle = RefDirectory;
            refSign = string.Empty;
            int iPeriodeRef = iPeriod;
            if (iPeriod == 0)
            {
                // Period 0 means the fourth period.
                iPeriodeRef = 4;
            }

            //Toutes les RSA doivent être du même statut
            if (iStatut == 1)
            {
                //STATUT PUBLIC
                sRefControle= sRefControle + @"\refctlpub";
            }
            else
            {
                //STATUT PRIVE
                sRefControle= sRefControle + @"\refctlpriv";
            }

            //Les RSA 2007 donne 2 derniers chiffres  indiquant le mois sinon toujours à 4 pour le 4e trimestre
            string strRefBase = sRefControle;

            //pour 2007 , le fichier est 2007m12.zip
            if (Annee >= 2007)
            {
                // For example, status 1, Annee 2008, iYear 2008 and iPeriod 12 give RefDirectory +
                // "\refctlpub2008m12.zip". Annee 2006 with iPeriod 0 gives
                // "...\refctlpub2006T4.zip". Any status other than 1 uses refctlpriv.
                sRefControle = strRefBase + iYear.ToString() + "m" + iPeriodeRef.ToString() + ".zip";
            }
            else
            {
                sRefControle = strRefBase + iYear.ToString() + "T" + iPeriodeRef.ToString() + ".zip";
            }
            //Import de la référence
            RefDATIM oRefDatim = new RefDATIM();
            try
            {
                oRefDatim.ConnectionString = sConnStr;
                oRefDatim.FileName = sRefControle;
                oRefDatim.ReferenceDir = RefDirectory;
                oRefDatim.WksDirectory = RepWks;
                oRefDatim.ImporterKitRef();
                //Recup de la signature pour sauvegarder dans la bd de travail la signature de la référence chargée
                refSign = oRefDatim.ReferenceSign; 
            
                //Effacement dans la BD de traitement des RSA n'appartenant pas à la référence chargée.
                AccesBD oAccesBD = new AccesBD(sConnStr);
                // T_RSA is trimmed first so the three deletes below find the ACT, DIA and VAR rows
                // left without an RSA.
                oAccesBD.doREQ_ACT("DELETE * FROM T_RSA WHERE VERCGENRSA NOT IN (SELECT VERCLASSIF FROM VERCLASSIF WHERE NOPERIODE=" + iPeriodeRef.ToString() + ")");
                oAccesBD.doREQ_ACT("DELETE * FROM T_ACT WHERE NOBS IN (SELECT T_ACT.NOBS FROM T_ACT LEFT JOIN T_RSA ON T_ACT.NOBS = T_RSA.NOBS WHERE (((T_RSA.FINESS) Is Null)))");
                oAccesBD.doREQ_ACT("DELETE * FROM T_DIA WHERE NOBS IN (SELECT T_DIA.NOBS FROM T_DIA LEFT JOIN T_RSA ON T_DIA.NOBS = T_RSA.NOBS WHERE (((T_RSA.FINESS) Is Null)))");
                oAccesBD.doREQ_ACT("DELETE * FROM T_VAR WHERE NOBS IN (SELECT T_VAR.NOBS FROM T_VAR LEFT JOIN T_RSA ON T_VAR.NOBS = T_RSA.NOBS WHERE (((T_RSA.FINESS) Is Null)))");

                return true;
            }
            catch
            {
                // Any failure, including the reference import, returns false and leaves refSign
                // empty if it was not yet read. The caller turns this into code 7.
                return false;
            }
        }

        private void MAJ_Eff_LEDDA(string sConnStr, string ChampMAJ)
        {
            OleDbConnection conn = null;
            OleDbCommand oCmd = null;
            OleDbDataReader odbr = null;
            try
            {
                conn = new OleDbConnection(sConnStr);
                conn.Open();
                oCmd = new OleDbCommand();
                oCmd.Connection = conn;
                oCmd.CommandText = "SELECT CPT, COUNT(NOBS) AS EFF FROM RES_EXTRACT GROUP BY CPT";
                odbr = oCmd.ExecuteReader();
                AccesBD oACBD = new AccesBD(sConnStr);
                while (odbr.Read())
                {
                    // Only activities with at least one row in RES_EXTRACT are updated. Others
                    // keep their current value, which is 0 right after init_tt_doub.
                    oACBD.doREQ_ACT("UPDATE ACTIV_INFOS SET " + ChampMAJ + "=" + odbr["EFF"].ToString() + " WHERE CPT=" + odbr["CPT"].ToString());
                }
                odbr.Close();
                oCmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                if (odbr != null)
                {
                    odbr.Close();
                }
                if (oCmd != null)
                {
                    oCmd.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }


        }
        private void Supp_Doublons(string sConnStr)
        {
            try
            {
                AccesBD oACBD = new AccesBD(sConnStr);
                oACBD.doREQ_ACT("DROP TABLE RES_EX_DOUB");
                oACBD.doREQ_ACT("CREATE TABLE RES_EX_DOUB (NOBS INTEGER,EFFACTIV DOUBLE,TYPACTIV SHORT,CPT SHORT)");
                // This keeps, for activity types other than 4, the rows of stays selected more
                // than once in RES_EXTRACT. Type-4 rows still count toward the "more than once"
                // test. EFFACTIV is the count before deduplication.
                oACBD.doREQ_ACT("INSERT INTO RES_EX_DOUB(NOBS,EFFACTIV,TYPACTIV,CPT) SELECT RES_EXTRACT.NOBS, ACTIV_INFOS.EFF_LEDDA_INIT, ACTIV_INFOS.TYPACTIV, ACTIV_INFOS.CPT FROM RES_EXTRACT INNER JOIN ACTIV_INFOS ON RES_EXTRACT.CPT = ACTIV_INFOS.CPT WHERE TYPACTIV<>4 AND (((RES_EXTRACT.NOBS) IN (SELECT RES_EXTRACT.NOBS  FROM RES_EXTRACT GROUP BY RES_EXTRACT.NOBS HAVING (((COUNT(RES_EXTRACT.NOBS))>1)))))");
                oACBD.doREQ_ACT("CREATE TABLE RES_EX_DOUB_TMP (NOBS INTEGER,CPT SHORT)");
                oACBD.doREQ_ACT("CREATE TABLE RES_EX_DOUB_TMP2 (NOBS INTEGER,CPT SHORT)");
                // Both temporary tables get the stays that only type-1 activities select.
                oACBD.doREQ_ACT("INSERT INTO RES_EX_DOUB_TMP(NOBS,CPT) SELECT RES_EX_DOUB.NOBS, RES_EX_DOUB.CPT FROM RES_EX_DOUB WHERE RES_EX_DOUB.NOBS NOT IN (SELECT RES_EX_DOUB.NOBS FROM RES_EX_DOUB WHERE NOT RES_EX_DOUB.TYPACTIV=1)");
                oACBD.doREQ_ACT("INSERT INTO RES_EX_DOUB_TMP2(NOBS,CPT) SELECT RES_EX_DOUB.NOBS, RES_EX_DOUB.CPT FROM RES_EX_DOUB WHERE RES_EX_DOUB.NOBS NOT IN (SELECT RES_EX_DOUB.NOBS FROM RES_EX_DOUB WHERE NOT RES_EX_DOUB.TYPACTIV=1)");
                // After this, the first table holds every such activity except the one with the
                // highest CPT.
                oACBD.doREQ_ACT("DELETE * FROM RES_EX_DOUB_TMP WHERE CPT =(SELECT MAX(CPT) FROM RES_EX_DOUB WHERE RES_EX_DOUB_TMP.NOBS = RES_EX_DOUB.NOBS)");
                // A stay selected only by type-1 activities keeps only its highest-CPT type-1 row.
                oACBD.doREQ_ACT("DELETE * FROM RES_EXTRACT WHERE CPT IN (SELECT CPT FROM RES_EX_DOUB_TMP WHERE RES_EX_DOUB_TMP.NOBS = RES_EXTRACT.NOBS)");
                oACBD.doREQ_ACT("DELETE * FROM RES_EX_DOUB WHERE CPT IN (SELECT CPT FROM RES_EX_DOUB_TMP2 WHERE RES_EX_DOUB.NOBS = RES_EX_DOUB_TMP2.NOBS)");
                // For stays also selected by a non-type-1 activity, the type-1 rows are dropped.
                oACBD.doREQ_ACT("DELETE * FROM RES_EXTRACT WHERE CPT IN (SELECT CPT FROM RES_EX_DOUB WHERE RES_EX_DOUB.NOBS = RES_EXTRACT.NOBS AND TYPACTIV = 1)");
                oACBD.doREQ_ACT("DROP TABLE RES_EX_DOUB_TMP");
                oACBD.doREQ_ACT("DROP TABLE RES_EX_DOUB_TMP2");
                oACBD.doREQ_ACT("CREATE INDEX idx_RES_EX_DOUB1 ON RES_EX_DOUB(CPT)");
                oACBD.doREQ_ACT("CREATE INDEX idx_RES_EX_DOUB2 ON RES_EX_DOUB(NOBS)");
                oACBD.doREQ_ACT("DELETE * FROM RES_EX_DOUB WHERE TYPACTIV=1");
                //Sélection des applications filtre-extraction en doublon pour une identité donnée de chaînage
                OleDbConnection conn = new OleDbConnection(sConnStr);
                OleDbCommand oCmd = new OleDbCommand();
                OleDbConnection conn2 = new OleDbConnection(sConnStr);
                // A second connection is used because the outer reader keeps the first one busy
                // for the whole loop.
                OleDbCommand oCmd2 = new OleDbCommand();
                try
                {
                    conn.Open();
                    oCmd.Connection = conn;
                    oCmd.CommandText = "SELECT DISTINCT NOBS FROM RES_EX_DOUB ORDER BY NOBS";
                    OleDbDataReader odbr = oCmd.ExecuteReader();
                    conn2.Open();
                    oCmd2.Connection = conn2;
                    oCmd2.CommandText = "SELECT DISTINCT NOBS FROM RES_EX_DOUB ORDER BY NOBS";
                    oCmd2.ExecuteReader().Close();
                    while (odbr.Read())
                    {
                        // Among activities with fewer than 100 selected stays, the largest one is
                        // kept, and ties go to the lowest CPT.
                        oCmd2.CommandText = "SELECT CPT FROM RES_EX_DOUB WHERE NOBS=" + odbr["NOBS"].ToString() + " AND EFFACTIV<100 ORDER BY EFFACTIV DESC,CPT ASC";
                        OleDbDataReader odbr2 = oCmd2.ExecuteReader();
                        if (odbr2.Read())
                        {
                            oACBD.doREQ_ACT("DELETE * FROM RES_EXTRACT WHERE CPT<>" + odbr2["CPT"].ToString() + " AND NOBS=" + odbr["NOBS"].ToString() + " AND CPT IN (SELECT CPT FROM RES_EX_DOUB WHERE EFFACTIV<100)");
                            oACBD.doREQ_ACT("DELETE * FROM RES_EX_DOUB WHERE CPT<>" + odbr2["CPT"].ToString() + " AND NOBS=" + odbr["NOBS"].ToString() + " AND CPT IN (SELECT CPT FROM RES_EX_DOUB WHERE EFFACTIV<100)");
                        }
                        odbr2.Close();
                        // If any activity has at least 100 selected stays, the smallest of those
                        // wins over every other row of the stay, including the one kept above and
                        // type-4 rows. Example: CPT 3 (40), 5 (80), 7 (150) and 9 (120) leave only
                        // CPT 9. Without 7 and 9, CPT 5 stays.
                        oCmd2.CommandText = "SELECT CPT FROM RES_EX_DOUB WHERE NOBS=" + odbr["NOBS"].ToString() + " AND EFFACTIV>=100 ORDER BY EFFACTIV ASC,CPT ASC";
                        odbr2 = oCmd2.ExecuteReader();
                        if (odbr2.Read())
                        {
                            oACBD.doREQ_ACT("DELETE * FROM RES_EX_DOUB WHERE CPT<>" + odbr2["CPT"].ToString() + " AND NOBS=" + odbr["NOBS"].ToString());
                            oACBD.doREQ_ACT("DELETE * FROM RES_EXTRACT WHERE CPT<>" + odbr2["CPT"].ToString() + " AND NOBS=" + odbr["NOBS"].ToString());
                        }
                        odbr2.Close();
                    }
                    odbr.Close();
                }
                finally
                {
                    oCmd.Dispose();
                    conn.Dispose();
                    oCmd2.Dispose();
                    conn2.Dispose();
                }
            }
            catch (System.Exception ex)
            { 
                throw new System.Exception(ex.Message, ex.InnerException);
            }
            

        }
        /// <summary>
        /// Traitement des séjours sélectionnés par plusieurs activités d'extraction
        /// </summary>
        /// <param name="sConnStr">chaîne de connexion à la BD de travail</param>
        /// <returns>true si le traitement a réussi, false sinon</returns>
        private bool tt_doublons(string sConnStr)
        {
            try
            {
                // Order matters: Supp_Doublons reads EFF_LEDDA_INIT, so the counts before
                // deduplication must be written first.
                this.init_tt_doub(sConnStr);
                this.MAJ_Eff_LEDDA(sConnStr, "EFF_LEDDA_INIT");
                this.Supp_Doublons(sConnStr);
                this.MAJ_Eff_LEDDA(sConnStr, "EFF_LEDDA_NODOUB");
                return true;
            }
            catch
            {
                // Any failure gives false, which the caller reports as code 1.
                return false;
            }
        }
                /// <summary>
        /// Importe le fichier RSA en utilisant la classe DataLoader du dll MCODATIM
        /// </summary>
        /// <param name="RepFmt">chemin d'accès complet au répertoire des formats de fichier</param>
        /// <param name="sNomFicRSA">chemin d'accès complet au fichier RSA</param>
        /// <param name="iYear">année de l'extraction RSA</param>
        /// <param name="sConnStr">chaîne de connexion à la BD de travail</param>
        /// <param name="sRepTrav">chemin d'accès complet au répertoire de travail d'QUATEVIA+</param>
        /// <returns>true si l'import a réussi, false sinon</returns>
        public bool import_RSA(string RepFmt, string sNomFicRSA, int iYear, string sConnStr, string sRepTrav)
        {
        
            string sVersion;
            DataLoader oCDataLoad = new DataLoader(sConnStr, sRepTrav);
            /* Version :
             * 210 pour 2004
             * 211 pour 2005
             * 213 pour 2006
             * 214 pour 2007 et au-delà
             */
            switch (iYear)
            {
                case 2004:
                    sVersion = "210";
                    break;
                case 2005:
                    sVersion = "211";
                    break;
                case 2006:
                    sVersion = "213";
                    break;
                case 2007:
                    sVersion = "214";
                    break;
                 // Years before 2004 also fall here and use "214".
                 default:
                    sVersion = "214";
                    break;
            }
            return oCDataLoad.ImporterFicExt(sNomFicRSA, RepFmt, sVersion, 1);
    }


        /// <summary>
        /// Return codes: 0 to 4 come from init_tt. 7 means the reference did not load, and 8 means
        /// no sheet row carries the loaded reference signature. 5 means an unknown activity type
        /// and 6 a failed rules script. 1 also means deduplication failed. An early return leaves
        /// RES_EXTRACT partly filled.
        /// </summary>
        public int tt_FeuillExtract(string sConnStr, string InstallDir, string sRepTrav, string RepRef, string sFeuillExtract, string sNomFicRSA, string sFINESS, bool bSSR, bool bLS, bool bPSY, int iChampPMSI, int iStatut, int iYear, int iPeriod, int iTypEtab)
        {
            QUATEVIA.API.PP.UTILS.BD.AccesBD oAccesBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(sConnStr);
            string sRefSign = string.Empty;
            int iRet;
            iRet = this.init_tt(sRepTrav, InstallDir, sConnStr, sFeuillExtract, sNomFicRSA, iYear);
            if (iRet != 0)
            {
                return iRet;
            }
            //Chargement des données de la référence 
            //Chargement de facon dynamique en fonction du RSA et de la DATIM
            if (InitTraitement(sConnStr, sRepTrav, RepRef, out sRefSign, iStatut, iYear, iPeriod) == false)
            {
                return 7;
            }
            // Single quotes in the signature are doubled so it stays inside the SQL literal.
            if (Convert.ToInt32(oAccesBD.doREQ_SEL("SELECT COUNT(*) FROM FEUIL_EXTR WHERE SIGNREF='" + (sRefSign ?? string.Empty).Replace("'", "''") + "'")) == 0)
            {
                return 8;
            }

            OleDbConnection conn = new OleDbConnection(sConnStr);
            OleDbCommand oCmd = new OleDbCommand();
            try
            {
                // T_TRA rows with no remaining RSA are removed first, so type-4 activities only
                // map to stays still present.
                oAccesBD.doREQ_ACT("DELETE * FROM T_TRA WHERE CLERSA IN (SELECT T_TRA.CLERSA FROM T_TRA LEFT JOIN T_RSA ON T_TRA.CLERSA = T_RSA.INDRSA WHERE T_RSA.NOBS Is Null)");
                //Utilisation du CScript pour modifier le champ INFOACTIV du feuillet d'extraction en fonction des contraintes syntaxiques du fillet.
                CS_Script.CS_Script oCs = new CS_Script.CS_Script();

                //Ouvrir une connexion_____
                conn.Open();
                oCmd.Connection = conn;
                oCmd.CommandText = ("SELECT * FROM FEUIL_EXTR ORDER BY CPT");

                //Parcour des enregistrements de la table FEUIL_EXTR dans l'ordre des CPT.
                OleDbDataReader odbr = oCmd.ExecuteReader();
                try
                {
                    string res = "";
                    oAccesBD.doREQ_ACT("DELETE * FROM RES_EXTRACT");
                    while (odbr.Read())
                    {
                        switch (Convert.ToInt32(odbr["typactiv"]))
                        {
                            case 1:
                                //Enregistrement de l'application du filtre du feuillet d'extraction
                                res = "INSERT INTO RES_EXTRACT (NOBS,CPT) SELECT FIRST(NOBS)," + odbr["CPT"] + " FROM (" + odbr["infoactiv"].ToString() + ")DERIVEDTBL";
                                break;
                            case 2:
                                string strRegles;
                                strRegles = GetRulesString(odbr["infoactiv"].ToString(), sConnStr);
                                //Vidage de la table des RSA élus
                                oAccesBD.doREQ_ACT("DELETE * FROM RES_RSA_ELUS");
                                // RES_RSA_ELUS is emptied just before, so only the stays this
                                // script leaves there are credited to this CPT.
                                if (oCs.ExecuteSource(strRegles, sConnStr, iTypEtab, bSSR, bLS, bPSY) == false)
                                {
                                    //echec d'Application de la règle de type('2') contenue dans le champ INFOACTIV avec CScript
                                    res = "";
                                    return 6;
                                }
                                else
                                {
                                    res = "INSERT INTO RES_EXTRACT (NOBS,CPT) SELECT NOBS," + odbr["CPT"] + " FROM RES_RSA_ELUS";
                                }
                                break;
                            case 3:
                                //Enregistrement de l'application du filtre du feuillet d'extraction
                                res = "INSERT INTO RES_EXTRACT (NOBS,CPT) SELECT NOBS," + odbr["CPT"] + " FROM (" + odbr["infoactiv"].ToString() + ")DERIVEDTBL";
                                break;
                            case 4:
                                //enregistrement de l'application du filtre du feuillet d'extraction par recherche du nobs via le numrss
                                string CPT;
                                CPT = odbr["CPT"].ToString();
                                // CLERSA values of T_TRA rows whose NUMRSS equals the trimmed
                                // INFOACTIV of this activity are stored as NOBS.
                                res = "INSERT INTO RES_EXTRACT (CPT,NOBS) SELECT " + CPT + ", CLNG(CLERSA)"
                                     + "FROM FEUIL_EXTR,T_TRA "
                                     + "WHERE (CPT=" + CPT + ") "
                                     + "AND TRIM$(INFOACTIV) = NUMRSS";
                                break;
                        default:
                        return 5;
                        }
                        oAccesBD.doREQ_ACT(res);
                }
                odbr.Close();
                //Indexation de la table des résultats de l'extraction
                oAccesBD.doREQ_ACT("CREATE INDEX idx_res_extract1 ON RES_EXTRACT(CPT)");
                oAccesBD.doREQ_ACT("CREATE INDEX idx_res_extract2 ON RES_EXTRACT(NOBS)");
                if (tt_doublons(sConnStr) == false)
                {
                    return 1;
                }
            }
                finally
            {
                odbr.Close();
                }
        }
            finally
            {
                oCmd.Dispose();
                conn.Dispose();
            }

            return 0;
        }
    }
}
