/*
 * Runs a two-stage LEDDA processing from one Windows form. The stage A tab picks a .ldd delivery,
 * shows its header in read-only fields, runs the LEDDA_A engine and saves its report data as XML.
 * The stage B tab runs LEDDA_B on a second .ldd, using the stage A state. The stages share state
 * through leddaA: frmTraitement_Layout links it into a new leddaB on each layout pass of the stage
 * B tab, and a stage B run writes the linked state back into leddaA. Each run clears both
 * datasets, fills one from the form and the engine, writes it to the work folder's save subfolder
 * and records that path on the state, so the preview buttons can reload it later. On load, the
 * form checks a version computed from the shipped binaries against VERSION.txt and closes if they
 * differ.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using QUATEVIA.API.PP.LEDDA;
using System.IO;
using System.Text;
using Quatevia.Common.Log;
using Quatevia.LEDDA.Common;
using System.Data;
using System.Configuration;

namespace LEDDA
{
    public class frmTraitement : Form
    {
        /// <summary>
        /// Stage A report data: one TRAITEMENT row from the form plus one ACTIVITE row per
        /// activity. It is written to dsMA.xml and read back by the stage A preview when empty.
        /// </summary>
        private dsModuleA ddMA;

        /// <summary>
        /// Stage B report data: one TRAITEMENT row plus ACTRSS rows. It is written to dsMB.xml and
        /// read back by the stage B preview when empty.
        /// </summary>
        private dsModuleB ddMB;

        /// <summary>
        /// Stage A engine state. It is replaced when a .ldd is picked, when stage A runs, and after
        /// a stage B run, which stores its linked state here.
        /// </summary>
        private QUATEVIA.API.PP.LEDDA.LEDDA_A leddaA;

        /// <summary>
        /// Rebuilt on every layout pass of the stage B tab; the stage B file chosen in the form is
        /// carried over to each new instance.
        /// </summary>
        private QUATEVIA.API.PP.LEDDA.LEDDA_B leddaB;

        /// <summary>
        /// Stage A state whose folders were last copied into the stage B fields.
        /// </summary>
        private QUATEVIA.API.PP.LEDDA.LEDDA_A etatRelie;

        /// <summary>
        /// Holds designer components so Dispose can release them. InitializeComponent adds none
        /// itself.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox grpInfoA;
        private System.Windows.Forms.TextBox txtIdeFinessA;
        private System.Windows.Forms.Label lblFinessA;
        private System.Windows.Forms.Label lblPeriodeA;
        private System.Windows.Forms.Label lblDateA;
        /// <summary>
        /// Disabled and set to a custom format; its Text becomes the date column of the stage A
        /// TRAITEMENT row.
        /// </summary>
        private System.Windows.Forms.DateTimePicker dtRapportDate;
        private System.Windows.Forms.TextBox txtPeriodeA;
        private System.Windows.Forms.Label lblStatutA;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabModuleA;
        private System.Windows.Forms.TabPage tabModuleB;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fichierToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem quitterToolStripMenuItem2;
        private System.Windows.Forms.RadioButton rdbTestA;
        private System.Windows.Forms.RadioButton rdbProductionA;
        private System.Windows.Forms.Label lblTypeEtabA;
        private System.Windows.Forms.TextBox txtTypeETabA;
        private System.Windows.Forms.Label lblSignOutilsA;
        private System.Windows.Forms.TextBox txtSignOutils;
        private System.Windows.Forms.Button btQuiter;
        private System.Windows.Forms.Label lblFileA;
        private System.Windows.Forms.TextBox txtFileAProcessA;
        private System.Windows.Forms.Button btTrouverFichierA;
        private System.Windows.Forms.Button btnPrevisualiserA;
        private System.Windows.Forms.Button btnTraiterA;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.ToolStripMenuItem fichierToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem quitterToolStripMenuItem1;
        private System.Windows.Forms.Button btTrouverFichierB;
        private System.Windows.Forms.TextBox txtFileToProcessB;
        private System.Windows.Forms.Label lblFileB;
        private System.Windows.Forms.Button btnPrevisuB;
        private System.Windows.Forms.Button btnTraiterB;
        private System.Windows.Forms.GroupBox grpInfoB;
        private System.Windows.Forms.TextBox txtSignOutilsB;
        private System.Windows.Forms.Label lblSignOutilsB;
        private System.Windows.Forms.TextBox txtTypeETabB;
        private System.Windows.Forms.Label lblTypeEtabB;
        private System.Windows.Forms.RadioButton rbTestB;
        private System.Windows.Forms.RadioButton rbProductionB;
        private System.Windows.Forms.Label lblStatutB;
        private System.Windows.Forms.TextBox txtPeriodeB;
        private System.Windows.Forms.DateTimePicker dtRapportDateB;
        private System.Windows.Forms.Label lblDateB;
        private System.Windows.Forms.Label lblPeriodeB;
        private System.Windows.Forms.TextBox txtIdeFinessB;
        private System.Windows.Forms.Label lblFinessB;
        private System.Windows.Forms.ToolStripMenuItem fichierToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem quitterToolStripMenuItem3;
        /// <summary>
        /// Shows the tool-signature match or mismatch text. lblLedda_A on the stage B tab is always
        /// given the same text.
        /// </summary>
        private System.Windows.Forms.Label lblLedda;
        private System.Windows.Forms.TextBox txtSauvegarde;
        private System.Windows.Forms.Button btTrouverRepSauvegardeA;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.ToolStripMenuItem fichierToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quitterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem aideToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aProposToolStripMenuItem;
        private System.Windows.Forms.Button btTrouverRepReferentiel;
        /// <summary>
        /// Despite the label, this path goes into ExportDirectory, not ReferencesDirectory, which
        /// is always the Referentiels folder under the startup path.
        /// </summary>
        private System.Windows.Forms.TextBox txtReferentiel;
        private System.Windows.Forms.Label lblReferentiel;
        private System.Windows.Forms.Button btTrouverRepOutputB;
        private System.Windows.Forms.TextBox txtModuleBDestOutput;
        private System.Windows.Forms.Label lblModuleBDestOutput;
        private System.Windows.Forms.Button btRepSauvegardeB;
        private System.Windows.Forms.TextBox txtModuleBSauvegarde;
        private System.Windows.Forms.Label lblLedda_A;
        private System.Windows.Forms.Label lblSignDonneesA;
        private System.Windows.Forms.TextBox txtSignDonnees;
        private System.Windows.Forms.TextBox txtSigneDonneesB;
        private System.Windows.Forms.Label lblSignDonneesB;


        /// <summary>
        /// The datasets are created before InitializeComponent, so they exist by the time the
        /// Layout and Load handlers first run.
        /// </summary>
        public frmTraitement()
        {
            this.ddMA = new dsModuleA();
            this.ddMB = new dsModuleB();
            this.InitializeComponent();
        }

        /// <summary>
        /// Traitement de la fermeture de la fenêtre
        /// </summary>
        private void btQuiter_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        ///Affichage d'un bilan 
        /// </summary>
         private void btnPrevisualiserA_Click(object sender, System.EventArgs e)
         {
             // The cursor is restored in the finally block on every exit, including the silent
             // return.
             this.Cursor = Cursors.WaitCursor;

             try
             {

                 LogManager.trace("Traitement du LEDDA module A -> prévisalisation !");


                 frmReportView frmRV = new frmReportView();

                 frmRV.NomDataTable = "ACTIVITE";

                 // With no linked stage A state, whatever is in memory is shown, which may be an
                 // empty dataset.
                 if (this.leddaB.Statemod_a == null)
                 {
                     frmRV.DataSetXml = this.ddMA;

                 }
                 else
                 {
                     // The saved XML is only read when the in-memory table is empty, so data from
                     // a run in this session is not read twice or overwritten.
                     if (this.ddMA.ACTIVITE.Rows.Count == 0)
                     {
                         this.ddMA.ReadXml(((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).CheminDsModuleA); 
                     }

                     frmRV.DataSetXml = this.ddMA;

                 }


                 frmRV.ModuleRapport = frmReportView.Module.ModuleA;


                 // After a stage A run or a file pick, leddaA supplies the work folder. Otherwise
                 // it comes from the state linked to leddaB.
                 if (this.leddaA == null)
                 {
                     frmRV.RepertoireTravail = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).WksDirName;
                 }
                 else
                 {
                     frmRV.RepertoireTravail = this.leddaA.WksDirName;
                 }

                 frmRV.TitreReport = LEDDA.Properties.Resources.ASReportLeddaA;

                 // Show is not modal, so several report windows can be open at once.
                 frmRV.Show();

             }
             catch (NullReferenceException)
             {

                // Any null dereference in the block, for example when no stage B engine or stage A
                // state exists yet, ends the preview with no message.
                return;

             }
             catch (Exception ex)
             {

                 MessageBox.Show(ex.Message, "LEDDA", MessageBoxButtons.OK);
                 // The LeddaException is built but not thrown, so control reaches the finally
                 // block as normal.
                 new LeddaException(ex.Message, ex);

             }
             finally
             {

                 this.Cursor = Cursors.Default;

             }

         }


        /// <summary>
        /// Traitement de l'extraction LEDDA A
        /// </summary>
        private void btnQuiterA_Click(object sender, System.EventArgs e)
        {
            // Despite its name, this is the Click handler of btnTraiterA. The checks below run in
            // a fixed order and the first failure is shown. The order is: file path given, export
            // folder given, backup folder exists if given, file exists, export folder exists.
            this.Cursor = Cursors.WaitCursor;

            try
            {

                if (string.IsNullOrEmpty(this.txtFileAProcessA.Text))
                {
                    throw new Exception(LEDDA.Properties.Resources.ASErrTxtFEProcessA);
                }


                if (string.IsNullOrEmpty(this.txtReferentiel.Text))
                {
                    throw new Exception(LEDDA.Properties.Resources.ASErrTxtRefProcessA);
                }

                // The backup folder is optional: an empty box skips the check and passes an empty
                // SavDirName to the engine.
                if (!string.IsNullOrEmpty(this.txtSauvegarde.Text))
                {
                    if (!Directory.Exists(this.txtSauvegarde.Text))
                    {
                        throw new Exception(string.Format(LEDDA.Properties.Resources.ASErrDirNotFoundA, this.txtSauvegarde.Text));
                    }

                }


                if (!File.Exists(this.txtFileAProcessA.Text))
                {
                    throw new Exception(string.Format(LEDDA.Properties.Resources.ASErrFileNotFoundA, this.txtFileAProcessA.Text));
                }


                if (!Directory.Exists(this.txtReferentiel.Text))
                {
                    throw new Exception(string.Format(LEDDA.Properties.Resources.ASErrDirNotFoundA, this.txtReferentiel.Text));
                }

                LogManager.trace("Traitement du LEDDA module A !");
                
                // A new engine is built for each run, so header data left by an earlier file pick
                // is not reused.
                this.leddaA = new LEDDA_A();
                this.leddaA.FE_FileName = this.txtFileAProcessA.Text;
                this.leddaA.ReferencesDirectory = Application.StartupPath + @"\Referentiels";
                this.leddaA.SavDirName = this.txtSauvegarde.Text;
                this.leddaA.InstallDir = Application.StartupPath;
                this.leddaA.ExportDirectory = this.txtReferentiel.Text;
                // Process must come before SerialisationModuleA, because serialization reads the
                // activity list and WksDirName from this engine.
                this.leddaA.Process();

                LogManager.trace("Sauvegarde de l'état !");
                LogManager.trace("Sérialisation des livrables en Xml pour le module ré-ententrant ");
                

                // Both datasets are cleared so neither preview shows rows from an earlier run. The
                // stage B data stays empty until stage B runs again.
                this.ddMA.Clear();
                this.ddMB.Clear();
                // This sets CheminDsModuleA on leddaA, so the saved state can carry the XML path
                // that the preview reloads.
                this.SerialisationModuleA();

                //Sauvegarde de l'état d'avancement du traitement


                this.leddaA.SaveStateOfProcess();
                LogManager.trace("Suppression des tables !");
                // The engine's tables are dropped only after serialization and state saving have
                // read what they need.
                this.leddaA.DropDB();

                MessageBox.Show(LEDDA.Properties.Resources.ASMessageProcessDone, "LEDDA", MessageBoxButtons.OK, MessageBoxIcon.Information);


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "LEDDA", MessageBoxButtons.OK, MessageBoxIcon.Error);
                new LeddaException(ex.Message, ex);
            }

            // This line runs whether the try block succeeded or not, because the catch does not
            // rethrow.
            this.Cursor = Cursors.Default;

        }

        private void trouverFichierExtraction_Click(object sender, System.EventArgs e)
        {

            // FileName is cleared so the dialog does not open on the previous choice.
            this.openFileDialog.FileName = "";
            this.openFileDialog.DefaultExt = "ldd";
            this.openFileDialog.Filter = "Livraison ENC LEDDA (*.ldd)|*.ldd";

            if (this.openFileDialog.ShowDialog() == DialogResult.OK)
            {

                this.txtFileAProcessA.Text = this.openFileDialog.FileName;


                // Only the header is read here, through RetrieveFEInfo; nothing is processed. The
                // new leddaA is linked into leddaB on the next layout pass of the stage B tab.
                this.leddaA = new LEDDA_A();
                this.leddaA.FE_FileName = this.txtFileAProcessA.Text;
                this.leddaA.ReferencesDirectory = Application.StartupPath + @"\Referentiels";
                this.leddaA.SavDirName = this.txtSauvegarde.Text;
                this.leddaA.InstallDir = Application.StartupPath;
                this.leddaA.ExportDirectory = this.txtReferentiel.Text;
                this.leddaA.RetrieveFEInfo();

                this.txtIdeFinessA.Text = this.leddaA.FINESS;
                // Example: Periode 3 and Annee 2020 display as "3/2020".
                this.txtPeriodeA.Text = this.leddaA.Periode.ToString() + "/" + this.leddaA.Annee.ToString();
                this.txtTypeETabA.Text = this.leddaA.NomTypEtab.ToString();


                // A Statut of 1 checks Production and 2 checks Test. Any other value leaves both
                // buttons unchanged.
                if (this.leddaA.Statut == 1)
                {
                    this.rdbProductionA.Checked = true;
                }

                if (this.leddaA.Statut == 2)
                {
                    this.rdbTestA.Checked = true;
                }

                this.txtSignOutils.Text = this.leddaA.SignRef;

                // The literal "??" is the only value treated as a signature mismatch; any other
                // text, including empty, shows the match message.
                if (this.leddaA.SignRef == "??")
                {
                    this.lblLedda.Text = this.lblLedda_A.Text = LEDDA.Properties.Resources.ASWarnOutilLeddaMismatch;
                }
                else
                {
                    this.lblLedda.Text = this.lblLedda_A.Text = LEDDA.Properties.Resources.ASWarnOutilLeddaMatch;
                }

                this.txtSignDonnees.Text = this.leddaA.SignDataArchive;

            }

        }

        private void quitterToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Only the text box is set here. leddaB.FileToProcess is taken from it on the next layout
        /// pass and again when stage B runs.
        /// </summary>
        private void btTrouverFichierB_Click(object sender, System.EventArgs e)
        {

            this.openFileDialog.FileName = "";
            this.openFileDialog.DefaultExt = "ldd";
            this.openFileDialog.Filter = "Livraison ENC LEDDA (*.ldd)|*.ldd";

            if (this.openFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.txtFileToProcessB.Text = this.openFileDialog.FileName;

            }
        }

        /// <summary>
        /// Traitement de l'extraction LEDDA B
        /// </summary>
        private void btnTraiterB_Click(object sender, System.EventArgs e)
        {

            // The checks mirror stage A: file given, output folder given, backup folder exists if
            // given, file exists, output folder exists. The stage A resource texts are reused for
            // missing paths.
            this.Cursor = Cursors.WaitCursor;

            try
            {
                if (string.IsNullOrEmpty(this.txtFileToProcessB.Text))
                {
                    throw new Exception(LEDDA.Properties.Resources.ASErrTxtFEProcessB);
                }


                if (string.IsNullOrEmpty(this.txtModuleBDestOutput.Text))
                {
                    throw new Exception(LEDDA.Properties.Resources.ASErrTxtRepProcessB);
                }


                if (!string.IsNullOrEmpty(this.txtModuleBSauvegarde.Text) && !Directory.Exists(this.txtModuleBSauvegarde.Text))
                {
                    throw new Exception(string.Format(LEDDA.Properties.Resources.ASErrDirNotFoundA, this.txtModuleBSauvegarde.Text));
                }

                if (!File.Exists(this.txtFileToProcessB.Text))
                {
                    throw new Exception(string.Format(LEDDA.Properties.Resources.ASErrFileNotFoundA, this.txtFileToProcessB.Text));
                }


                if (!Directory.Exists(this.txtModuleBDestOutput.Text))
                {
                    throw new Exception(string.Format(LEDDA.Properties.Resources.ASErrDirNotFoundA, this.txtModuleBDestOutput.Text));
                }

                LogManager.trace("Traitement du LEDDA module B !");

                // leddaB is the instance built on the last layout pass of the stage B tab.
                this.leddaB.FileToProcess = this.txtFileToProcessB.Text;
                this.leddaB.SavDirName = this.txtModuleBSauvegarde.Text;
                this.leddaB.InstallDir = Application.StartupPath;
                this.leddaB.ExportDirectory = this.txtModuleBDestOutput.Text;

                // The linked stage A state receives the stage B folders, so its saved state and
                // the later layout passes point at them. If no state is linked, this throws and
                // the error is shown.
                this.leddaB.Statemod_a.SavDirName = this.txtModuleBSauvegarde.Text;
                this.leddaB.Statemod_a.InstallDir = Application.StartupPath;
                this.leddaB.Statemod_a.ExportDirectory = this.txtModuleBDestOutput.Text;

                // Process runs before SerialisationModuleB, which reads RecupererActiviteRSS and
                // the linked state's work folder.
                this.leddaB.Process();

                LogManager.trace("Sauvegarde de l'état !");
                LogManager.trace("Sérialisation des livrables en Xml ");
                

                this.ddMA.Clear();
                this.ddMB.Clear();


                this.SerialisationModuleB();


                //Sauvegarde de l'état d'avancement du traitement

                this.leddaA = this.leddaB.Statemod_a;
                // The linked state, now holding CheminDsModuleB, becomes leddaA and is saved. The
                // next layout pass links it again.
                this.leddaA.SaveStateOfProcess();

                LogManager.trace("Suppression des tables !");
                this.leddaB.DropDB();

                MessageBox.Show(LEDDA.Properties.Resources.ASMessageExtractionDoneB, "LEDDA", MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "LEDDA", MessageBoxButtons.OK, MessageBoxIcon.Error);
                new LeddaException(ex.Message, ex);
            }


            this.Cursor = Cursors.Default;



        }

        /// <summary>
        /// Traitement de l'affichage du bilan du traitement du module B
        /// </summary>
        private void btnPrevisuB_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            try
            {

                LogManager.trace("Traitement du LEDDA module B -> prévisalisation !");


                frmReportView frmRV = new frmReportView();

                // With no saved XML path, only the in-memory dataset is shown. Otherwise the XML
                // is read only when the ACTRSS table is empty.
                if (string.IsNullOrEmpty(this.leddaB.Statemod_a.CheminDsModuleB))
                {
                    frmRV.DataSetXml = this.ddMB;

                }
                else
                {
                    if (this.ddMB.ACTRSS.Rows.Count == 0)
                    {
                        this.ddMB.ReadXml(((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).CheminDsModuleB);
                    }

                    frmRV.DataSetXml = this.ddMB;

                }



                frmRV.NomDataTable = "ACTRSS";
                frmRV.ModuleRapport = frmReportView.Module.ModuleB;
                // The work folder always comes from the linked state here, unlike the stage A
                // preview, which prefers leddaA.
                frmRV.RepertoireTravail = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).WksDirName; 
                frmRV.TitreReport = LEDDA.Properties.Resources.ASReportLeddaB;

                frmRV.Show();

            }
            catch (NullReferenceException)
            {

                // As for stage A, a null dereference, such as when no stage A state is linked,
                // ends the preview silently.
                return;

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "LEDDA", MessageBoxButtons.OK);
                new LeddaException(ex.Message, ex);

            }
            finally
            {
                this.Cursor = Cursors.Default;
            }




        }

        /// <summary>
        /// The folder dialog is shared with the other folder pickers, so it opens on the last
        /// folder chosen in any of them.
        /// </summary>
        private void btTrouverRepSauvegardeA_Click(object sender, System.EventArgs e)
        {
            if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                this.txtSauvegarde.Text = this.folderBrowserDialog.SelectedPath;
            }
        }

        private void aProposToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            APropos frmAPropos = new APropos();
            frmAPropos.Show();
        }

        private void btTrouverRepReferentiel_Click(object sender, System.EventArgs e)
        {
            if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                // Contains is a plain substring match: a selected path such as the Program Files
                // folder or any folder below it, or the Start menu programs folder, is refused.
                // The box keeps its old value.
                if (this.folderBrowserDialog.SelectedPath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
                    || this.folderBrowserDialog.SelectedPath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.Programs)))
                {
                    MessageBox.Show(LEDDA.Properties.Resources.ASErrDirProgramFiles, "LEDDA", MessageBoxButtons.OK);
                    return;
                }

                this.txtReferentiel.Text = this.folderBrowserDialog.SelectedPath;
            }
        }

        private void btTrouverRepTempB_Click(object sender, System.EventArgs e)
        {
            if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {

                this.txtModuleBDestOutput.Text = this.folderBrowserDialog.SelectedPath;

            }
        }

        private void btRetrouverRepTravailB_Click(object sender, System.EventArgs e)
        {
            if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                this.txtModuleBSauvegarde.Text = this.folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Fills and saves ddMA from the form fields and leddaA. The caller must already have run
        /// leddaA.Process and cleared the dataset.
        /// </summary>
        private void SerialisationModuleA()
        {

            try
            {
                dsModuleA.TRAITEMENTRow drA = ddMA.TRAITEMENT.NewTRAITEMENTRow();

                drA.date = this.dtRapportDate.Text;
                drA.periode = this.txtPeriodeA.Text;
                drA.Finess = this.txtIdeFinessA.Text;

                // The statut text comes from the radio buttons, not the engine. If neither is
                // checked, Statut keeps the row's default value.
                if (this.rdbProductionA.Checked == true)
                {
                    drA.Statut = "Production";
                }

                if (this.rdbTestA.Checked == true)
                {
                    drA.Statut = "Test";
                }

                drA.type = this.txtTypeETabA.Text;
                drA.signature = this.txtSignOutils.Text;
                drA.signaturedonnees = this.txtSignDonnees.Text;
                ddMA.TRAITEMENT.Rows.Add(drA);


                // Each inner list is read by position 0 to 5, so every list must have at least six
                // items or indexing throws.
                List<List<string>> lsActiv = this.leddaA.RecupererActivite();

                foreach (List<string> currentActi in lsActiv)
                {
                    dsModuleA.ACTIVITERow activRow = ddMA.ACTIVITE.NewACTIVITERow();

                    activRow.numero = currentActi[0];
                    activRow.libelle = currentActi[1];
                    activRow.EffectifPmsiSansDoublons = currentActi[2];
                    activRow.EffectifLedda = currentActi[3];

                    activRow.EffectifLeddaSansDoublons = currentActi[4];

                    // Example: a type of "SSR" gives TypeActiv "Ok" and a CSV path of WksDirName
                    // plus a backslash plus the CSVActivFileName setting. A type of "PSY" gives
                    // two empty strings.
                    if (currentActi[5] == "MCO" || currentActi[5] == "SSR")
                    {
                        activRow.TypeActiv = "Ok";
                    }
                    else
                    {
                        activRow.TypeActiv = string.Empty;
                    }

                    if (currentActi[5] == "MCO" || currentActi[5] == "SSR")
                    {
                        activRow.Fichiercsv = this.leddaA.WksDirName + @"\" + ConfigurationManager.AppSettings["CSVActivFileName"];

                    }
                    else
                    {
                        activRow.Fichiercsv = string.Empty;
                    }

                    ddMA.ACTIVITE.Rows.Add(activRow);

                }


                // CreateDirectory is only reached when the save folder is missing, so an existing
                // one is reused.
                if (!Directory.Exists(leddaA.WksDirName + @"\save"))
                {
                    Directory.CreateDirectory(leddaA.WksDirName + @"\save");
                }

                // IgnoreSchema writes data only, so reading it back relies on the typed dataset's
                // own schema.
                ddMA.WriteXml(leddaA.WksDirName + @"\save\dsMA.xml", XmlWriteMode.IgnoreSchema);

                // The stage A preview and the Layout handler find the saved data again through
                // this path on the engine state.
                leddaA.CheminDsModuleA = leddaA.WksDirName + @"\save\dsMA.xml";

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        private void frmTraitement_Load(object sender, System.EventArgs e)
        {

            string versionAttenduLeDda = string.Empty;
            string line = string.Empty;
            // VERSION.txt is opened before the try, so failing to open it is not handled by the
            // catch below.
            using (StreamReader sr = new StreamReader(Application.StartupPath + @"\Referentiels\QuateviaBase\VERSION.txt", Encoding.Default))
            {
                try
                {

                    this.Text = "LEDDA : " + Application.ProductVersion;

                    // The thirty entries fill the array exactly. Their order and content are the
                    // input to CalculVersion.
                    string[] fichiersFx = new string[30];

                    // These paths are built from the startup path, like VERSION.txt, whatever
                    // folder the program is started from.
                    fichiersFx[0] = Application.StartupPath + @"\LEDDA.exe";
                    fichiersFx[1] = Application.StartupPath + @"\Controle Integrite.dll";
                    fichiersFx[2] = Application.StartupPath + @"\LEDDA_Ambulatoire.dll";
                    fichiersFx[3] = Application.StartupPath + @"\LEDDA_Psy.dll";
                    fichiersFx[4] = Application.StartupPath + @"\LEDDA_RSS.dll";
                    fichiersFx[5] = Application.StartupPath + @"\LEDDA_Ssr.dll";
                    fichiersFx[6] = Application.StartupPath + @"\LEDDA_Ssr_bis.dll";
                    fichiersFx[7] = Application.StartupPath + @"\LEDDA_Amo.dll";
                    fichiersFx[8] = Application.StartupPath + @"\LEDDA_Rum.dll";
                    fichiersFx[9] = Application.StartupPath + @"\LEDDA_Rum_bis.dll";
                    fichiersFx[10] = Application.StartupPath + @"\LEDDA_Had.dll";
                    fichiersFx[11] = Application.StartupPath + @"\LEDDA_Had_bis.dll";
                    fichiersFx[12] = Application.StartupPath + @"\LEDDA_UathInt.dll";
                    fichiersFx[13] = Application.StartupPath + @"\LEDDA_Uath.dll";
                    fichiersFx[14] = Application.StartupPath + @"\LEDDA_Ucd.dll";
                    fichiersFx[15] = Application.StartupPath + @"\LEDDA_Csn.dll";
                    fichiersFx[16] = Application.StartupPath + @"\LEDDA_Acem.dll";
                    fichiersFx[17] = Application.StartupPath + @"\ChargementTable.dll";
                    fichiersFx[18] = Application.StartupPath + @"\LEDDA_A.dll";
                    fichiersFx[19] = Application.StartupPath + @"\LEDDA_B.dll";
                    fichiersFx[20] = Application.StartupPath + @"\LEDDA_Engine.dll";
                    fichiersFx[21] = Application.StartupPath + @"\LEDDA_ImportUNCAM.dll";
                    fichiersFx[22] = Application.StartupPath + @"\Quatevia.Common.dll";
                    fichiersFx[23] = Application.StartupPath + @"\Quatevia.Common.Log.dll";
                    fichiersFx[24] = Application.StartupPath + @"\Quatevia.Core.Common.dll";
                    fichiersFx[25] = Application.StartupPath + @"\Quatevia.Core.Log.dll";
                    fichiersFx[26] = Application.StartupPath + @"\Quatevia.LEDDA.Common.dll";
                    fichiersFx[27] = Application.StartupPath + @"\CommonSQLiteEditor.dll";
                    fichiersFx[28] = Application.StartupPath + @"\System.Data.SQLite.DLL";
                    fichiersFx[29] = Application.StartupPath + @"\System.Data.SQLite.EF6.dll";

                    // Only the last line counts. Each line must be at least 42 characters long,
                    // since 10 + 32 = 42. A shorter line throws, the message is shown, and the
                    // form closes.
                    while ((line = sr.ReadLine()) != null)
                    {
                        versionAttenduLeDda = line.Substring(10, 32);
                    }

                    // Example: an empty VERSION.txt leaves the expected value as the empty string,
                    // so any non-empty computed version fails and the form closes.
                    string versionCalcule = new QUATEVIA.API.PP.UTILS.ControlIntegrite().CalculVersion(fichiersFx);

                    if (versionCalcule != versionAttenduLeDda)
                    {
                        // The computed version is appended to the message so the differing value
                        // can be seen.
                        System.Windows.Forms.MessageBox.Show(LEDDA.Properties.Resources.ASERRMSG_37 + " " + versionCalcule, 
                            "LEDDA", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        this.Close();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "LEDDA", MessageBoxButtons.OK);
                    new LeddaException(ex.Message, ex);
                    // A version that cannot be computed fails the check, as a mismatch does.
                    this.Close();
                }
            }
        }




        /// <summary>
        /// Handles the Layout event of the stage B tab. It builds a new LEDDA_B each time and links
        /// the current leddaA to it. When a state is linked, both tabs' fields are filled from that
        /// state.
        /// </summary>
        private void frmTraitement_Layout(object sender, LayoutEventArgs e)
        {

            try
            {


                this.leddaB = new LEDDA_B();
                this.leddaB.FileToProcess = this.txtFileToProcessB.Text;


                // With no leddaA, Statemod_a keeps whatever the new LEDDA_B sets itself.
                if (this.leddaA != null)
                {
                    this.leddaB.Statemod_a = this.leddaA;
                }


                // The stage B folders are taken from the stage A state only when another state is
                // linked, so the user's own stage B choices survive later layout passes.
                bool nouvelEtat = this.leddaB.Statemod_a != this.etatRelie;
                this.etatRelie = this.leddaB.Statemod_a;

                // The stage A fields are overwritten here too, so the stage A tab always shows the
                // linked state's file and folders after a layout pass.
                if (this.leddaB.Statemod_a != null)
                {
                    this.txtFileAProcessA.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).FE_FileName;
                    this.txtSauvegarde.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).SavDirName;
                    if (nouvelEtat)
                    {
                        this.txtModuleBSauvegarde.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).SavDirName;
                    }
                    this.txtReferentiel.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).ExportDirectory;
                    if (nouvelEtat)
                    {
                        this.txtModuleBDestOutput.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).ExportDirectory;
                    }
                    // leddaB was just created and given the file shown in the form, so the user's
                    // last choice stays.
                    this.txtFileToProcessB.Text = this.leddaB.FileToProcess;
                    this.txtIdeFinessB.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).FINESS;
                    this.txtIdeFinessA.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).FINESS;
                    this.txtPeriodeB.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).Periode.ToString() + "/" + ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).Annee.ToString();
                    this.txtPeriodeA.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).Periode.ToString() + "/" + ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).Annee.ToString();
                    this.txtTypeETabB.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).NomTypEtab.ToString();
                    this.txtTypeETabA.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).NomTypEtab.ToString();

                    // Statut 1 or 2 sets the matching radio button on both tabs. Other values
                    // leave both tabs unchanged.
                    if (((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).Statut == 1)
                    {
                        this.rdbProductionA.Checked = true;
                        this.rbProductionB.Checked = true;
                    }

                    if (((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).Statut == 2)
                    {
                        this.rdbTestA.Checked = true;
                        this.rbTestB.Checked = true;
                    }

                    this.txtSignDonnees.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).SignDataArchive;
                    this.txtSignOutils.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).SignRef;
                    this.txtSignOutilsB.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).SignRef;

                    // The mismatch test uses the text box just filled from SignRef, so it matches
                    // the "??" rule used when a file is picked.
                    if (this.txtSignOutils.Text == "??")
                    {
                        this.lblLedda.Text = this.lblLedda_A.Text = LEDDA.Properties.Resources.ASWarnOutilLeddaMismatch;
                    }
                    else
                    {
                        this.lblLedda.Text = this.lblLedda_A.Text = LEDDA.Properties.Resources.ASWarnOutilLeddaMatch;
                    }

                    this.txtSigneDonneesB.Text = ((QUATEVIA.API.PP.LEDDA.LEDDA_Engine)this.leddaB.Statemod_a).SignDataArchive;
                }


            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "LEDDA", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // This overload also records the method name with the message.
                new LeddaException(ex.Message, ex,"frmTraitement.frmTraitement_Layout");

            }

        }

        /// <summary>
        /// Fills and saves ddMB from the stage B fields and leddaB. The caller must have run
        /// leddaB.Process and cleared the dataset, and leddaB must have a linked stage A state.
        /// </summary>
        private void SerialisationModuleB()
        {

            try
            {
                dsModuleB.TRAITEMENTRow drA = ddMB.TRAITEMENT.NewTRAITEMENTRow();

                drA.date = this.dtRapportDateB.Text;
                drA.periode = this.txtPeriodeB.Text;
                drA.Finess = this.txtIdeFinessB.Text;

                if (this.rbProductionB.Checked == true)
                {
                    drA.Statut = "Production";
                }

                if (this.rbTestB.Checked == true)
                {
                    drA.Statut = "Test";
                }

                drA.type = this.txtTypeETabB.Text;
                drA.signature = this.txtSignOutilsB.Text;
                drA.signaturedonnees = this.txtSigneDonneesB.Text;
                ddMB.TRAITEMENT.Rows.Add(drA);



                // Only positions 1 and 2 of each inner list are stored, so each list needs at
                // least three items.
                List<System.Collections.Generic.List<string>> lsActiv = this.leddaB.RecupererActiviteRSS();

                foreach (System.Collections.Generic.List<string> currentActiRSS in lsActiv)
                {
                    dsModuleB.ACTRSSRow activRSSRow = ddMB.ACTRSS.NewACTRSSRow();

                    string currentActi = currentActiRSS[0];
                    activRSSRow.NumActivite = currentActiRSS[1];
                    activRSSRow.NumRss = currentActiRSS[2];

                    ddMB.ACTRSS.Rows.Add(activRSSRow);

                }

                // The stage B XML goes into the same save folder as dsMA.xml, under the linked
                // state's work folder.
                if (!Directory.Exists(this.leddaB.Statemod_a.WksDirName + @"\save"))
                {
                    Directory.CreateDirectory(this.leddaB.Statemod_a.WksDirName + @"\save");
                }

                ddMB.WriteXml(this.leddaB.Statemod_a.WksDirName + @"\save\dsMB.xml", XmlWriteMode.IgnoreSchema);
                // The path is stored on the linked state, which btnTraiterB_Click then saves and
                // assigns to leddaA.
                this.leddaB.Statemod_a.CheminDsModuleB = this.leddaB.Statemod_a.WksDirName + @"\save\dsMB.xml";

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Releases the designer components when called from Dispose. The base call then disposes
        /// the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires the events. btnTraiterA calls btnQuiterA_Click, the stage
        /// B tab's Layout event calls frmTraitement_Layout, and three Quitter menu items share one
        /// close handler. The info fields and date pickers are disabled, so only code fills them.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTraitement));
            this.grpInfoA = new System.Windows.Forms.GroupBox();
            this.txtSignDonnees = new System.Windows.Forms.TextBox();
            this.lblSignDonneesA = new System.Windows.Forms.Label();
            this.txtSignOutils = new System.Windows.Forms.TextBox();
            this.lblSignOutilsA = new System.Windows.Forms.Label();
            this.txtTypeETabA = new System.Windows.Forms.TextBox();
            this.lblTypeEtabA = new System.Windows.Forms.Label();
            this.rdbTestA = new System.Windows.Forms.RadioButton();
            this.rdbProductionA = new System.Windows.Forms.RadioButton();
            this.lblStatutA = new System.Windows.Forms.Label();
            this.txtPeriodeA = new System.Windows.Forms.TextBox();
            this.dtRapportDate = new System.Windows.Forms.DateTimePicker();
            this.lblDateA = new System.Windows.Forms.Label();
            this.lblPeriodeA = new System.Windows.Forms.Label();
            this.txtIdeFinessA = new System.Windows.Forms.TextBox();
            this.lblFinessA = new System.Windows.Forms.Label();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabModuleA = new System.Windows.Forms.TabPage();
            this.btTrouverRepReferentiel = new System.Windows.Forms.Button();
            this.txtReferentiel = new System.Windows.Forms.TextBox();
            this.lblReferentiel = new System.Windows.Forms.Label();
            this.btTrouverRepSauvegardeA = new System.Windows.Forms.Button();
            this.txtSauvegarde = new System.Windows.Forms.TextBox();
            this.lblLedda = new System.Windows.Forms.Label();
            this.btnPrevisualiserA = new System.Windows.Forms.Button();
            this.btnTraiterA = new System.Windows.Forms.Button();
            this.btTrouverFichierA = new System.Windows.Forms.Button();
            this.txtFileAProcessA = new System.Windows.Forms.TextBox();
            this.lblFileA = new System.Windows.Forms.Label();
            this.tabModuleB = new System.Windows.Forms.TabPage();
            this.btRepSauvegardeB = new System.Windows.Forms.Button();
            this.txtModuleBSauvegarde = new System.Windows.Forms.TextBox();
            this.lblLedda_A = new System.Windows.Forms.Label();
            this.btTrouverRepOutputB = new System.Windows.Forms.Button();
            this.txtModuleBDestOutput = new System.Windows.Forms.TextBox();
            this.lblModuleBDestOutput = new System.Windows.Forms.Label();
            this.grpInfoB = new System.Windows.Forms.GroupBox();
            this.txtSigneDonneesB = new System.Windows.Forms.TextBox();
            this.lblSignDonneesB = new System.Windows.Forms.Label();
            this.txtSignOutilsB = new System.Windows.Forms.TextBox();
            this.lblSignOutilsB = new System.Windows.Forms.Label();
            this.txtTypeETabB = new System.Windows.Forms.TextBox();
            this.lblTypeEtabB = new System.Windows.Forms.Label();
            this.rbTestB = new System.Windows.Forms.RadioButton();
            this.rbProductionB = new System.Windows.Forms.RadioButton();
            this.lblStatutB = new System.Windows.Forms.Label();
            this.txtPeriodeB = new System.Windows.Forms.TextBox();
            this.dtRapportDateB = new System.Windows.Forms.DateTimePicker();
            this.lblDateB = new System.Windows.Forms.Label();
            this.lblPeriodeB = new System.Windows.Forms.Label();
            this.txtIdeFinessB = new System.Windows.Forms.TextBox();
            this.lblFinessB = new System.Windows.Forms.Label();
            this.btnPrevisuB = new System.Windows.Forms.Button();
            this.btnTraiterB = new System.Windows.Forms.Button();
            this.txtFileToProcessB = new System.Windows.Forms.TextBox();
            this.lblFileB = new System.Windows.Forms.Label();
            this.btTrouverFichierB = new System.Windows.Forms.Button();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fichierToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quitterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.aideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aProposToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fichierToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.quitterToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.fichierToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.quitterToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.btQuiter = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.fichierToolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.quitterToolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.grpInfoA.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabModuleA.SuspendLayout();
            this.tabModuleB.SuspendLayout();
            this.grpInfoB.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpInfoA
            // 
            this.grpInfoA.Controls.Add(this.txtSignDonnees);
            this.grpInfoA.Controls.Add(this.lblSignDonneesA);
            this.grpInfoA.Controls.Add(this.txtSignOutils);
            this.grpInfoA.Controls.Add(this.lblSignOutilsA);
            this.grpInfoA.Controls.Add(this.txtTypeETabA);
            this.grpInfoA.Controls.Add(this.lblTypeEtabA);
            this.grpInfoA.Controls.Add(this.rdbTestA);
            this.grpInfoA.Controls.Add(this.rdbProductionA);
            this.grpInfoA.Controls.Add(this.lblStatutA);
            this.grpInfoA.Controls.Add(this.txtPeriodeA);
            this.grpInfoA.Controls.Add(this.dtRapportDate);
            this.grpInfoA.Controls.Add(this.lblDateA);
            this.grpInfoA.Controls.Add(this.lblPeriodeA);
            this.grpInfoA.Controls.Add(this.txtIdeFinessA);
            this.grpInfoA.Controls.Add(this.lblFinessA);
            this.grpInfoA.Location = new System.Drawing.Point(9, 6);
            this.grpInfoA.Name = "grpInfoA";
            this.grpInfoA.Size = new System.Drawing.Size(834, 275);
            this.grpInfoA.TabIndex = 0;
            this.grpInfoA.TabStop = false;
            // 
            // txtSignDonnees
            // 
            this.txtSignDonnees.Enabled = false;
            this.txtSignDonnees.Location = new System.Drawing.Point(140, 241);
            this.txtSignDonnees.Name = "txtSignDonnees";
            this.txtSignDonnees.Size = new System.Drawing.Size(364, 20);
            this.txtSignDonnees.TabIndex = 14;
            // 
            // lblSignDonneesA
            // 
            this.lblSignDonneesA.AutoSize = true;
            this.lblSignDonneesA.Location = new System.Drawing.Point(9, 248);
            this.lblSignDonneesA.Name = "lblSignDonneesA";
            this.lblSignDonneesA.Size = new System.Drawing.Size(116, 13);
            this.lblSignDonneesA.TabIndex = 13;
            this.lblSignDonneesA.Text = "Signature des données :";
            // 
            // txtSignOutils
            // 
            this.txtSignOutils.Enabled = false;
            this.txtSignOutils.Location = new System.Drawing.Point(140, 204);
            this.txtSignOutils.Name = "txtSignOutils";
            this.txtSignOutils.Size = new System.Drawing.Size(364, 20);
            this.txtSignOutils.TabIndex = 12;
            // 
            // lblSignOutilsA
            // 
            this.lblSignOutilsA.AutoSize = true;
            this.lblSignOutilsA.Location = new System.Drawing.Point(9, 211);
            this.lblSignOutilsA.Name = "lblSignOutilsA";
            this.lblSignOutilsA.Size = new System.Drawing.Size(125, 13);
            this.lblSignOutilsA.TabIndex = 11;
            this.lblSignOutilsA.Text = "Signature de l'outil LEDDA :";
            // 
            // txtTypeETabA
            // 
            this.txtTypeETabA.Enabled = false;
            this.txtTypeETabA.Location = new System.Drawing.Point(140, 163);
            this.txtTypeETabA.Name = "txtTypeETabA";
            this.txtTypeETabA.Size = new System.Drawing.Size(100, 20);
            this.txtTypeETabA.TabIndex = 10;
            // 
            // lblTypeEtabA
            // 
            this.lblTypeEtabA.AutoSize = true;
            this.lblTypeEtabA.Location = new System.Drawing.Point(9, 170);
            this.lblTypeEtabA.Name = "lblTypeEtabA";
            this.lblTypeEtabA.Size = new System.Drawing.Size(98, 13);
            this.lblTypeEtabA.TabIndex = 9;
            this.lblTypeEtabA.Text = "Type d'établissement :";
            // 
            // rdbTestA
            // 
            this.rdbTestA.AutoSize = true;
            this.rdbTestA.Enabled = false;
            this.rdbTestA.Location = new System.Drawing.Point(216, 128);
            this.rdbTestA.Name = "rdbTestA";
            this.rdbTestA.Size = new System.Drawing.Size(63, 17);
            this.rdbTestA.TabIndex = 8;
            this.rdbTestA.TabStop = true;
            this.rdbTestA.Text = "Test";
            this.rdbTestA.UseVisualStyleBackColor = true;
            // 
            // rdbProductionA
            // 
            this.rdbProductionA.AutoSize = true;
            this.rdbProductionA.Enabled = false;
            this.rdbProductionA.Location = new System.Drawing.Point(140, 128);
            this.rdbProductionA.Name = "rdbProductionA";
            this.rdbProductionA.Size = new System.Drawing.Size(61, 17);
            this.rdbProductionA.TabIndex = 7;
            this.rdbProductionA.TabStop = true;
            this.rdbProductionA.Text = "Production";
            this.rdbProductionA.UseVisualStyleBackColor = true;
            // 
            // lblStatutA
            // 
            this.lblStatutA.AutoSize = true;
            this.lblStatutA.Location = new System.Drawing.Point(9, 132);
            this.lblStatutA.Name = "lblStatutA";
            this.lblStatutA.Size = new System.Drawing.Size(102, 13);
            this.lblStatutA.TabIndex = 6;
            this.lblStatutA.Text = "Statut :";
            // 
            // txtPeriodeA
            // 
            this.txtPeriodeA.Enabled = false;
            this.txtPeriodeA.Location = new System.Drawing.Point(140, 90);
            this.txtPeriodeA.Name = "txtPeriodeA";
            this.txtPeriodeA.Size = new System.Drawing.Size(211, 20);
            this.txtPeriodeA.TabIndex = 5;
            // 
            // dtRapportDate
            // 
            this.dtRapportDate.Enabled = false;
            this.dtRapportDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtRapportDate.Location = new System.Drawing.Point(140, 15);
            this.dtRapportDate.Name = "dtRapportDate";
            this.dtRapportDate.Size = new System.Drawing.Size(211, 20);
            this.dtRapportDate.TabIndex = 4;
            // 
            // lblDateA
            // 
            this.lblDateA.AutoSize = true;
            this.lblDateA.Location = new System.Drawing.Point(9, 22);
            this.lblDateA.Name = "lblDateA";
            this.lblDateA.Size = new System.Drawing.Size(94, 13);
            this.lblDateA.TabIndex = 3;
            this.lblDateA.Text = "Date du rapport :";
            // 
            // lblPeriodeA
            // 
            this.lblPeriodeA.AutoSize = true;
            this.lblPeriodeA.Location = new System.Drawing.Point(9, 97);
            this.lblPeriodeA.Name = "lblPeriodeA";
            this.lblPeriodeA.Size = new System.Drawing.Size(92, 13);
            this.lblPeriodeA.TabIndex = 2;
            this.lblPeriodeA.Text = "Période :";
            // 
            // txtIdeFinessA
            // 
            this.txtIdeFinessA.Enabled = false;
            this.txtIdeFinessA.Location = new System.Drawing.Point(140, 50);
            this.txtIdeFinessA.Name = "txtIdeFinessA";
            this.txtIdeFinessA.Size = new System.Drawing.Size(100, 20);
            this.txtIdeFinessA.TabIndex = 1;
            // 
            // lblFinessA
            // 
            this.lblFinessA.AutoSize = true;
            this.lblFinessA.Location = new System.Drawing.Point(9, 57);
            this.lblFinessA.Name = "lblFinessA";
            this.lblFinessA.Size = new System.Drawing.Size(45, 13);
            this.lblFinessA.TabIndex = 0;
            this.lblFinessA.Text = "N° FINESS :";
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabModuleA);
            this.tabControl.Controls.Add(this.tabModuleB);
            this.tabControl.Location = new System.Drawing.Point(12, 40);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(860, 531);
            this.tabControl.TabIndex = 1;
            // 
            // tabModuleA
            // 
            this.tabModuleA.Controls.Add(this.btTrouverRepReferentiel);
            this.tabModuleA.Controls.Add(this.txtReferentiel);
            this.tabModuleA.Controls.Add(this.lblReferentiel);
            this.tabModuleA.Controls.Add(this.btTrouverRepSauvegardeA);
            this.tabModuleA.Controls.Add(this.txtSauvegarde);
            this.tabModuleA.Controls.Add(this.lblLedda);
            this.tabModuleA.Controls.Add(this.btnPrevisualiserA);
            this.tabModuleA.Controls.Add(this.btnTraiterA);
            this.tabModuleA.Controls.Add(this.btTrouverFichierA);
            this.tabModuleA.Controls.Add(this.txtFileAProcessA);
            this.tabModuleA.Controls.Add(this.lblFileA);
            this.tabModuleA.Controls.Add(this.grpInfoA);
            this.tabModuleA.Location = new System.Drawing.Point(4, 22);
            this.tabModuleA.Name = "tabModuleA";
            this.tabModuleA.Padding = new System.Windows.Forms.Padding(3);
            this.tabModuleA.Size = new System.Drawing.Size(852, 505);
            this.tabModuleA.TabIndex = 0;
            this.tabModuleA.Text = "Module A";
            this.tabModuleA.UseVisualStyleBackColor = true;
            // 
            // btTrouverRepReferentiel
            // 
            this.btTrouverRepReferentiel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btTrouverRepReferentiel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btTrouverRepReferentiel.Image = LEDDA.Properties.Resources.FolderOpen;
            this.btTrouverRepReferentiel.Location = new System.Drawing.Point(803, 410);
            this.btTrouverRepReferentiel.Name = "btTrouverRepReferentiel";
            this.btTrouverRepReferentiel.Size = new System.Drawing.Size(40, 41);
            this.btTrouverRepReferentiel.TabIndex = 9;
            this.btTrouverRepReferentiel.Text = "...";
            this.btTrouverRepReferentiel.UseVisualStyleBackColor = true;
            this.btTrouverRepReferentiel.Click += new System.EventHandler(this.btTrouverRepReferentiel_Click);
            // 
            // txtReferentiel
            // 
            this.txtReferentiel.Location = new System.Drawing.Point(244, 421);
            this.txtReferentiel.Name = "txtReferentiel";
            this.txtReferentiel.Size = new System.Drawing.Size(554, 20);
            this.txtReferentiel.TabIndex = 8;
            // 
            // lblReferentiel
            // 
            this.lblReferentiel.AutoSize = true;
            this.lblReferentiel.Location = new System.Drawing.Point(7, 428);
            this.lblReferentiel.Name = "lblReferentiel";
            this.lblReferentiel.Size = new System.Drawing.Size(186, 13);
            this.lblReferentiel.TabIndex = 7;
            this.lblReferentiel.Text = "Répertoire d'export :";
            // 
            // btTrouverRepSauvegardeA
            // 
            this.btTrouverRepSauvegardeA.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btTrouverRepSauvegardeA.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btTrouverRepSauvegardeA.Image = LEDDA.Properties.Resources.FolderOpen;
            this.btTrouverRepSauvegardeA.Location = new System.Drawing.Point(804, 356);
            this.btTrouverRepSauvegardeA.Name = "btTrouverRepSauvegardeA";
            this.btTrouverRepSauvegardeA.Size = new System.Drawing.Size(40, 41);
            this.btTrouverRepSauvegardeA.TabIndex = 3;
            this.btTrouverRepSauvegardeA.Text = "...";
            this.btTrouverRepSauvegardeA.UseVisualStyleBackColor = true;
            this.btTrouverRepSauvegardeA.Click += new System.EventHandler(this.btTrouverRepSauvegardeA_Click);
            // 
            // txtSauvegarde
            // 
            this.txtSauvegarde.Location = new System.Drawing.Point(244, 364);
            this.txtSauvegarde.Name = "txtSauvegarde";
            this.txtSauvegarde.Size = new System.Drawing.Size(554, 20);
            this.txtSauvegarde.TabIndex = 2;
            // 
            // lblLedda
            // 
            this.lblLedda.Location = new System.Drawing.Point(7, 364);
            this.lblLedda.Name = "lblLedda";
            this.lblLedda.Size = new System.Drawing.Size(183, 64);
            this.lblLedda.TabIndex = 1;
            this.lblLedda.Text = LEDDA.Properties.Resources.ASWarnOutilLeddaMismatch;
            // 
            // btnPrevisualiserA
            // 
            this.btnPrevisualiserA.Location = new System.Drawing.Point(723, 470);
            this.btnPrevisualiserA.Name = "btnPrevisualiserA";
            this.btnPrevisualiserA.Size = new System.Drawing.Size(120, 23);
            this.btnPrevisualiserA.TabIndex = 11;
            this.btnPrevisualiserA.Text = "Prévisualiser";
            this.btnPrevisualiserA.UseVisualStyleBackColor = true;
            this.btnPrevisualiserA.Click += new System.EventHandler(this.btnPrevisualiserA_Click);
            // 
            // btnTraiterA
            // 
            this.btnTraiterA.Location = new System.Drawing.Point(641, 470);
            this.btnTraiterA.Name = "btnTraiterA";
            this.btnTraiterA.Size = new System.Drawing.Size(75, 23);
            this.btnTraiterA.TabIndex = 10;
            this.btnTraiterA.Text = "Traiter";
            this.btnTraiterA.UseVisualStyleBackColor = true;
            this.btnTraiterA.Click += new System.EventHandler(this.btnQuiterA_Click);
            // 
            // btTrouverFichierA
            // 
            this.btTrouverFichierA.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btTrouverFichierA.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btTrouverFichierA.Image = LEDDA.Properties.Resources.FolderOpen;
            this.btTrouverFichierA.Location = new System.Drawing.Point(804, 295);
            this.btTrouverFichierA.Name = "btTrouverFichierA";
            this.btTrouverFichierA.Size = new System.Drawing.Size(40, 41);
            this.btTrouverFichierA.TabIndex = 6;
            this.btTrouverFichierA.Text = "...";
            this.btTrouverFichierA.UseVisualStyleBackColor = true;
            this.btTrouverFichierA.Click += new System.EventHandler(this.trouverFichierExtraction_Click);
            // 
            // txtFileAProcessA
            // 
            this.txtFileAProcessA.Location = new System.Drawing.Point(244, 304);
            this.txtFileAProcessA.Name = "txtFileAProcessA";
            this.txtFileAProcessA.Size = new System.Drawing.Size(554, 20);
            this.txtFileAProcessA.TabIndex = 5;
            // 
            // lblFileA
            // 
            this.lblFileA.AutoSize = true;
            this.lblFileA.Location = new System.Drawing.Point(7, 311);
            this.lblFileA.Name = "lblFileA";
            this.lblFileA.Size = new System.Drawing.Size(221, 13);
            this.lblFileA.TabIndex = 4;
            this.lblFileA.Text = "Livraison à traiter (fichier .ldd) :";
            // 
            // tabModuleB
            // 
            this.tabModuleB.Controls.Add(this.btRepSauvegardeB);
            this.tabModuleB.Controls.Add(this.txtModuleBSauvegarde);
            this.tabModuleB.Controls.Add(this.lblLedda_A);
            this.tabModuleB.Controls.Add(this.btTrouverRepOutputB);
            this.tabModuleB.Controls.Add(this.txtModuleBDestOutput);
            this.tabModuleB.Controls.Add(this.lblModuleBDestOutput);
            this.tabModuleB.Controls.Add(this.grpInfoB);
            this.tabModuleB.Controls.Add(this.btnPrevisuB);
            this.tabModuleB.Controls.Add(this.btnTraiterB);
            this.tabModuleB.Controls.Add(this.txtFileToProcessB);
            this.tabModuleB.Controls.Add(this.lblFileB);
            this.tabModuleB.Controls.Add(this.btTrouverFichierB);
            this.tabModuleB.Location = new System.Drawing.Point(4, 22);
            this.tabModuleB.Name = "tabModuleB";
            this.tabModuleB.Padding = new System.Windows.Forms.Padding(3);
            this.tabModuleB.Size = new System.Drawing.Size(852, 505);
            this.tabModuleB.TabIndex = 1;
            this.tabModuleB.Text = "Module B";
            this.tabModuleB.UseVisualStyleBackColor = true;
            this.tabModuleB.Layout += new System.Windows.Forms.LayoutEventHandler(this.frmTraitement_Layout);
            // 
            // btRepSauvegardeB
            // 
            this.btRepSauvegardeB.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btRepSauvegardeB.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btRepSauvegardeB.Image = LEDDA.Properties.Resources.FolderOpen;
            this.btRepSauvegardeB.Location = new System.Drawing.Point(805, 299);
            this.btRepSauvegardeB.Name = "btRepSauvegardeB";
            this.btRepSauvegardeB.Size = new System.Drawing.Size(40, 41);
            this.btRepSauvegardeB.TabIndex = 3;
            this.btRepSauvegardeB.Text = "...";
            this.btRepSauvegardeB.UseVisualStyleBackColor = true;
            this.btRepSauvegardeB.Click += new System.EventHandler(this.btRetrouverRepTravailB_Click);
            // 
            // txtModuleBSauvegarde
            // 
            this.txtModuleBSauvegarde.Location = new System.Drawing.Point(245, 307);
            this.txtModuleBSauvegarde.Name = "txtModuleBSauvegarde";
            this.txtModuleBSauvegarde.Size = new System.Drawing.Size(554, 20);
            this.txtModuleBSauvegarde.TabIndex = 2;
            // 
            // lblLedda_A
            // 
            this.lblLedda_A.Location = new System.Drawing.Point(8, 307);
            this.lblLedda_A.Name = "lblLedda_A";
            this.lblLedda_A.Size = new System.Drawing.Size(183, 67);
            this.lblLedda_A.TabIndex = 1;
            this.lblLedda_A.Text = LEDDA.Properties.Resources.ASWarnOutilLeddaMismatch;
            // 
            // btTrouverRepOutputB
            // 
            this.btTrouverRepOutputB.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btTrouverRepOutputB.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btTrouverRepOutputB.Image = LEDDA.Properties.Resources.FolderOpen;
            this.btTrouverRepOutputB.Location = new System.Drawing.Point(804, 417);
            this.btTrouverRepOutputB.Name = "btTrouverRepOutputB";
            this.btTrouverRepOutputB.Size = new System.Drawing.Size(40, 41);
            this.btTrouverRepOutputB.TabIndex = 9;
            this.btTrouverRepOutputB.Text = "...";
            this.btTrouverRepOutputB.UseVisualStyleBackColor = true;
            this.btTrouverRepOutputB.Click += new System.EventHandler(this.btTrouverRepTempB_Click);
            // 
            // txtModuleBDestOutput
            // 
            this.txtModuleBDestOutput.Location = new System.Drawing.Point(245, 428);
            this.txtModuleBDestOutput.Name = "txtModuleBDestOutput";
            this.txtModuleBDestOutput.Size = new System.Drawing.Size(554, 20);
            this.txtModuleBDestOutput.TabIndex = 8;
            // 
            // lblModuleBDestOutput
            // 
            this.lblModuleBDestOutput.AutoSize = true;
            this.lblModuleBDestOutput.Location = new System.Drawing.Point(8, 435);
            this.lblModuleBDestOutput.Name = "lblModuleBDestOutput";
            this.lblModuleBDestOutput.Size = new System.Drawing.Size(218, 13);
            this.lblModuleBDestOutput.TabIndex = 7;
            this.lblModuleBDestOutput.Text = "Répertoire de sortie :";
            // 
            // grpInfoB
            // 
            this.grpInfoB.Controls.Add(this.txtSigneDonneesB);
            this.grpInfoB.Controls.Add(this.lblSignDonneesB);
            this.grpInfoB.Controls.Add(this.txtSignOutilsB);
            this.grpInfoB.Controls.Add(this.lblSignOutilsB);
            this.grpInfoB.Controls.Add(this.txtTypeETabB);
            this.grpInfoB.Controls.Add(this.lblTypeEtabB);
            this.grpInfoB.Controls.Add(this.rbTestB);
            this.grpInfoB.Controls.Add(this.rbProductionB);
            this.grpInfoB.Controls.Add(this.lblStatutB);
            this.grpInfoB.Controls.Add(this.txtPeriodeB);
            this.grpInfoB.Controls.Add(this.dtRapportDateB);
            this.grpInfoB.Controls.Add(this.lblDateB);
            this.grpInfoB.Controls.Add(this.lblPeriodeB);
            this.grpInfoB.Controls.Add(this.txtIdeFinessB);
            this.grpInfoB.Controls.Add(this.lblFinessB);
            this.grpInfoB.Location = new System.Drawing.Point(10, 15);
            this.grpInfoB.Name = "grpInfoB";
            this.grpInfoB.Size = new System.Drawing.Size(834, 278);
            this.grpInfoB.TabIndex = 20;
            this.grpInfoB.TabStop = false;
            // 
            // txtSigneDonneesB
            // 
            this.txtSigneDonneesB.Enabled = false;
            this.txtSigneDonneesB.Location = new System.Drawing.Point(140, 240);
            this.txtSigneDonneesB.Name = "txtSigneDonneesB";
            this.txtSigneDonneesB.Size = new System.Drawing.Size(364, 20);
            this.txtSigneDonneesB.TabIndex = 16;
            // 
            // lblSignDonneesB
            // 
            this.lblSignDonneesB.AutoSize = true;
            this.lblSignDonneesB.Location = new System.Drawing.Point(9, 247);
            this.lblSignDonneesB.Name = "lblSignDonneesB";
            this.lblSignDonneesB.Size = new System.Drawing.Size(116, 13);
            this.lblSignDonneesB.TabIndex = 15;
            this.lblSignDonneesB.Text = "Signature des données :";
            // 
            // txtSignOutilsB
            // 
            this.txtSignOutilsB.Enabled = false;
            this.txtSignOutilsB.Location = new System.Drawing.Point(140, 204);
            this.txtSignOutilsB.Name = "txtSignOutilsB";
            this.txtSignOutilsB.Size = new System.Drawing.Size(364, 20);
            this.txtSignOutilsB.TabIndex = 12;
            // 
            // lblSignOutilsB
            // 
            this.lblSignOutilsB.AutoSize = true;
            this.lblSignOutilsB.Location = new System.Drawing.Point(9, 211);
            this.lblSignOutilsB.Name = "lblSignOutilsB";
            this.lblSignOutilsB.Size = new System.Drawing.Size(125, 13);
            this.lblSignOutilsB.TabIndex = 11;
            this.lblSignOutilsB.Text = "Signature de l'outil LEDDA :";
            // 
            // txtTypeETabB
            // 
            this.txtTypeETabB.Enabled = false;
            this.txtTypeETabB.Location = new System.Drawing.Point(140, 163);
            this.txtTypeETabB.Name = "txtTypeETabB";
            this.txtTypeETabB.Size = new System.Drawing.Size(100, 20);
            this.txtTypeETabB.TabIndex = 10;
            // 
            // lblTypeEtabB
            // 
            this.lblTypeEtabB.AutoSize = true;
            this.lblTypeEtabB.Location = new System.Drawing.Point(9, 170);
            this.lblTypeEtabB.Name = "lblTypeEtabB";
            this.lblTypeEtabB.Size = new System.Drawing.Size(98, 13);
            this.lblTypeEtabB.TabIndex = 9;
            this.lblTypeEtabB.Text = "Type d'établissement :";
            // 
            // rbTestB
            // 
            this.rbTestB.AutoSize = true;
            this.rbTestB.Enabled = false;
            this.rbTestB.Location = new System.Drawing.Point(216, 128);
            this.rbTestB.Name = "rbTestB";
            this.rbTestB.Size = new System.Drawing.Size(63, 17);
            this.rbTestB.TabIndex = 8;
            this.rbTestB.TabStop = true;
            this.rbTestB.Text = "Test";
            this.rbTestB.UseVisualStyleBackColor = true;
            // 
            // rbProductionB
            // 
            this.rbProductionB.AutoSize = true;
            this.rbProductionB.Enabled = false;
            this.rbProductionB.Location = new System.Drawing.Point(140, 128);
            this.rbProductionB.Name = "rbProductionB";
            this.rbProductionB.Size = new System.Drawing.Size(61, 17);
            this.rbProductionB.TabIndex = 7;
            this.rbProductionB.TabStop = true;
            this.rbProductionB.Text = "Production";
            this.rbProductionB.UseVisualStyleBackColor = true;
            // 
            // lblStatutB
            // 
            this.lblStatutB.AutoSize = true;
            this.lblStatutB.Location = new System.Drawing.Point(9, 132);
            this.lblStatutB.Name = "lblStatutB";
            this.lblStatutB.Size = new System.Drawing.Size(102, 13);
            this.lblStatutB.TabIndex = 6;
            this.lblStatutB.Text = "Statut :";
            // 
            // txtPeriodeB
            // 
            this.txtPeriodeB.Enabled = false;
            this.txtPeriodeB.Location = new System.Drawing.Point(140, 90);
            this.txtPeriodeB.Name = "txtPeriodeB";
            this.txtPeriodeB.Size = new System.Drawing.Size(211, 20);
            this.txtPeriodeB.TabIndex = 5;
            // 
            // dtRapportDateB
            // 
            this.dtRapportDateB.Enabled = false;
            this.dtRapportDateB.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtRapportDateB.Location = new System.Drawing.Point(140, 15);
            this.dtRapportDateB.Name = "dtRapportDateB";
            this.dtRapportDateB.Size = new System.Drawing.Size(211, 20);
            this.dtRapportDateB.TabIndex = 4;
            // 
            // lblDateB
            // 
            this.lblDateB.AutoSize = true;
            this.lblDateB.Location = new System.Drawing.Point(9, 22);
            this.lblDateB.Name = "lblDateB";
            this.lblDateB.Size = new System.Drawing.Size(94, 13);
            this.lblDateB.TabIndex = 3;
            this.lblDateB.Text = "Date du rapport :";
            // 
            // lblPeriodeB
            // 
            this.lblPeriodeB.AutoSize = true;
            this.lblPeriodeB.Location = new System.Drawing.Point(9, 97);
            this.lblPeriodeB.Name = "lblPeriodeB";
            this.lblPeriodeB.Size = new System.Drawing.Size(92, 13);
            this.lblPeriodeB.TabIndex = 2;
            this.lblPeriodeB.Text = "Période :";
            // 
            // txtIdeFinessB
            // 
            this.txtIdeFinessB.Enabled = false;
            this.txtIdeFinessB.Location = new System.Drawing.Point(140, 50);
            this.txtIdeFinessB.Name = "txtIdeFinessB";
            this.txtIdeFinessB.Size = new System.Drawing.Size(100, 20);
            this.txtIdeFinessB.TabIndex = 1;
            // 
            // lblFinessB
            // 
            this.lblFinessB.AutoSize = true;
            this.lblFinessB.Location = new System.Drawing.Point(9, 57);
            this.lblFinessB.Name = "lblFinessB";
            this.lblFinessB.Size = new System.Drawing.Size(45, 13);
            this.lblFinessB.TabIndex = 0;
            this.lblFinessB.Text = "N° FINESS :";
            // 
            // btnPrevisuB
            // 
            this.btnPrevisuB.Location = new System.Drawing.Point(694, 473);
            this.btnPrevisuB.Name = "btnPrevisuB";
            this.btnPrevisuB.Size = new System.Drawing.Size(151, 23);
            this.btnPrevisuB.TabIndex = 11;
            this.btnPrevisuB.Text = "Prévisualiser";
            this.btnPrevisuB.UseVisualStyleBackColor = true;
            this.btnPrevisuB.Click += new System.EventHandler(this.btnPrevisuB_Click);
            // 
            // btnTraiterB
            // 
            this.btnTraiterB.Location = new System.Drawing.Point(613, 473);
            this.btnTraiterB.Name = "btnTraiterB";
            this.btnTraiterB.Size = new System.Drawing.Size(75, 23);
            this.btnTraiterB.TabIndex = 10;
            this.btnTraiterB.Text = "Traiter";
            this.btnTraiterB.UseVisualStyleBackColor = true;
            this.btnTraiterB.Click += new System.EventHandler(this.btnTraiterB_Click);
            // 
            // txtFileToProcessB
            // 
            this.txtFileToProcessB.Location = new System.Drawing.Point(245, 367);
            this.txtFileToProcessB.Name = "txtFileToProcessB";
            this.txtFileToProcessB.Size = new System.Drawing.Size(554, 20);
            this.txtFileToProcessB.TabIndex = 5;
            // 
            // lblFileB
            // 
            this.lblFileB.AutoSize = true;
            this.lblFileB.Location = new System.Drawing.Point(8, 374);
            this.lblFileB.Name = "lblFileB";
            this.lblFileB.Size = new System.Drawing.Size(206, 13);
            this.lblFileB.TabIndex = 4;
            this.lblFileB.Text = "Fichier d'activité à traiter (.ldd) :";
            // 
            // btTrouverFichierB
            // 
            this.btTrouverFichierB.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btTrouverFichierB.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btTrouverFichierB.Image = LEDDA.Properties.Resources.FolderOpen;
            this.btTrouverFichierB.Location = new System.Drawing.Point(805, 358);
            this.btTrouverFichierB.Name = "btTrouverFichierB";
            this.btTrouverFichierB.Size = new System.Drawing.Size(40, 41);
            this.btTrouverFichierB.TabIndex = 6;
            this.btTrouverFichierB.Text = "...";
            this.btTrouverFichierB.UseVisualStyleBackColor = true;
            this.btTrouverFichierB.Click += new System.EventHandler(this.btTrouverFichierB_Click);
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fichierToolStripMenuItem,
            this.toolStripMenuItem1,
            this.aideToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(880, 24);
            this.menuStrip.TabIndex = 2;
            this.menuStrip.Text = "menuStrip";
            // 
            // fichierToolStripMenuItem
            // 
            this.fichierToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.quitterToolStripMenuItem});
            this.fichierToolStripMenuItem.Name = "fichierToolStripMenuItem";
            this.fichierToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
            this.fichierToolStripMenuItem.Text = "&Fichier";
            // 
            // quitterToolStripMenuItem
            // 
            this.quitterToolStripMenuItem.Name = "quitterToolStripMenuItem";
            this.quitterToolStripMenuItem.Size = new System.Drawing.Size(111, 22);
            this.quitterToolStripMenuItem.Text = "&Quitter";
            this.quitterToolStripMenuItem.Click += new System.EventHandler(this.quitterToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(12, 20);
            // 
            // aideToolStripMenuItem
            // 
            this.aideToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aProposToolStripMenuItem});
            this.aideToolStripMenuItem.Name = "aideToolStripMenuItem";
            this.aideToolStripMenuItem.Size = new System.Drawing.Size(43, 20);
            this.aideToolStripMenuItem.Text = "&Aide";
            // 
            // aProposToolStripMenuItem
            // 
            this.aProposToolStripMenuItem.Name = "aProposToolStripMenuItem";
            this.aProposToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
            this.aProposToolStripMenuItem.Text = "À &propos";
            this.aProposToolStripMenuItem.Click += new System.EventHandler(this.aProposToolStripMenuItem_Click);
            // 
            // fichierToolStripMenuItem1
            // 
            this.fichierToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.quitterToolStripMenuItem1});
            this.fichierToolStripMenuItem1.Name = "fichierToolStripMenuItem1";
            this.fichierToolStripMenuItem1.Size = new System.Drawing.Size(50, 20);
            this.fichierToolStripMenuItem1.Text = "&Fichier";
            // 
            // quitterToolStripMenuItem1
            // 
            this.quitterToolStripMenuItem1.Name = "quitterToolStripMenuItem1";
            this.quitterToolStripMenuItem1.Size = new System.Drawing.Size(111, 22);
            this.quitterToolStripMenuItem1.Text = "&Quitter";
            this.quitterToolStripMenuItem1.Click += new System.EventHandler(this.quitterToolStripMenuItem_Click);
            // 
            // fichierToolStripMenuItem2
            // 
            this.fichierToolStripMenuItem2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.quitterToolStripMenuItem2});
            this.fichierToolStripMenuItem2.Name = "fichierToolStripMenuItem2";
            this.fichierToolStripMenuItem2.Size = new System.Drawing.Size(50, 20);
            this.fichierToolStripMenuItem2.Text = "&Fichier";
            // 
            // quitterToolStripMenuItem2
            // 
            this.quitterToolStripMenuItem2.Name = "quitterToolStripMenuItem2";
            this.quitterToolStripMenuItem2.Size = new System.Drawing.Size(111, 22);
            this.quitterToolStripMenuItem2.Text = "&Quitter";
            // 
            // btQuiter
            // 
            this.btQuiter.Location = new System.Drawing.Point(797, 577);
            this.btQuiter.Name = "btQuiter";
            this.btQuiter.Size = new System.Drawing.Size(75, 23);
            this.btQuiter.TabIndex = 12;
            this.btQuiter.Text = "Quitter";
            this.btQuiter.UseVisualStyleBackColor = true;
            this.btQuiter.Click += new System.EventHandler(this.btQuiter_Click);
            // 
            // fichierToolStripMenuItem3
            // 
            this.fichierToolStripMenuItem3.Name = "fichierToolStripMenuItem3";
            this.fichierToolStripMenuItem3.Size = new System.Drawing.Size(50, 20);
            this.fichierToolStripMenuItem3.Text = "&Fichier";
            // 
            // quitterToolStripMenuItem3
            // 
            this.quitterToolStripMenuItem3.Name = "quitterToolStripMenuItem3";
            this.quitterToolStripMenuItem3.Size = new System.Drawing.Size(152, 22);
            this.quitterToolStripMenuItem3.Text = "&Quitter";
            this.quitterToolStripMenuItem3.Click += new System.EventHandler(this.quitterToolStripMenuItem_Click);
            // 
            // frmTraitement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(880, 612);
            this.Controls.Add(this.btQuiter);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.menuStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip;
            this.MaximizeBox = false;
            this.Name = "frmTraitement";
            this.Text = "LEDDA";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.frmTraitement_Load);
            this.grpInfoA.ResumeLayout(false);
            this.grpInfoA.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.tabModuleA.ResumeLayout(false);
            this.tabModuleA.PerformLayout();
            this.tabModuleB.ResumeLayout(false);
            this.tabModuleB.PerformLayout();
            this.grpInfoB.ResumeLayout(false);
            this.grpInfoB.PerformLayout();
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
 
    }
}
