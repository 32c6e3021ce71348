using System;
using System.Data.OleDb;

namespace QUATEVIA.API.PP.MCO.DATIM
{
    /// <summary>
    /// Cette classe expose toutes les méthodes liées à l'utilisation du moteur RefDATIM 
    /// par les autres parties de l'application
    /// </summary>
    public class DATIMEngine
    {
        /// <summary>
        /// Chaine de connexion
        /// </summary>
        private static string sConxString;

        /// <summary>
        /// Catégorie d'établissement LOR ou LRS
        /// </summary>
        private static string sLocTypEtab;

        /// <summary>
        /// Catégorie d'établissement issue de EMC2
        /// </summary>
        private static string sTypEtab;

        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        /// <param name="sCnxStr_DATIM">Chaine de connexion</param>
        /// <param name="iTypEtab">type d'établissement issu de EMC2 </param>
        public DATIMEngine(string sCnxStr_DATIM, int iTypEtab)
        {
            // These fields are static and shared by all engines. sLocTypEtab is set only by the
            // ExecTest overloads that take a result query, so the percentile and score getters
            // depend on one of those having run first.
            DATIMEngine.sConxString = sCnxStr_DATIM;
            DATIMEngine.sTypEtab = iTypEtab.ToString();
        }

        /// <summary>
        /// Méthode de test lié au moteur RefDATIM
        /// </summary>
        /// <param name="iNotest">Numéro du test</param>
        public void ExecTest(int iNotest)
        {
            QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(DATIMEngine.sConxString);

            // Records the test number alone, leaving VALEUR, MOY and STD unset.
            string sSql = "INSERT INTO T_RESULDATIM(TEST) VALUES(" + iNotest.ToString() + ")";
            accBD.doREQ_ACT(sSql);
        }

        /// <summary>
        /// Méthode de test lié au moteur RefDATIM
        /// </summary>
        /// <param name="iNotest">Numéro du test</param>
        /// <param name="sRes">Requête retournant la valeur</param>
        public void ExecTest(int iNotest, string sRes)
        {
            this.ExecTest(iNotest, sRes, "");
        }

        /// <summary>
        /// Méthode de test lié au moteur RefDATIM
        /// </summary>
        /// <param name="iNotest">Numéro du test</param>
        /// <param name="sRes">Requête retournant la valeur</param>
        /// <param name="sSel">Requête des séjours sélectionnés - non pas à passer mais à utiliser dans les alertes</param>
        public void ExecTest(int iNotest, string sRes, string sSel)
        {
            QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(DATIMEngine.sConxString);
            string sSql;

            /**
             * Selon l'établissement, les données chargées consernenet soit :
             * 
             * - un établissement privé,
             * - un établissement privé avec PMSI retraité, 
             *  -- Excepté pour les CH -- 
             * - un établissement public.
             */
            string sResultRetrait = Convert.ToString(accBD.doREQ_SEL("SELECT CATETAB FROM " + "REF_LIB_TEST" + " WHERE TEST=" + iNotest.ToString()));

            // Only a CATETAB of "2" compares the test against references for the facility's own
            // category. Any other value, including a missing row that converts to an empty string,
            // uses the references stored under TYPEB 0.
            if (sResultRetrait != "2")
                DATIMEngine.sLocTypEtab = "0";
            else
                DATIMEngine.sLocTypEtab = DATIMEngine.sTypEtab;
            
			// sRes is a SQL fragment appended after SELECT and may carry its own FROM and WHERE.
			// Each row it returns adds a result row for this test.
			sSql = "INSERT INTO T_RESULDATIM(TEST,VALEUR) SELECT " + iNotest.ToString() + "," + sRes;
            accBD.doREQ_ACT(sSql);

            // Copies the reference mean and deviation for the chosen category. If no reference row
            // matches, MOY and STD stay empty, and the score formulas that use them yield no
            // value.
            sSql = "UPDATE T_RESULDATIM INNER JOIN REF_TEST_DATIM ON T_RESULDATIM.TEST = REF_TEST_DATIM.TEST " +
                      "SET T_RESULDATIM.MOY = REF_TEST_DATIM.MOY, T_RESULDATIM.STD =REF_TEST_DATIM.STD " +
                      "WHERE ((REF_TEST_DATIM.TYPEB=" + DATIMEngine.sLocTypEtab + ") AND (T_RESULDATIM.TEST=" + iNotest.ToString() + "))";
            accBD.doREQ_ACT(sSql);
        }


