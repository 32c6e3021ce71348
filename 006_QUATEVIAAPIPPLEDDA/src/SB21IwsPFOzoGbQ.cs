/*
 * Turns fixed-width text lines and OleDb result rows into lazily produced objects that can be
 * enumerated. The text reader overload keeps only the lines whose RSS number field is in a
 * caller-given list. The data reader overload maps each row to an RssDefinition. Both are
 * iterators, so nothing is read until the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.OleDb;
using System.Resources;

/////////////////////////////////////////////////////////////////////////////
// Attention : Requêtes LINQ interdites en .NET 2.0 (utiliser Linqbridge)
/////////////////////////////////////////////////////////////////////////////
//
// Extraction des RSS
// 
/////////////////////////////////////////////////////////////////////////////

namespace QUATEVIA.API.PP.LEDDA
{
    /// <summary>
    /// One matched line from the text source: its 1-based line number, its raw 20-character RSS
    /// number field, and the full line.
    /// </summary>
    public class RssItem
    {
        private int _Counter;

        private string _NumRSS;

        private string _Data;

        public int Counter
        {
            get { return _Counter; }
            set { _Counter = value; }
        }

        public string NumRSS
        {
            get { return _NumRSS; }
            set { _NumRSS = value; }
        }

        public string Data
        {
            get { return _Data; }
            set { _Data = value; }
        }
    }

    /// <summary>
    /// One row read by the OleDbDataReader overload, with fields named after its columns.
    /// </summary>
    public class RssDefinition
    {
       private int _NUMSEQECH;

        private string _FINESS;

        /// <summary>
        /// Filled from the CPTSEQUENCE column, not from a column named BillingCode.
        /// </summary>
        private int _BillingCode;

        private string _INTACT;

        private double _EFFACT;

        private double _EFFECH;

        private string _DATEDEB;

        private string _DATEFIN;

        private string _NUMRSS;

        public int NUMSEQECH
        {
            get { return _NUMSEQECH; }
            set { _NUMSEQECH = value; }
        }

        public string FINESS
        {
            get { return _FINESS; }
            set { _FINESS = value; }
        }

        public int BillingCode
        {
            get { return _BillingCode; }
            set { _BillingCode = value; }
        }

        public string INTACT
        {
            get { return _INTACT; }
            set { _INTACT = value; }
        }

        public double EFFACT
        {
            get { return _EFFACT; }
            set { _EFFACT = value; }
        }

        public double EFFECH
        {
            get { return _EFFECH; }
            set { _EFFECH = value; }
        }



        public string DATEDEB
        {
            get { return _DATEDEB; }
            set { _DATEDEB = value; }
        }

        public string DATEFIN
        {
            get { return _DATEFIN; }
            set { _DATEFIN = value; }
        }



         public string NUMRSS
        {
            get { return _NUMRSS; }
            set { _NUMRSS = value; }
        }

    }

    public static class LinqToRss
    {
        /// <summary>
        /// Reads to the end of the reader. Every line counts toward the counter, matched or not, so
        /// Counter is the line's position in the whole source.
        /// </summary>
        public static IEnumerable<RssItem> AsEnumerable(this TextReader reader, List<string> LofRssToRetrieve)
        {

            string line;
            int My_counter = 0;
            // The RSS number field is the 20 characters from index 27 to index 46, so any line
            // shorter than 47 characters makes Substring throw.
            int My_Position_Numerorss = 27;
            int My_Longueur_Numerorss = 20;

            while ((line = reader.ReadLine()) != null)
            {
                My_counter++;
                // The trimmed field is compared, but NumRSS keeps the padding. For example, a
                // field of "12345" followed by 15 spaces matches list entry "12345" but is stored
                // with its spaces.
                if (LofRssToRetrieve.IndexOf(line.Substring(My_Position_Numerorss, My_Longueur_Numerorss).Trim()) != -1)
                    yield return new RssItem { Counter = My_counter, NumRSS = line.Substring(My_Position_Numerorss, My_Longueur_Numerorss), Data = line };
            }
            // Because the method is an iterator, this check runs only after the caller has
            // enumerated to the end of an empty source.
            if (My_counter == 0)
            {
                throw new Exception("Erreur dans la lecture des RSS dans le fichier de base temporaire");
            }

        }

        /// <summary>
        /// Advances the caller's reader, which the caller must keep open while enumerating.
        /// </summary>
        public static IEnumerable<RssDefinition> AsEnumerable(this OleDbDataReader dataReader)
        {
            while (dataReader.Read())
            {
                // A DBNull in a numeric column makes Convert throw, while string columns turn
                // DBNull into an empty string.
                yield return new RssDefinition
                {
                    NUMSEQECH = Convert.ToInt32(dataReader["NUMSEQECH"]),
                    FINESS = dataReader["FINESS"].ToString(),
                    BillingCode = Convert.ToInt32(dataReader["CPTSEQUENCE"]),
                    INTACT = dataReader["INTACT"].ToString(),
                    EFFACT = Convert.ToDouble(dataReader["EFFACT"]),
                    EFFECH = Convert.ToDouble(dataReader["EFFECH"]),

                    DATEDEB = dataReader["DATEDEB"].ToString(),
                    DATEFIN = dataReader["DATEFIN"].ToString(),
                    NUMRSS = dataReader["NUMRSS"].ToString()
                };
            }
        }



    }

}
