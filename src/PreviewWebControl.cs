/*
 * Previews a file by navigating an embedded browser control to it as a file URL.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using ECMCommander.Interfaces;

namespace ECMCommander.UI.Preview
{
    public class PreviewWebControl : UserControl, IPreviewControl
    {
        private WebView2CompatBrowser wbMain;
        private string m_fileName = string.Empty;
        private System.ComponentModel.IContainer components = null;

        public PreviewWebControl()
        {
            InitializeComponent();
        }

        #region IPreviewControl Members
        
        public string FileName
        {
            get { return m_fileName; }
            set {
                m_fileName = value;

                if (!String.IsNullOrEmpty(m_fileName))
                    wbMain.Navigate("file:///" + m_fileName.Replace("\\", "/"));
            }
        }

        /// <summary>
        /// Nothing is released here, so the last page stays loaded until another name is set.
        /// </summary>
        public void Unload()
        {
            
        }

        #endregion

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
            this.wbMain = new WebView2CompatBrowser();
            this.SuspendLayout();
            this.wbMain.Dock = DockStyle.Fill;
            this.wbMain.Location = new System.Drawing.Point(0, 0);
            this.wbMain.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbMain.Name = "wbMain";
            this.wbMain.Size = new System.Drawing.Size(571, 460);
            this.wbMain.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.wbMain);
            this.Name = "PreviewWebControl";
            this.Size = new System.Drawing.Size(571, 460);
            this.ResumeLayout(false);
        }
    }
}
