/*
 * Lays out a summary view: a header panel with short-name and date labels holding placeholder
 * text, an icon box and a button, above a scrolling multiline text box. FileName and ObjectID are
 * plain stored values, and nothing here fills the labels or the text box from them. Unload resets
 * only the file name.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace ECMCommander.UI.Preview
{
    public class PreviewSummaryControl : UserControl, IPreviewControl, IPreviewControl2
    {
        private System.Windows.Forms.TextBox txtSummary;
        private System.Windows.Forms.Label lblShort;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblInternalDate;
        private System.Windows.Forms.Label lblExternalDate;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox pbIcon;
        string m_fileName = "";
        /// <summary>
        /// Zero until set; assignments are stored without any check.
        /// </summary>
        int m_objectID = 0;
        private System.ComponentModel.IContainer components = null;

        public PreviewSummaryControl()
            : base()
        {
            InitializeComponent();
        }

        public string FileName
        {
            get
            {
                return m_fileName;
            }
            set
            {
                // Only stored; setting it loads nothing and changes nothing on screen.
                m_fileName = value;
            }
        }

        public int ObjectID
        {
            get
            {
                return m_objectID;
            }
            set
            {
                m_objectID = value;
            }
        }

        public void Unload()
        {
            // Only the name is reset; ObjectID keeps its value and the shown controls are not
            // cleared.
            m_fileName = string.Empty;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtSummary = new System.Windows.Forms.TextBox();
            this.lblShort = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblExternalDate = new System.Windows.Forms.Label();
            this.lblInternalDate = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pbIcon = new System.Windows.Forms.PictureBox();
            this.button1 = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // txtSummary
            // 
            this.txtSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSummary.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSummary.Location = new System.Drawing.Point(5, 96);
            this.txtSummary.Multiline = true;
            this.txtSummary.Name = "txtSummary";
            this.txtSummary.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSummary.Size = new System.Drawing.Size(754, 454);
            this.txtSummary.TabIndex = 0;
            // 
            // lblShort
            // 
            this.lblShort.AutoSize = true;
            this.lblShort.Location = new System.Drawing.Point(15, 15);
            this.lblShort.Name = "lblShort";
            this.lblShort.Size = new System.Drawing.Size(63, 13);
            this.lblShort.TabIndex = 1;
            this.lblShort.Text = "#shortname";
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.lblInternalDate);
            this.panel1.Controls.Add(this.lblExternalDate);
            this.panel1.Controls.Add(this.lblShort);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(5, 5);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(754, 91);
            this.panel1.TabIndex = 2;
            // 
            // lblExternalDate
            // 
            this.lblExternalDate.AutoSize = true;
            this.lblExternalDate.Location = new System.Drawing.Point(119, 42);
            this.lblExternalDate.Name = "lblExternalDate";
            this.lblExternalDate.Size = new System.Drawing.Size(49, 13);
            this.lblExternalDate.TabIndex = 2;
            this.lblExternalDate.Text = "#objdate";
            // 
            // lblInternalDate
            // 
            this.lblInternalDate.AutoSize = true;
            this.lblInternalDate.Location = new System.Drawing.Point(119, 64);
            this.lblInternalDate.Name = "lblInternalDate";
            this.lblInternalDate.Size = new System.Drawing.Size(51, 13);
            this.lblInternalDate.TabIndex = 3;
            this.lblInternalDate.Text = "#objidate";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.pbIcon);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Location = new System.Drawing.Point(623, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(131, 91);
            this.panel2.TabIndex = 4;
            // 
            // pbIcon
            // 
            this.pbIcon.Location = new System.Drawing.Point(34, 20);
            this.pbIcon.Name = "pbIcon";
            this.pbIcon.Size = new System.Drawing.Size(62, 56);
            this.pbIcon.TabIndex = 0;
            this.pbIcon.TabStop = false;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(422, 36);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(109, 24);
            this.button1.TabIndex = 5;
            this.button1.Text = "Versionen (X)";
            this.button1.UseVisualStyleBackColor = true;

            // 
            // PreviewSummaryControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.txtSummary);
            this.Controls.Add(this.panel1);
            this.Name = "PreviewSummaryControl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(764, 555);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
