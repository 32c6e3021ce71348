/*
 * Shows one table of a caller-supplied DataSet in a read-only grid under a title. The caller sets
 * the properties before showing the form. They are read only in the Load handler, so changes made
 * after loading do not reach the display. ModuleRapport and RepertoireTravail are stored but never
 * read in this form.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace LEDDA
{
    /// <summary>
    /// Aperçu du bilan d'un module : le titre du rapport, puis les lignes de la table
    /// NomDataTable du DataSet fourni, dans une grille.
    /// </summary>
    public class frmReportView : Form
    {
        public enum Module
        {
            ModuleA,
            ModuleB
        }

        private string nomDataTable;
        private DataSet dataSetXml;
        private Module moduleRapport;
        private string repertoireTravail;
        private string titreReport;

        private System.Windows.Forms.Label lblTitre;
        private System.Windows.Forms.DataGridView dgvRapport;

        public frmReportView()
        {
            this.InitializeComponent();
        }

        public string NomDataTable
        {
            get { return this.nomDataTable; }
            set { this.nomDataTable = value; }
        }

        public DataSet DataSetXml
        {
            get { return this.dataSetXml; }
            set { this.dataSetXml = value; }
        }

        public Module ModuleRapport
        {
            get { return this.moduleRapport; }
            set { this.moduleRapport = value; }
        }

        public string RepertoireTravail
        {
            get { return this.repertoireTravail; }
            set { this.repertoireTravail = value; }
        }

        public string TitreReport
        {
            get { return this.titreReport; }
            set { this.titreReport = value; }
        }

        /// <summary>
        /// Le rapport est construit à l'affichage, avec les valeurs fixées par l'appelant.
        /// </summary>
        private void frmReportView_Load(object sender, EventArgs e)
        {
            this.Text = this.titreReport;
            this.lblTitre.Text = this.titreReport;
            // Binding is by table name, so DataSetXml and NomDataTable must be set before Load. A
            // name the set does not contain gives a null table and an empty grid.
            this.dgvRapport.DataSource = this.dataSetXml.Tables[this.nomDataTable];
        }

        private void InitializeComponent()
        {
            this.lblTitre = new System.Windows.Forms.Label();
            this.dgvRapport = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRapport)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitre
            // 
            this.lblTitre.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitre.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.lblTitre.Name = "lblTitre";
            this.lblTitre.Size = new System.Drawing.Size(800, 40);
            this.lblTitre.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dgvRapport
            // 
            this.dgvRapport.AllowUserToAddRows = false;
            this.dgvRapport.AllowUserToDeleteRows = false;
            this.dgvRapport.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvRapport.Name = "dgvRapport";
            this.dgvRapport.ReadOnly = true;
            // 
            // frmReportView
            // 
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.Add(this.dgvRapport);
            this.Controls.Add(this.lblTitre);
            this.Name = "frmReportView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.frmReportView_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvRapport)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
