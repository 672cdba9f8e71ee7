/*
 * Hosts a shell preview handler inside a WinForms control. Setting FileName looks up the handler
 * class for the file's extension, creates that COM object, and initializes it from a stream or a
 * path. The handler then draws into this control's window. The handler, its IObjectWithSite view
 * and the stream stay in fields until destroyHandler releases them. That happens on handle
 * destruction, on finalization, on Unload and before each new handler is created. Resizing passes
 * the new client area to the handler, and focus is forwarded to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Sysworx.Runtime.InteropServices.MAPI;
using System.Runtime.InteropServices;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// The fixed Guid gives this class a fixed COM identity; the control itself is handed to the
    /// handler as its site.
    /// </summary>
    [Guid("04818CAE-DD99-46a1-9FB6-9D0CF4674794")]
    public class PreviewHandlerControl : UserControl, IPreviewHandlerFrame, IPreviewControl
    {
        string m_fileName = "";
        /// <summary>
        /// The same COM object as m_previewHandler, seen through IObjectWithSite, so the site can
        /// be cleared before the handler is unloaded.
        /// </summary>
        IObjectWithSite m_objectSite = null;
        IPreviewHandler m_previewHandler = null;
        /// <summary>
        /// The stream the handler was initialized with; it stays open while the handler is loaded
        /// and is disposed first in destroyHandler.
        /// </summary>
        ManagedIStream m_istream = null;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Both frame callbacks throw on every call; DebuggerHidden keeps the debugger from
        /// stopping inside them.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        void IPreviewHandlerFrame.GetWindowContext(IntPtr pinfo)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        [System.Diagnostics.DebuggerHidden]
        uint IPreviewHandlerFrame.TranslateAccelerator(ref MSG pmsg)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public PreviewHandlerControl()
            : base()
        {
            InitializeComponent();
            // The handler is given this window's handle in SetWindow, so it is unloaded together
            // with that window.
            this.HandleDestroyed += new EventHandler(PreviewHandlerControl_HandleDestroyed);
        }

        void PreviewHandlerControl_HandleDestroyed(object sender, EventArgs e)
        {
            destroyHandler();
        }

        ~PreviewHandlerControl()
        {
            destroyHandler();
        }

        /// <summary>
        /// The stream is disposed first, then the site is cleared and the handler unloaded. Both
        /// checked fields are nulled, so a repeated call, such as the finalizer after
        /// HandleDestroyed, skips both blocks.
        /// </summary>
        private void destroyHandler()
        {
            if (m_istream != null)
            {
                m_istream.Dispose();
                m_istream = null;
            }

            if (m_previewHandler != null)
            {
                m_objectSite.SetSite(null);
                m_previewHandler.Unload();
                m_previewHandler = null;
            }
        }

        /// <summary>
        /// Left and top stay 0, so the handler gets the whole client area: a 473x424 client gives
        /// the rectangle (0,0)-(473,424). Without a handler nothing is sent.
        /// </summary>
        private void setHandlerRect()
        {
            RECT r = new RECT();
            if (m_previewHandler != null)
            {
                r.bottom = ClientRectangle.Height;
                r.right = ClientRectangle.Width;
                m_previewHandler.SetRect(ref r);
            }
        }

        private void refreshHandler()
        {
            // If the file is missing or the lookup returns Guid.Empty, nothing changes and the
            // previous handler keeps showing.
            if (File.Exists(m_fileName))
            {
                Guid clsid = PreviewTools.GetPreviewHandlerClassID(Path.GetExtension(m_fileName));
                if (clsid != Guid.Empty)
                {
                    // The old handler is released only once a class for the new file is known.
                    destroyHandler();
                    Type t = Type.GetTypeFromCLSID(clsid);
                    RECT r = new RECT();

                    object instance = Activator.CreateInstance(t);
                    IInitializeWithStream initWithStream = null;
                    IInitializeWithFile initWithFile = null;
                    IPreviewHandler previewHandler = (IPreviewHandler)instance;
                    ManagedIStream istream = null;
                    IObjectWithSite objectWithSite = (IObjectWithSite)instance;
                    // The site is set before Initialize, so the handler already has this control
                    // as its site while it loads the file.
                    objectWithSite.SetSite(this);

                    r.bottom = ClientRectangle.Height;
                    r.right = ClientRectangle.Width;

                    Exception ex = null;
                    // Try IInitializeWithStream 1st
                    try
                    {
                        // Only a failed cast here reaches the outer catch and the path-based
                        // fallback. An error from opening the stream or from its Initialize is
                        // caught inside and recorded in ex, with no fallback.
                        initWithStream = (IInitializeWithStream)instance;
                        try
                        {
                            istream = new ManagedIStream(m_fileName);
                            initWithStream.Initialize(istream, 0);
                        }
                        catch (Exception e)
                        {
                            ex = e;
                        }
                    }
                    catch
                    {
                        try
                        {
                            // IInitializeWithStream failed, so initialize with IInitializeWithFile
                            initWithFile = (IInitializeWithFile)instance;
                            initWithFile.Initialize(m_fileName, 0);
                        }
                        catch (Exception e1)
                        {
                            ex = e1;
                        }
                    }

                    // On an initialization error the COM object is released and the handler stays
                    // null, while the site object and any stream are still stored below.
                    if (ex != null)
                    {
                        if (previewHandler != null)
                        {
                            Marshal.ReleaseComObject(previewHandler);
                            previewHandler = null;
                        }
                    }
                    else
                    {
                        // SetWindow places the handler's output in this control's window with the
                        // full client rectangle; reading Handle creates the window if it does not
                        // exist yet.
                        previewHandler.SetWindow(this.Handle, ref r);

                        // Might throw DISP_E_MEMBERNOTFOUND
                        try
                        {
                            // A DoPreview failure is only recorded; the handler is still stored
                            // below and stays loaded.
                            previewHandler.DoPreview();
                        }
                        catch (Exception e)
                        {
                            ex = e;
                        }
                    }

                    m_previewHandler = previewHandler;
                    m_istream = istream;
                    m_objectSite = objectWithSite;
                }
            }
        }

        public string FileName
        {
            get
            {
                return m_fileName;
            }
            set
            {
                // Every assignment reloads the handler, even when the name is unchanged.
                m_fileName = value;
                refreshHandler();
            }
        }

        public void Unload()
        {
            destroyHandler();
            // The name is cleared after the handler is released, so a later FileName assignment
            // starts from an empty state.
            m_fileName = string.Empty;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (m_previewHandler != null)
            {
                // Errors from the handler's SetFocus are swallowed, so a handler that rejects
                // focus does not break the control's own focus handling.
                try
                {
                    m_previewHandler.SetFocus();
                }
                catch (Exception) { }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Keeps the handler's rectangle in step with the client size on every resize.
            setHandlerRect();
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
            this.SuspendLayout();
            // 
            // PreviewHandlerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.Name = "PreviewHandlerControl";
            this.Size = new System.Drawing.Size(473, 424);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
