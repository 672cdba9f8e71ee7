/*
 * Fallback preview that shows a fixed message, the file name and a button that starts the file as
 * a process. FileName stores the value and shows it on a label. The button reads the label's text
 * back rather than the field, and Unload does nothing because nothing is held open.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using DevExpress.XtraEditors;
using Sysworx.Forms;

namespace ECMCommander.UI.Preview
{
	public class PreviewAnyControl : DevExpress.XtraEditors.XtraUserControl, IPreviewControl
	{
		private DevExpress.XtraEditors.LabelControl labelControl1;
		private DevExpress.XtraEditors.LabelControl lblFileName;
		private DevExpress.XtraEditors.SimpleButton cmdOpenFileShellExecute;
		string m_fileName = null;
		private System.ComponentModel.IContainer components = null;

		#region IPreviewControl Member

		public string FileName
		{
			get
			{
				return this.m_fileName;
			}
			set
			{
				this.m_fileName = value;
#pragma warning disable CS0618 // Type or member is obsolete
				this.lblFileName.Text = value;
#pragma warning restore CS0618 // Type or member is obsolete
			}
		}

		public void Unload()
		{
		}

		#endregion

		public PreviewAnyControl()
		{
			InitializeComponent();
		}

		private void cmdOpenFileShellExecute_Click(object sender, EventArgs e)
		{
			// An empty label means no file name was set, so the click does nothing.
			if (!string.IsNullOrEmpty(lblFileName.Text))
			{
				try
				{
					// Any failure to start, such as a missing file, is shown in an alert box
					// instead of being thrown to the caller.
					Process.Start(this.lblFileName.Text);
				}
				catch (Exception ex)
				{
					DialogTools.ShowAlertBox("Problem beim Öffnen der Datei: " + ex.Message, "PROBLEM", false);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this.lblFileName = new DevExpress.XtraEditors.LabelControl();
			this.cmdOpenFileShellExecute = new DevExpress.XtraEditors.SimpleButton();
			this.SuspendLayout();
			// 
			// labelControl1
			// 
			this.labelControl1.Location = new System.Drawing.Point(35, 31);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(251, 13);
			this.labelControl1.TabIndex = 0;
			this.labelControl1.Text = "Für diesen Dateityp gibt es keinen Handler / Preview";
			// 
			// lblFileName
			// 
			this.lblFileName.Location = new System.Drawing.Point(66, 77);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new System.Drawing.Size(48, 13);
			this.lblFileName.TabIndex = 1;
			this.lblFileName.Text = "#filename";
			// 
			// cmdOpenFileShellExecute
			// 
			this.cmdOpenFileShellExecute.Location = new System.Drawing.Point(66, 96);
			this.cmdOpenFileShellExecute.Name = "cmdOpenFileShellExecute";
			this.cmdOpenFileShellExecute.Size = new System.Drawing.Size(159, 32);
			this.cmdOpenFileShellExecute.TabIndex = 2;
			this.cmdOpenFileShellExecute.Text = "Über Explorer öffnen ...";
			this.cmdOpenFileShellExecute.Click += new System.EventHandler(this.cmdOpenFileShellExecute_Click);
			// 
			// PreviewAnyControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cmdOpenFileShellExecute);
			this.Controls.Add(this.lblFileName);
			this.Controls.Add(this.labelControl1);
			this.Name = "PreviewAnyControl";
			this.Size = new System.Drawing.Size(751, 445);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
