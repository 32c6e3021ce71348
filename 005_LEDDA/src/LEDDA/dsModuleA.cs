/*
 * Adds to the common TRAITEMENT header an ACTIVITE table with one string column per field of an
 * activity line. It follows the base pattern: a typed DataTable whose row factory builds
 * ACTIVITERow, and typed properties that read and write row cells by column name.
 */
using System.Data;

namespace LEDDA
{
    /// <summary>
    /// Bilan du module A : l'en-tête TRAITEMENT et une ligne ACTIVITE par activité.
    /// </summary>
    public class dsModuleA : dsModule
    {
        public dsModuleA() : base("dsModuleA")
        {
            // This is added after TRAITEMENT, so the set holds two tables, each reachable by its
            // name.
            this.Tables.Add(new ACTIVITEDataTable());
        }

        public ACTIVITEDataTable ACTIVITE
        {
            get { return (ACTIVITEDataTable)this.Tables["ACTIVITE"]; }
        }

        public class ACTIVITEDataTable : TableTypee<ACTIVITERow>
        {
            /// <summary>
            /// The counts EffectifPmsiSansDoublons, EffectifLedda and EffectifLeddaSansDoublons are
            /// strings like every other column, so any sum or comparison must parse them first.
            /// </summary>
            public ACTIVITEDataTable() : base("ACTIVITE", "numero", "libelle", "EffectifPmsiSansDoublons", "EffectifLedda", "EffectifLeddaSansDoublons", "TypeActiv", "Fichiercsv")
            {
            }

            public ACTIVITERow NewACTIVITERow()
            {
                return (ACTIVITERow)this.NewRow();
            }

            /// <summary>
            /// Makes NewRow return an ACTIVITERow, so the cast in NewACTIVITERow holds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ACTIVITERow(builder);
            }
        }

        public class ACTIVITERow : DataRow
        {
            internal ACTIVITERow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Each property reads its cell with "as string", giving null for a DBNull cell, and
            /// addresses it by column name. A column renamed in the table constructor must be
            /// renamed here too.
            /// </summary>
            public string numero { get { return this["numero"] as string; } set { this["numero"] = value; } }
            public string libelle { get { return this["libelle"] as string; } set { this["libelle"] = value; } }
            public string EffectifPmsiSansDoublons { get { return this["EffectifPmsiSansDoublons"] as string; } set { this["EffectifPmsiSansDoublons"] = value; } }
            public string EffectifLedda { get { return this["EffectifLedda"] as string; } set { this["EffectifLedda"] = value; } }
            public string EffectifLeddaSansDoublons { get { return this["EffectifLeddaSansDoublons"] as string; } set { this["EffectifLeddaSansDoublons"] = value; } }
            public string TypeActiv { get { return this["TypeActiv"] as string; } set { this["TypeActiv"] = value; } }
            public string Fichiercsv { get { return this["Fichiercsv"] as string; } set { this["Fichiercsv"] = value; } }
        }
    }
}
