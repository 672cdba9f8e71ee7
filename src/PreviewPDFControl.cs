/*
 * Shows PDF files in a PdfiumViewer viewer and exposes paging and zoom through the preview
 * interfaces. Before a document loads, EnsurePdfiumLoaded loads the native pdfium library into the
 * process once, choosing the file that matches the process bitness. PageIndexChanged is raised
 * when the page is set in code, after a load, and when scrolling moves the renderer to a page
 * other than the last reported one. m_lastPage keeps those sources from reporting the same page
 * twice.
 */
using PdfiumViewer;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Windows.Forms;

namespace ECMCommander.UI.Preview
{
    public class PreviewPDFControl : UserControl, IPreviewControl, IPageablePreviewControl, IZoomablePreviewControl
    {
        private PdfViewer m_viewer;
        private PdfDocument m_document;

        /// <summary>
        /// A process-wide flag: once it is set, later instances and loads skip probing for the
        /// library.
        /// </summary>
        private static bool s_pdfiumLoaded;

        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        public event PageIndexChangedEventHandler PageIndexChanged;

        private string m_fileName = string.Empty;
        /// <summary>
        /// The last page reported through PageIndexChanged; -1 when nothing is loaded.
        /// </summary>
        private int m_lastPage = -1;

        public PreviewPDFControl()
        {
            // In the designer the native library is not loaded, so the control can be placed
            // without pdfium present. Elsewhere a missing library throws from the constructor.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                EnsurePdfiumLoaded();
            }
            InitializeViewer();
        }

        public string FileName
        {
            get
            {
                return m_fileName;
            }
            set
            {
                m_fileName = value;
                LoadPdf(value);
            }
        }

        public int FocusedIndex
        {
            get
            {
                // Reads 0 when there is no viewer or renderer.
                return m_viewer?.Renderer?.Page ?? 0;
            }
            set
            {
                if (m_viewer?.Renderer == null || m_document == null || m_document.PageCount <= 0) return;

                // Out-of-range values are clamped: with 3 pages, 7 becomes 2. Recording m_lastPage
                // means a later scroll on this page does not raise the event again.
                int page = Math.Max(0, Math.Min(value, m_document.PageCount - 1));
                if (m_viewer.Renderer.Page != page)
                {
                    m_viewer.Renderer.Page = page;
                    m_lastPage = page;
                    PageIndexChanged?.Invoke(this, new PageIndexChangedEventArgs(true));
                }
            }
        }

        public int PageCount
        {
            get
            {
                return m_document?.PageCount ?? 0;
            }
        }

        public int Zoom
        {
            get
            {
                if (m_viewer == null) return 100;
                // The renderer's Zoom is a factor, so 1.5 reads as 150.
                return (int)Math.Round(m_viewer.Renderer.Zoom * 100.0);
            }
            set
            {
                if (m_viewer?.Renderer == null) return;
                // The percentage is clamped to 10..800 and then turned into a factor: 150 becomes
                // 1.5, and 5 is raised to 10 and becomes 0.1.
                int zoom = Math.Max(10, Math.Min(value, 800));
                m_viewer.Renderer.Zoom = zoom / 100.0;
            }
        }

        public void Unload()
        {
            m_fileName = null;
            m_lastPage = -1;

            if (m_viewer != null)
            {
                // The viewer's document is cleared before the document is disposed, so the viewer
                // never holds a disposed document.
                m_viewer.Document = null;
            }

            if (m_document != null)
            {
                m_document.Dispose();
                m_document = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unload disposes the open document; the viewer, a child control, is left to
                // base.Dispose.
                Unload();
            }
            base.Dispose(disposing);
        }

        private void InitializeViewer()
        {
            m_viewer = new PdfViewer
            {
                Dock = DockStyle.Fill
            };
            m_viewer.Renderer.Scroll += Renderer_Scroll;
            Controls.Add(m_viewer);
        }

        private void Renderer_Scroll(object sender, ScrollEventArgs e)
        {
            if (m_viewer?.Renderer == null) return;

            int current = m_viewer.Renderer.Page;
            // Scroll events are frequent; the event is raised only when the page actually changes.
            if (current != m_lastPage)
            {
                m_lastPage = current;
                PageIndexChanged?.Invoke(this, new PageIndexChangedEventArgs(true));
            }
        }

        private void LoadPdf(string filePath)
        {
            Unload();
            // Unload first frees the previous document. A blank path leaves the control empty with
            // FileName null.
            if (string.IsNullOrWhiteSpace(filePath)) return;

            try
            {
                // This call also covers instances created in design mode. Any exception it throws
                // here is swallowed by the catch below.
                EnsurePdfiumLoaded();
                m_document = PdfDocument.Load(filePath);
                m_viewer.Document = m_document;
                // Each load starts at the first page, fitted to the height.
                m_viewer.ZoomMode = PdfViewerZoomMode.FitHeight;
                m_viewer.Renderer.Page = 0;
                m_lastPage = 0;
                PageIndexChanged?.Invoke(this, new PageIndexChangedEventArgs(true));
                // The name is restored only after a successful load, because Unload nulled it; on
                // failure it stays null.
                m_fileName = filePath;
            }
            catch
            {
                Unload();
                m_fileName = null;
            }
        }

        private static void EnsurePdfiumLoaded()
        {
            if (s_pdfiumLoaded) return;

            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // IntPtr.Size is 8 only in a 64-bit process, which selects the x64 paths.
            bool is64 = IntPtr.Size == 8;
            // Probe order: the bitness subfolder, then the runtimes native folder, then the base
            // directory itself.
            string[] candidates =
            {
                Path.Combine(baseDir, is64 ? "x64" : "x86", "pdfium.dll"),
                Path.Combine(baseDir, "runtimes", is64 ? "win-x64" : "win-x86", "native", "pdfium.dll"),
                Path.Combine(baseDir, "pdfium.dll")
            };

            foreach (string candidate in candidates)
            {
                if (!File.Exists(candidate))
                {
                    continue;
                }

                // Preload so PdfViewer's P/Invoke resolves against this process path instead of generic app dir assumptions.
                IntPtr module = LoadLibrary(candidate);
                if (module != IntPtr.Zero)
                {
                    s_pdfiumLoaded = true;
                    return;
                }

                // A file that exists but fails to load throws with the Win32 error at once, and
                // later candidates are not tried.
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to load native Pdfium from '" + candidate + "'.");
            }

            // Reached only when none of the three candidate files exists.
            throw new FileNotFoundException("No native pdfium.dll found. Expected in output under x86/x64 or runtimes folders.");
        }
    }
}
