/*
 * Fills a fixed-size about box from the executing assembly's product, company and description
 * attributes and its version number. InitializeComponent must run first in the constructor,
 * because it creates the labels that the constructor then writes to. The OK button closes the
 * dialog.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace LEDDA
{
    /// <summary>
    /// Boîte « À propos » : nom du produit, version, société et description, lus dans les
    /// attributs de l'assembly du programme.
    /// </summary>
    public class APropos : Form
    {
        private System.Windows.Forms.Label lblProduit;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblSociete;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Button btnOK;

        public APropos()
        {
            this.InitializeComponent();
            // GetExecutingAssembly is the assembly that holds this form, so the text comes from
            // the attributes compiled into that assembly, not from the caller's.
            Assembly assembly = Assembly.GetExecutingAssembly();
            string produit = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute))).Product;
            this.Text = "À propos de " + produit;
            this.lblProduit.Text = produit;
            this.lblVersion.Text = "Version " + assembly.GetName().Version.ToString();
            this.lblSociete.Text = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute))).Company;
            this.lblDescription.Text = ((AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyDescriptionAttribute))).Description;
        }

        /// <summary>
        /// This also runs on Enter, since btnOK is the form's AcceptButton.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lblProduit = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblSociete = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProduit
            // 
            this.lblProduit.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.lblProduit.Location = new System.Drawing.Point(12, 12);
            this.lblProduit.Name = "lblProduit";
            this.lblProduit.Size = new System.Drawing.Size(376, 24);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(12, 44);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(376, 20);
            // 
            // lblSociete
            // 
            this.lblSociete.Location = new System.Drawing.Point(12, 68);
            this.lblSociete.Name = "lblSociete";
            this.lblSociete.Size = new System.Drawing.Size(376, 20);
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(12, 92);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(376, 40);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(313, 140);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // APropos
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(400, 175);
            this.Controls.Add(this.lblProduit);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblSociete);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "APropos";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