        /// <summary>
        /// Méthode de test lié au moteur RefDATIM
        /// </summary>
        /// <param name="iNotest">Numéro du test</param>
        /// <param name="sRes">Requête retournant la valeur</param>
        /// <param name="sSel">Requête des séjours sélectionnés</param>
        /// <param name="bNoterRSA">Insère les RSA dans RES_RSA_ELUS lorsqu'il existe des RSA répondant aux critères de sélection</param>
        public void ExecTest(int iNotest, string sRes, string sSel, bool bNoterRSA)
        {
            QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(DATIMEngine.sConxString);
            string sSql;

            /**
             * Selon l'établissement, les données chargées consernenet soit :
             * 
             * - un établissement privé,
             * - un établissement privé avec PMSI retraité, 
             *  -- Excepté pour les CH -- 
             * - un établissement public.
             */
            string sResultRetrait = Convert.ToString(accBD.doREQ_SEL("SELECT CATETAB FROM " + "REF_LIB_TEST" + " WHERE TEST=" + iNotest.ToString()));

            if (sResultRetrait != "2")
                DATIMEngine.sLocTypEtab = "0";
            else
                DATIMEngine.sLocTypEtab = DATIMEngine.sTypEtab;
            
			// Same sequence as the overload above: result rows are inserted before MOY and STD can
			// be attached by the update below.
			sSql = "INSERT INTO T_RESULDATIM(TEST,VALEUR) SELECT " + iNotest.ToString() + "," + sRes;
            accBD.doREQ_ACT(sSql);

            if (bNoterRSA)
            {
                // sSel is appended the same way and must return the stay identifiers that go into
                // NOBS. This runs only when bNoterRSA is true.
                sSql = "INSERT INTO " + "RES_RSA_ELUS" + "(NOTEST, NOBS) SELECT " + iNotest.ToString() + "," + sSel;
                accBD.doREQ_ACT(sSql);
            }

            sSql = "UPDATE T_RESULDATIM INNER JOIN REF_TEST_DATIM ON T_RESULDATIM.TEST = REF_TEST_DATIM.TEST " +
                      "SET T_RESULDATIM.MOY = REF_TEST_DATIM.MOY, T_RESULDATIM.STD =REF_TEST_DATIM.STD " +
                      "WHERE ((REF_TEST_DATIM.TYPEB=" + DATIMEngine.sLocTypEtab + ") AND (T_RESULDATIM.TEST=" + iNotest.ToString() + "))";
            accBD.doREQ_ACT(sSql);
        }

        /// <summary>
        /// Méthode de test lié au moteur RefDATIM
        /// </summary>
        /// <param name="iNotest">Numéro du test</param>
        /// <param name="sRes">Requête retournant la valeur</param>
        /// <param name="sAlerte">Requête util à la notification d'erreur</param>
        /// <param name="sScore">Method point d'entrée dans le module de calcul des points d'alerte</param>
        public void ExecTest(int iNotest, string sRes, string sAlerte, string sScore)
        {
            // Order matters: the result row must exist before SetAlerte and SetScore update it,
            // and ExecTest sets the category used by the scoring getters.
            this.ExecTest(iNotest, sRes);
            this.SetAlerte(iNotest, sAlerte);
            this.SetScore(iNotest, sScore);
        }

