/*
 * Shows a file's contents as plain text in a read-only, fixed-width, multiline box that fills the
 * control. Setting FileName reads the whole file into the box at once, and Unload clears only the
 * stored name.
 */
using System.Text;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace ECMCommander.UI.Preview
{
    public class PreviewTextControl : UserControl, IPreviewControl
    {
        private TextBox txtData;
        private string m_fileName = "";
        private System.ComponentModel.IContainer components = null;

        public PreviewTextControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When the path names no existing file, the box keeps its current text. Otherwise the file
        /// is decoded with Encoding.Default, though File.ReadAllText still follows a byte-order
        /// mark if one is present.
        /// </summary>
        private void refreshData()
        {
            if (File.Exists(m_fileName))
            {
                txtData.Text = File.ReadAllText(m_fileName, Encoding.Default);
            }
        }

        #region IPreviewControl Members

        public string FileName
        {
            get { return m_fileName; }
            set {
                m_fileName = value;
                refreshData();          
            }
        }

        public void Unload()
        {
            m_fileName = string.Empty;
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
            this.txtData = new TextBox();
            this.SuspendLayout();
            this.txtData.BackColor = Color.White;
            this.txtData.Dock = DockStyle.Fill;
            this.txtData.Font = new Font("Courier New", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtData.Location = new Point(0, 0);
            this.txtData.Multiline = true;
            this.txtData.Name = "txtData";
            this.txtData.ReadOnly = true;
            this.txtData.ScrollBars = ScrollBars.Vertical;
            this.txtData.Size = new Size(390, 360);
            this.txtData.TabIndex = 0;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.txtData);
            this.Name = "PreviewTextControl";
            this.Size = new Size(390, 360);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
