/*
 * Builds the typed DataSets of the two module reports by hand. Each table is a DataTable subclass
 * whose columns are all strings and whose rows are created as a typed DataRow subclass, so casts
 * such as (TRAITEMENTRow)NewRow() succeed. The base constructor adds TRAITEMENT, and each derived
 * DataSet adds its own table after it. Tables are found again by name through the Tables indexer.
 */
using System;
using System.Data;

namespace LEDDA
{
    /// <summary>
    /// Base des DataSets typés des bilans (dsModuleA, dsModuleB) : la table TRAITEMENT, en-tête
    /// du traitement, commune aux deux modules. Toutes les colonnes sont des chaînes.
    /// </summary>
    public class dsModule : DataSet
    {
        protected dsModule(string nomDataSet)
        {
            this.DataSetName = nomDataSet;
            this.Tables.Add(new TRAITEMENTDataTable());
        }

        public TRAITEMENTDataTable TRAITEMENT
        {
            // The table is looked up by name on each call rather than held in a field. The cast
            // assumes the table of that name is the TRAITEMENTDataTable the constructor added.
            get { return (TRAITEMENTDataTable)this.Tables["TRAITEMENT"]; }
        }

        /// <summary>
        /// Table typée : colonnes de chaînes, lignes de type TLigne.
        /// </summary>
        public abstract class TableTypee<TLigne> : DataTable where TLigne : DataRow
        {
            /// <summary>
            /// Columns are added in the order given, which sets their order in the table and in any
            /// grid bound to it. Every column is a string, so counts are stored as text.
            /// </summary>
            protected TableTypee(string nomTable, params string[] colonnes) : base(nomTable)
            {
                foreach (string colonne in colonnes)
                {
                    this.Columns.Add(colonne, typeof(string));
                }
            }

            /// <summary>
            /// GetRowType tells DataTable which row class it builds. Together with
            /// NewRowFromBuilder in each subclass, it makes the rows TLigne instances.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(TLigne);
            }
        }

        public class TRAITEMENTDataTable : TableTypee<TRAITEMENTRow>
        {
            public TRAITEMENTDataTable() : base("TRAITEMENT", "date", "periode", "Finess", "Statut", "type", "signature", "signaturedonnees")
            {
            }

            public TRAITEMENTRow NewTRAITEMENTRow()
            {
                return (TRAITEMENTRow)this.NewRow();
            }

            /// <summary>
            /// Overriding this factory makes NewRow return a TRAITEMENTRow, so the cast in
            /// NewTRAITEMENTRow holds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TRAITEMENTRow(builder);
            }
        }

        public class TRAITEMENTRow : DataRow
        {
            internal TRAITEMENTRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Reading with "as string" turns a DBNull cell, such as a column never set, into null
            /// rather than throwing.
            /// </summary>
            public string date { get { return this["date"] as string; } set { this["date"] = value; } }
            public string periode { get { return this["periode"] as string; } set { this["periode"] = value; } }
            public string Finess { get { return this["Finess"] as string; } set { this["Finess"] = value; } }
            public string Statut { get { return this["Statut"] as string; } set { this["Statut"] = value; } }
            public string type { get { return this["type"] as string; } set { this["type"] = value; } }
            public string signature { get { return this["signature"] as string; } set { this["signature"] = value; } }
            public string signaturedonnees { get { return this["signaturedonnees"] as string; } set { this["signaturedonnees"] = value; } }
        }
    }
}