        /// <summary>
        /// Méthode de test lié au moteur RefDATIM
        /// </summary>
        /// <param name="iNotest">Numéro du test</param>
        /// <param name="sRes">Requête retournant la valeur</param>
        /// <param name="sSel">Requête des séjours sélectionnés - non pas à passer mais à utiliser dans les alertes</param>
        /// <param name="sAlerte">Requête util à la notification d'erreur</param>
        /// <param name="sScore">Method point d'entrée dans le module de calcul des points d'alerte</param>
        public void ExecTest(int iNotest, string sRes, string sSel, string sAlerte, string sScore)
        {
           this.ExecTest(iNotest, sRes);
           this.SetAlerte(iNotest, sAlerte);
           this.SetScore(iNotest, sScore);
        }

        /// <summary>
        /// Méthode de test lié au moteur RefDATIM
        /// </summary>
        /// <param name="iNotest">Numéro du test</param>
        /// <param name="sRes">Requête retournant la valeur</param>
        /// <param name="sSel">Requête des séjours sélectionnés</param>
        /// <param name="sAlerte">Requête util à la notification d'erreur</param>
        /// <param name="sScore">Method point d'entrée dans le module de calcul des points d'alerte</param>
        /// <param name="bNoterRSA">Insère les RSA dans RES_RSA_ELUS lorsqu'il existe des RSA répondant aux critères de sélection</param>
        public void ExecTest(int iNotest, string sRes, string sSel, string sAlerte, string sScore, bool bNoterRSA)
        {
           // This is the only combined overload that records the selected stays.
           this.ExecTest(iNotest, sRes, sSel, bNoterRSA);
           this.SetAlerte(iNotest, sAlerte);
           this.SetScore(iNotest, sScore);
        }

        /// <summary>
        /// Retourne le 5é percentile pour un test 
        /// </summary>
        /// <param name="iNotest">Numéro de test</param>
        /// <returns></returns>
        public string GetP5(int iNotest)
        {
            QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(DATIMEngine.sConxString);
            string sSql = "SELECT P5 FROM REF_TEST_DATIM WHERE (REF_TEST_DATIM.TYPEB=" + DATIMEngine.sLocTypEtab + ") AND (TEST=" + iNotest.ToString() + ")";
            // The comma is replaced by a dot so the number can be pasted into SQL even when the
            // current culture formats decimals with a comma. Example: "12,5" becomes "12.5".
            return Convert.ToDouble(accBD.doREQ_SEL(sSql)).ToString().Replace(",",".");
        }
        /// <summary>
        /// Retourne le 95é percentile pour un test.
        /// </summary>
        /// <param name="iNotest">Numéro de test</param>
        /// <returns></returns>
        public string GetP95(int iNotest)
        {
            QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(DATIMEngine.sConxString);
            string sSql = "SELECT P95 FROM REF_TEST_DATIM WHERE (REF_TEST_DATIM.TYPEB=" + DATIMEngine.sLocTypEtab + ") AND (TEST=" + iNotest.ToString() + ")";
            return Convert.ToDouble(accBD.doREQ_SEL(sSql)).ToString().Replace(",", ".");
        }
        /// <summary>
        /// Weighted absolute deviation, capped at one full weight.
        /// </summary>
        public string GetScoreABS(int iNotest)
        {
            QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(DATIMEngine.sConxString);
            // Score = PONDER × min(|VALEUR − MOY| / STD, 1). A zero STD is replaced by 1e-10, so
            // any difference from the mean saturates at PONDER. Example: VALEUR 12, MOY 10, STD 4,
            // PONDER 5 gives |0.5| × 5 = 2.5.
            string sSql = "SELECT " +
                           "REF_TEST_DATIM.PONDER*IIF(ABS((T_RESULDATIM.VALEUR-REF_TEST_DATIM.MOY)/IIF(REF_TEST_DATIM.STD=0,0.0000000001,REF_TEST_DATIM.STD))<1,ABS((T_RESULDATIM.VALEUR-REF_TEST_DATIM.MOY)/IIF(REF_TEST_DATIM.STD=0,0.0000000001,REF_TEST_DATIM.STD)),1) " +
							"FROM T_RESULDATIM INNER JOIN REF_TEST_DATIM ON T_RESULDATIM.TEST = REF_TEST_DATIM.TEST " +
							"WHERE (REF_TEST_DATIM.TYPEB=" + DATIMEngine.sLocTypEtab + ") AND (T_RESULDATIM.TEST=" + iNotest.ToString() + ")";
   
            return Convert.ToDouble(accBD.doREQ_SEL(sSql)).ToString().Replace(",", ".");
        }

