/*
 * Empty DevExpress form of 292×272 pixels with font-based autoscaling; its only logic is the
 * designer-style setup and disposing the components container.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Ralsavel.eDeklaracje.Forms
{
	public class XtraForm1 : DevExpress.XtraEditors.XtraForm
	{
		private System.ComponentModel.IContainer components = null;

		public XtraForm1()
		{
			InitializeComponent();
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Kod generowany przez Projektanta formularzy Windows
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // XtraForm1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 272);
            this.Name = "XtraForm1";
            this.Text = "XtraForm1";
            this.ResumeLayout(false);

		}
		#endregion
	}
}
