/*
 * Built the same way as dsModuleA, with a two-column ACTRSS table. Each row pairs an activity
 * number with an RSS number, both kept as strings.
 */
using System.Data;

namespace LEDDA
{
    /// <summary>
    /// Bilan du module B : l'en-tête TRAITEMENT et une ligne ACTRSS par couple activité / RSS.
    /// </summary>
    public class dsModuleB : dsModule
    {
        public dsModuleB() : base("dsModuleB")
        {
            // The base constructor adds TRAITEMENT first, then ACTRSS is added here.
            this.Tables.Add(new ACTRSSDataTable());
        }

        public ACTRSSDataTable ACTRSS
        {
            get { return (ACTRSSDataTable)this.Tables["ACTRSS"]; }
        }

        public class ACTRSSDataTable : TableTypee<ACTRSSRow>
        {
            public ACTRSSDataTable() : base("ACTRSS", "NumActivite", "NumRss")
            {
            }

            public ACTRSSRow NewACTRSSRow()
            {
                return (ACTRSSRow)this.NewRow();
            }

            /// <summary>
            /// Makes NewRow give an ACTRSSRow, so NewACTRSSRow's cast holds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ACTRSSRow(builder);
            }
        }

        public class ACTRSSRow : DataRow
        {
            internal ACTRSSRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// No key or unique constraint is set on the table, so the same activity/RSS pair can
            /// be added twice.
            /// </summary>
            public string NumActivite { get { return this["NumActivite"] as string; } set { this["NumActivite"] = value; } }
            public string NumRss { get { return this["NumRss"] as string; } set { this["NumRss"] = value; } }
        }
    }
}