       /// <summary>
       /// Counts only results below the mean. Results at or above the mean score 0.
       /// </summary>
       public string GetScoreABS2Min(int iNotest)
       {
            QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(DATIMEngine.sConxString);
            double iD1, iD2;
            // Example: VALEUR 4, MOY 10, STD 3 gives 6 / 3 = 2, which is capped to 1 below.
            string sSql = "SELECT IIF((T_RESULDATIM.VALEUR-REF_TEST_DATIM.MOY)<0,ABS(T_RESULDATIM.VALEUR-REF_TEST_DATIM.MOY)/IIF(REF_TEST_DATIM.STD=0,0.0000000001,REF_TEST_DATIM.STD),0) " +
                                      "FROM T_RESULDATIM INNER JOIN REF_TEST_DATIM ON T_RESULDATIM.TEST = REF_TEST_DATIM.TEST " +
                                      "WHERE (REF_TEST_DATIM.TYPEB=" + DATIMEngine.sLocTypEtab + ") AND (T_RESULDATIM.TEST=" + iNotest.ToString() + ")";

            iD1 = Convert.ToDouble(accBD.doREQ_SEL(sSql));

            // The weight is read separately, so a missing reference row makes the conversion fail
            // instead of returning a score.
            sSql = "SELECT REF_TEST_DATIM.PONDER " +
                         "FROM REF_TEST_DATIM " +
                         "WHERE (REF_TEST_DATIM.TYPEB="+ DATIMEngine.sLocTypEtab +") AND (REF_TEST_DATIM.TEST="+ iNotest.ToString() +")";

            iD2 = Convert.ToDouble(accBD.doREQ_SEL(sSql));

            // Example: capped deviation 1 and PONDER 5 give "5". A deviation of 0.4 gives "2".
            return Convert.ToString((Math.Min(iD1, 1)*iD2)).Replace(",", ".");

       }

        public string GetScoreGHM(int iNotest)
        {
            QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(DATIMEngine.sConxString);
            // VALEUR 1 scores PONDER − 2, VALEUR 2 scores PONDER − 1, any other positive value
            // scores PONDER, and zero or negative scores 0. Example: PONDER 3 and VALEUR 1 give 1.
            string sSql = "SELECT REF_TEST_DATIM.PONDER-" +
                               "IIF(T_RESULDATIM.VALEUR>0,"+ 
                                      "IIF(T_RESULDATIM.VALEUR=1,2,"+
                                      "IIF(T_RESULDATIM.VALEUR=2,1,0))" +
                               ",REF_TEST_DATIM.PONDER) " +
                         "FROM T_RESULDATIM INNER JOIN REF_TEST_DATIM ON T_RESULDATIM.TEST = REF_TEST_DATIM.TEST " +
                         "WHERE (REF_TEST_DATIM.TYPEB=" + DATIMEngine.sLocTypEtab + ") AND (T_RESULDATIM.TEST=" + iNotest.ToString() + ")";
            return Convert.ToDouble(accBD.doREQ_SEL(sSql)).ToString().Replace(",", ".");
        }
        
