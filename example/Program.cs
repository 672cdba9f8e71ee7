/*
 * Lists the full paths of the files named on the command line and previews whichever one is
 * selected. On each selection it unloads and disposes the previous preview control, creates a new
 * one from the file's extension and docks it in the preview panel. It then sets the control's
 * FileName and publishes it through ActiveViewerControl and ActiveViewerControlChanged. Finally it
 * enables the toolbar's command groups according to which preview interfaces the control
 * implements. The form passes itself to ViewerToolbarHandler as the viewer site.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using ECMCommander.UI.Preview;

namespace Example
{
    /// <summary>
    /// Does the host's part: lists the files named on the command line, previews the selected one
    /// with the control for its extension and lets the toolbar drive it.
    /// </summary>
    public class ExampleForm : Form, IViewerSite
    {
        private readonly ListBox m_files = new ListBox { Dock = DockStyle.Left, Width = 200 };
        private readonly Panel m_previewArea = new Panel { Dock = DockStyle.Fill };
        private readonly ViewerToolbarHandler m_toolbar;

        public ExampleForm(string[] files)
        {
            Text = "Example";
            Width = 1000;
            Height = 700;
            Bar bar = new Bar(new BarManager()) { Dock = DockStyle.Top };
            // WinForms docks controls from the last added to the first. The bar therefore takes
            // the full top strip, the list takes the left of what remains, and the panel fills the
            // rest.
            Controls.Add(m_previewArea);
            Controls.Add(m_files);
            Controls.Add(bar);
            // The handler must exist before the first selection below, because ShowFile calls it.
            m_toolbar = new ViewerToolbarHandler(bar, this, true);
            m_toolbar.ButtonClicked += (s, e) => Text = e.Item.Caption;
            // Relative names are resolved against the current directory, so the list shows
            // absolute paths.
            m_files.Items.AddRange(files.Select(Path.GetFullPath).ToArray());
            m_files.SelectedIndexChanged += (s, e) => ShowFile((string)m_files.SelectedItem);
            // Setting the index raises SelectedIndexChanged, so the first file is already shown
            // when the constructor returns.
            if (m_files.Items.Count > 0) m_files.SelectedIndex = 0;
        }

        public IPreviewControl ActiveViewerControl { get; private set; }

        public event EventHandler ActiveViewerControlChanged;

        private void ShowFile(string fileName)
        {
            if (ActiveViewerControl != null)
            {
                // Disposing a WinForms control also removes it from its parent, so the panel holds
                // only the new control afterwards.
                ActiveViewerControl.Unload();
                ((Control)ActiveViewerControl).Dispose();
            }

            // The extension is lower-cased so that names such as "A.PDF" match the lower-case
            // cases below.
            IPreviewControl control = CreateControl(Path.GetExtension(fileName).ToLowerInvariant());
            ((Control)control).Dock = DockStyle.Fill;
            m_previewArea.Controls.Add((Control)control);
            control.FileName = fileName;
            ActiveViewerControl = control;
            // Listeners that read ActiveViewerControl during this event already get the new
            // control.
            ActiveViewerControlChanged?.Invoke(this, EventArgs.Empty);

            if (control is IPageablePreviewControl) m_toolbar.ResetPageSpin();
            // One switch covers paging, zooming and rotating, so a control with any one of these
            // interfaces enables all viewer commands.
            m_toolbar.EnableViewerCommands(control is IPageablePreviewControl || control is IZoomablePreviewControl || control is IRotatablePreviewControl);
            m_toolbar.EnableAnnotCommands(control is IAnnotablePreviewControl);
        }

        /// <summary>
        /// For example, ".jpg" gives PreviewImageControl, while ".zip" or a name with no extension
        /// ("") falls through to PreviewAnyControl.
        /// </summary>
        private static IPreviewControl CreateControl(string extension)
        {
            switch (extension)
            {
                case ".txt": case ".log": case ".csv": case ".xml":
                    return new PreviewTextControl();
                case ".png": case ".jpg": case ".jpeg": case ".gif": case ".bmp": case ".tif": case ".tiff":
                    return new PreviewImageControl();
                case ".pdf":
                    return new PreviewPDFControl();
                case ".gpx": case ".kml":
                    return new PreviewMapControl();
                case ".mp4": case ".avi": case ".mkv":
                    return new PreviewVideoControl();
                case ".htm": case ".html":
                    return new PreviewWebControl();
                default:
                    return new PreviewAnyControl();
            }
        }

        /// <summary>
        /// WinForms and the COM-based controls it hosts need a single-threaded apartment on the UI
        /// thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.Run(new ExampleForm(args));
        }
    }
}
