/*
 * Progress dialog that, once shown, runs its provider's Run on a background thread and lets that
 * thread move the bar, set the texts and close the form. Every view method reaches the controls
 * through WOknie, which switches to the UI thread when needed. Cancelling only sets a flag that
 * the provider must poll through IsCancel. SetIProgessProvider has to be called before the form is
 * shown, because OnShown uses the provider.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Ralsavel.eDeklaracje.Interfaces;

namespace Ralsavel.eDeklaracje.Forms
{
    /// <summary>
    /// Okno postępu. Po pokazaniu uruchamia Run dostawcy (IProgressProvider) w osobnym wątku;
    /// wywołania z tego wątku trafiają do kontrolek przez Invoke.
    /// </summary>
    public class ProgressForm : DevExpress.XtraEditors.XtraForm, IProgressView
    {
        private IProgressProvider _provider;
        /// <summary>
        /// The field is volatile, so the worker thread reads the flag the UI thread wrote rather
        /// than a cached value.
        /// </summary>
        private volatile bool _anuluj;

        public ProgressForm()
        {
            InitializeComponent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // As a background thread, it does not keep the process alive once the main window
            // closes.
            Thread watek = new Thread(delegate() { _provider.Run(this); });
            watek.IsBackground = true;
            watek.Start();
        }

        private void WOknie(MethodInvoker metoda)
        {
            // Invoke waits until the UI thread has run the delegate, so the worker pauses until
            // each change is made.
            if (InvokeRequired) Invoke(metoda);
            else metoda();
        }

        private void buttonAnuluj_Click(object sender, EventArgs e)
        {
            _anuluj = true;
            buttonAnuluj.Enabled = false;
        }

        #region IProgressView Members

        public void SetIProgessProvider(IProgressProvider iProgessProvider)
        {
            _provider = iProgessProvider;
        }

        public void ProgressCounted(int c)
        {
            // Restarts the bar at zero with c steps; c = 0 gives an empty bar.
            WOknie(delegate { progressBar.Value = 0; progressBar.Maximum = c; });
        }

        public void ProgressAdd()
        {
            // The guard keeps Value within range if more steps arrive than were counted.
            WOknie(delegate { if (progressBar.Value < progressBar.Maximum) progressBar.Value++; });
        }

        public void SetCaption(string caption)
        {
            WOknie(delegate { labelCaption.Text = caption; });
        }

        public void SetStatus(string status)
        {
            WOknie(delegate { labelStatus.Text = status; });
        }

        public bool IsCancel()
        {
            return _anuluj;
        }

        void IProgressView.Close()
        {
            // This is an explicit interface member, so the worker's Close call goes through Invoke
            // while the form's own Close stays unchanged.
            WOknie(new MethodInvoker(Close));
        }

        #endregion

        #region Kod generowany przez Projektanta formularzy Windows
        private Label labelCaption;
        private Label labelStatus;
        private ProgressBar progressBar;
        private Button buttonAnuluj;

        private void InitializeComponent()
        {
            this.labelCaption = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonAnuluj = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelCaption
            // 
            this.labelCaption.Location = new System.Drawing.Point(12, 9);
            this.labelCaption.Size = new System.Drawing.Size(376, 20);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 32);
            this.progressBar.Size = new System.Drawing.Size(376, 23);
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(12, 60);
            this.labelStatus.Size = new System.Drawing.Size(376, 20);
            // 
            // buttonAnuluj
            // 
            this.buttonAnuluj.Location = new System.Drawing.Point(313, 85);
            this.buttonAnuluj.Size = new System.Drawing.Size(75, 23);
            this.buttonAnuluj.Text = "Anuluj";
            this.buttonAnuluj.Click += new System.EventHandler(this.buttonAnuluj_Click);
            // 
            // ProgressForm
            // 
            this.ClientSize = new System.Drawing.Size(400, 120);
            this.Controls.Add(this.labelCaption);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonAnuluj);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Name = "ProgressForm";
            this.Text = "Postęp";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