        public string GetScoreStd(int iNotest)
        {
            QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(DATIMEngine.sConxString);
            // Same shape as GetScoreABS, but only deviations above the mean count. Negative z is
            // clamped to 0 before the cap at 1. Example: z = 0.3 and PONDER 10 give 3, while z =
            // −2 gives 0.
            string sSql = "SELECT REF_TEST_DATIM.PONDER*IIF(IIF(((T_RESULDATIM.VALEUR-REF_TEST_DATIM.MOY)/IIF(REF_TEST_DATIM.STD=0,0.0000000001,REF_TEST_DATIM.STD))>0,((T_RESULDATIM.VALEUR-REF_TEST_DATIM.MOY)/IIF(REF_TEST_DATIM.STD=0,0.0000000001,REF_TEST_DATIM.STD)),0)<1,"+
                                                           "IIF(((T_RESULDATIM.VALEUR-REF_TEST_DATIM.MOY)/IIF(REF_TEST_DATIM.STD=0,0.0000000001,REF_TEST_DATIM.STD))>0,((T_RESULDATIM.VALEUR-REF_TEST_DATIM.MOY)/IIF(REF_TEST_DATIM.STD=0,0.0000000001,REF_TEST_DATIM.STD)),0)" +
								                       ",1) " +
							         "FROM T_RESULDATIM INNER JOIN REF_TEST_DATIM ON T_RESULDATIM.TEST = REF_TEST_DATIM.TEST " +
                                     "WHERE (REF_TEST_DATIM.TYPEB=" + DATIMEngine.sLocTypEtab + ") AND (T_RESULDATIM.TEST=" + iNotest.ToString() + ")";
            return Convert.ToDouble(accBD.doREQ_SEL(sSql)).ToString().Replace(",", ".");
        }

        public void SetAlerte(int iNotest, string sAlerte)
        {
            QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(DATIMEngine.sConxString);
            
            // sAlerte is a SQL condition added to the WHERE clause. A blank condition leaves
            // ALERTE unchanged.
            if (sAlerte.Trim() != "")
            {
                // Only this test's rows that satisfy the condition are flagged; the other rows
                // keep their current ALERTE value.
                string sSql = "UPDATE T_RESULDATIM " +
                              "SET ALERTE=1 "+
                              "WHERE ((TEST=" + iNotest.ToString() + ") AND "+ sAlerte + ")";
                accBD.doREQ_ACT(sSql);
            }
        }

        public void SetScore(int iNotest, string sScore)
        {
           // A blank sScore leaves SCORE unchanged. A null sScore throws here.
           if (sScore.Trim() != "")
           {
               QUATEVIA.API.PP.UTILS.BD.AccesBD accBD = new QUATEVIA.API.PP.UTILS.BD.AccesBD(DATIMEngine.sConxString);

               try
               {
                   // sScore is first tried as the name of a public method of this class taking the
                   // test number, such as GetScoreABS. Its text result is written into the SQL as
                   // is, which is why the getters return dot decimals.
                   string sTmp = Convert.ToString(this.GetType().InvokeMember(sScore, System.Reflection.BindingFlags.InvokeMethod, null, this, new object[] { iNotest }));
                   string sSql = "UPDATE T_RESULDATIM SET T_RESULDATIM.SCORE=" + sTmp + " WHERE (T_RESULDATIM.TEST=" + iNotest.ToString() + ")";
                   accBD.doREQ_ACT(sSql);
               }
               catch (MissingMethodException)
               {
                   // When no method has that name, sScore is used instead as a SQL expression over
                   // the joined result and reference columns, such as "REF_TEST_DATIM.PONDER". An
                   // error inside a named method is not caught here.
                   string sSql = "UPDATE T_RESULDATIM  " +
                                     "INNER JOIN REF_TEST_DATIM ON T_RESULDATIM.TEST = REF_TEST_DATIM.TEST " +
                                     "SET T_RESULDATIM.SCORE=" + sScore +
                                     " WHERE ((REF_TEST_DATIM.TYPEB=" + DATIMEngine.sLocTypEtab + ") AND (T_RESULDATIM.TEST=" + iNotest.ToString() + "))";
                   accBD.doREQ_ACT(sSql);
               }
               
           }
        }


    }
}
