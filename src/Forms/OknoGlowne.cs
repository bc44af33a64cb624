/*
 * Main window: a tree of the shared folders on the left, and on the right a grid bound to the
 * chosen folder's documents, above which sit buttons for that folder's actions. The constructor
 * adds one node per folder and keeps its text in step with the folder's Caption. OnLoad loads
 * every folder's document list and selects the first node, which raises AfterSelect to bind the
 * grid and rebuild the buttons. Grid events commit checkbox edits at once, show file names without
 * their folders, and open either the errors or a receipt print preview from the UPO link.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Ralsavel.eDeklaracje.BO;
using Ralsavel.eDeklaracje.Filtr;
using Ralsavel.Eksploratory;

namespace Ralsavel.eDeklaracje.Forms
{
    /// <summary>
    /// Okno główne: drzewo katalogów, pliki wybranego katalogu i przyciski jego czynności.
    /// </summary>
    public class OknoGlowne : DevExpress.XtraEditors.XtraForm
    {
        public OknoGlowne()
        {
            InitializeComponent();
            foreach (Katalog katalog in Katalogi.PobierzKatalogi())
            {
                // Each folder gets this form as its Control; Bramka later calls Invoke on it to
                // rebind the sent folder on the UI thread.
                katalog.Control = this;
                TreeNode wezel = treeKatalogi.Nodes.Add(katalog.Caption);
                wezel.Tag = katalog;
                // Whenever the folder raises PropertyChanged, the node's text is set again from
                // Caption.
                katalog.PropertyChanged += delegate { wezel.Text = katalog.Caption; };
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Listy plików wszystkich katalogów są czytane od razu, by liczniki śledziły zmiany na dysku.
            foreach (Katalog katalog in Katalogi.PobierzKatalogi())
            {
                katalog.PobierzDokumenty(this);
            }
            // Setting SelectedNode raises AfterSelect, which binds the grid to the first folder;
            // the set always has six folders, so Nodes[0] exists.
            treeKatalogi.SelectedNode = treeKatalogi.Nodes[0];
        }

        private void treeKatalogi_AfterSelect(object sender, TreeViewEventArgs e)
        {
            Katalog katalog = (Katalog)e.Node.Tag;
            // AutoGenerateColumns is false, so only the designer columns appear, matched to
            // document properties by DataPropertyName.
            gridDokumenty.DataSource = katalog.Dokumenty;
            panelOperacje.Controls.Clear();
            foreach (Operacja operacja in katalog.PobierzOperacje())
            {
                Button przycisk = new Button();
                przycisk.AutoSize = true;
                przycisk.Text = operacja.Nazwa;
                // The task is copied into a local, so each button's handler keeps its own
                // operation. The click passes the button as sender together with empty event args.
                ItemClickEventHandler zadanie = operacja.Zadanie;
                przycisk.Click += delegate { zadanie(przycisk, new ItemClickEventArgs()); };
                panelOperacje.Controls.Add(przycisk);
            }
        }

        private void gridDokumenty_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Without this, a checkbox change stays pending until the cell leaves edit mode.
            // Committing on the dirty state pushes the Selected value to the bound document at
            // once.
            if (gridDokumenty.IsCurrentCellDirty)
                gridDokumenty.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void gridDokumenty_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (gridDokumenty.Columns[e.ColumnIndex].DataPropertyName == "NazwaPliku" && e.Value != null)
            {
                // Only the displayed text changes; the bound value keeps the full path.
                e.Value = Path.GetFileName((string)e.Value);
                e.FormattingApplied = true;
            }
        }

        private void gridDokumenty_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // A header click gives RowIndex -1, and only the UPO link column reacts.
            if (e.RowIndex < 0 || gridDokumenty.Columns[e.ColumnIndex].DataPropertyName != "UPO")
                return;
            Dokument dokument = (Dokument)gridDokumenty.Rows[e.RowIndex].DataBoundItem;
            // The link's text chooses the action; any other text does nothing.
            if (dokument.UPO == "Pokaż błędy")
                MessageBox.Show(this, dokument.PobierzBlad(), "Błędy");
            else if (dokument.UPO == "Drukuj UPO")
                PokazUPO(dokument.PobierzUPO());
        }

        private void PokazUPO(Upo upo)
        {
            using (PrintDocument wydruk = new PrintDocument())
            using (PrintPreviewDialog podglad = new PrintPreviewDialog())
            {
                wydruk.PrintPage += delegate(object sender, PrintPageEventArgs e)
                {
                    // The whole receipt text is wrapped inside the page margins in the form's
                    // font. HasMorePages stays false, so a single page is produced.
                    e.Graphics.DrawString(upo.ToString(), Font, Brushes.Black, e.MarginBounds);
                };
                podglad.Document = wydruk;
                // The preview is modal, and both objects are disposed when it returns.
                podglad.ShowDialog(this);
            }
        }

        #region Kod generowany przez Projektanta formularzy Windows
        internal TreeView treeKatalogi;
        internal DataGridView gridDokumenty;
        internal FlowLayoutPanel panelOperacje;
        private SplitContainer splitContainer;

        private void InitializeComponent()
        {
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.treeKatalogi = new System.Windows.Forms.TreeView();
            this.gridDokumenty = new System.Windows.Forms.DataGridView();
            this.panelOperacje = new System.Windows.Forms.FlowLayoutPanel();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Panel1.Controls.Add(this.treeKatalogi);
            this.splitContainer.Panel2.Controls.Add(this.gridDokumenty);
            this.splitContainer.Panel2.Controls.Add(this.panelOperacje);
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            // 
            // treeKatalogi
            // 
            this.treeKatalogi.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeKatalogi.HideSelection = false;
            this.treeKatalogi.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeKatalogi_AfterSelect);
            // 
            // panelOperacje
            // 
            this.panelOperacje.AutoSize = true;
            this.panelOperacje.Dock = System.Windows.Forms.DockStyle.Top;
            // 
            // gridDokumenty
            // 
            this.gridDokumenty.AllowUserToAddRows = false;
            this.gridDokumenty.AllowUserToDeleteRows = false;
            this.gridDokumenty.AutoGenerateColumns = false;
            this.gridDokumenty.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridDokumenty.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                Kolumna(new DataGridViewCheckBoxColumn(), "Selected", ""),
                Kolumna(new DataGridViewTextBoxColumn(), "NazwaPliku", "Plik"),
                Kolumna(new DataGridViewTextBoxColumn(), "DataModyfikacji", "Data"),
                Kolumna(new DataGridViewTextBoxColumn(), "Nazwa", "Formularz"),
                Kolumna(new DataGridViewTextBoxColumn(), "Platnik", "Płatnik"),
                Kolumna(new DataGridViewTextBoxColumn(), "NipPlatnika", "NIP płatnika"),
                Kolumna(new DataGridViewTextBoxColumn(), "Podatnik", "Podatnik"),
                Kolumna(new DataGridViewTextBoxColumn(), "NipPodatnika", "NIP/PESEL"),
                Kolumna(new DataGridViewTextBoxColumn(), "Rok", "Rok"),
                Kolumna(new DataGridViewTextBoxColumn(), "OkresOd", "Okres od"),
                Kolumna(new DataGridViewTextBoxColumn(), "OkresDo", "Okres do"),
                Kolumna(new DataGridViewCheckBoxColumn(), "Korekta", "Korekta"),
                Kolumna(new DataGridViewLinkColumn(), "UPO", "UPO")});
            this.gridDokumenty.Columns[0].ReadOnly = false;
            this.gridDokumenty.CurrentCellDirtyStateChanged += new System.EventHandler(this.gridDokumenty_CurrentCellDirtyStateChanged);
            this.gridDokumenty.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.gridDokumenty_CellFormatting);
            this.gridDokumenty.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridDokumenty_CellContentClick);
            // 
            // OknoGlowne
            // 
            this.ClientSize = new System.Drawing.Size(1100, 500);
            this.Controls.Add(this.splitContainer);
            this.splitContainer.Size = this.ClientSize;
            this.splitContainer.SplitterDistance = 200;
            this.Name = "OknoGlowne";
            this.Text = "eDeklaracje";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Every column is made read-only here; InitializeComponent then reopens only the Selected
        /// checkbox column through Columns[0].ReadOnly = false.
        /// </summary>
        private static DataGridViewColumn Kolumna(DataGridViewColumn kolumna, string wlasciwosc, string naglowek)
        {
            kolumna.DataPropertyName = wlasciwosc;
            kolumna.HeaderText = naglowek;
            kolumna.ReadOnly = true;
            return kolumna;
        }
        #endregion
    }
}
