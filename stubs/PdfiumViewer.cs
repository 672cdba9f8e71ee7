// Stand-in for PdfiumViewer, with only what PreviewPDFControl calls. The work is pdfium's, through
// P/Invoke on pdfium.dll (on Linux the build puts the served libpdfium.so there under that name).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PdfiumViewer
{
    internal static class NativeMethods
    {
        private const string Lib = "pdfium.dll";

        [DllImport(Lib)] public static extern void FPDF_InitLibrary();
        [DllImport(Lib)] public static extern IntPtr FPDF_LoadDocument(string path, string password);
        [DllImport(Lib)] public static extern void FPDF_CloseDocument(IntPtr document);
        [DllImport(Lib)] public static extern int FPDF_GetPageCount(IntPtr document);
        [DllImport(Lib)] public static extern int FPDF_GetPageSizeByIndex(IntPtr document, int index, out double width, out double height);
        [DllImport(Lib)] public static extern IntPtr FPDF_LoadPage(IntPtr document, int index);
        [DllImport(Lib)] public static extern void FPDF_ClosePage(IntPtr page);
        [DllImport(Lib)] public static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr scan0, int stride);
        [DllImport(Lib)] public static extern int FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, uint color);
        [DllImport(Lib)] public static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int x, int y, int width, int height, int rotate, int flags);
        [DllImport(Lib)] public static extern void FPDFBitmap_Destroy(IntPtr bitmap);
    }

    public class PdfDocument : IDisposable
    {
        private static bool s_initialized;

        private PdfDocument(IntPtr handle) { Handle = handle; }

        internal IntPtr Handle { get; private set; }

        public int PageCount { get { return NativeMethods.FPDF_GetPageCount(Handle); } }

        /// <summary>
        /// Throws when pdfium cannot open the file.
        /// </summary>
        public static PdfDocument Load(string path)
        {
            if (!s_initialized)
            {
                NativeMethods.FPDF_InitLibrary();
                s_initialized = true;
            }
            IntPtr handle = NativeMethods.FPDF_LoadDocument(path, null);
            if (handle == IntPtr.Zero) throw new IOException("pdfium cannot open '" + path + "'.");
            return new PdfDocument(handle);
        }

        internal SizeF PageSize(int page)
        {
            NativeMethods.FPDF_GetPageSizeByIndex(Handle, page, out double width, out double height);
            return new SizeF((float)width, (float)height);
        }

        public void Dispose()
        {
            if (Handle == IntPtr.Zero) return;
            NativeMethods.FPDF_CloseDocument(Handle);
            Handle = IntPtr.Zero;
        }
    }

    /// <summary>
    /// PdfiumViewer also defines FitWidth and FitBest; this stub has only FitHeight.
    /// </summary>
    public enum PdfViewerZoomMode { FitHeight }

    public class PdfViewer : Control
    {
        private PdfViewerZoomMode m_zoomMode;

        public PdfViewer()
        {
            Renderer = new PdfRenderer { Dock = DockStyle.Fill };
            Controls.Add(Renderer);
        }

        public PdfRenderer Renderer { get; }

        public PdfDocument Document
        {
            get { return Renderer.Document; }
            set { Renderer.Document = value; }
        }

        /// <summary>
        /// FitHeight sets the zoom so that the page's height fills the renderer.
        /// </summary>
        public PdfViewerZoomMode ZoomMode
        {
            get { return m_zoomMode; }
            set
            {
                m_zoomMode = value;
                // The zoom is computed once, from the renderer's size at assignment. PdfiumViewer
                // keeps applying the zoom mode as the control is resized.
                if (Document != null && Document.PageCount > 0)
                    Renderer.Zoom = Renderer.ClientSize.Height / Document.PageSize(Renderer.Page).Height;
            }
        }
    }

    /// <summary>
    /// Draws the current page at Zoom (1.0: one pixel a point), scrolling when it is larger.
    /// </summary>
    public class PdfRenderer : ScrollableControl
    {
        private PdfDocument m_document;
        private int m_page;
        private double m_zoom = 1.0;
        private Bitmap m_image;

        public PdfRenderer()
        {
            AutoScroll = true;
            DoubleBuffered = true;
            BackColor = Color.Gray;
        }

        internal PdfDocument Document
        {
            get { return m_document; }
            set { m_document = value; m_page = 0; Reset(); }
        }

        /// <summary>
        /// The stub draws only this one page; PdfiumViewer's renderer lays all pages out in a
        /// single scrolling column.
        /// </summary>
        public int Page
        {
            get { return m_page; }
            set { m_page = value; Reset(); }
        }

        public double Zoom
        {
            get { return m_zoom; }
            set { m_zoom = value; Reset(); }
        }

        private void Reset()
        {
            m_image?.Dispose();
            m_image = null;
            AutoScrollMinSize = m_document == null ? Size.Empty : ImageSize();
            Invalidate();
        }

        private Size ImageSize()
        {
            SizeF page = m_document.PageSize(m_page);
            return new Size(Math.Max(1, (int)(page.Width * m_zoom)), Math.Max(1, (int)(page.Height * m_zoom)));
        }

        private Bitmap Render()
        {
            Size size = ImageSize();
            Bitmap image = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            BitmapData data = image.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.ReadWrite, image.PixelFormat);
            IntPtr bitmap = NativeMethods.FPDFBitmap_CreateEx(size.Width, size.Height, 4, data.Scan0, data.Stride);
            IntPtr page = NativeMethods.FPDF_LoadPage(m_document.Handle, m_page);
            NativeMethods.FPDFBitmap_FillRect(bitmap, 0, 0, size.Width, size.Height, 0xFFFFFFFF);
            NativeMethods.FPDF_RenderPageBitmap(bitmap, page, 0, 0, size.Width, size.Height, 0, 1);
            NativeMethods.FPDF_ClosePage(page);
            NativeMethods.FPDFBitmap_Destroy(bitmap);
            image.UnlockBits(data);
            return image;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_document == null || m_document.Handle == IntPtr.Zero || m_page >= m_document.PageCount) return;
            if (m_image == null) m_image = Render();
            e.Graphics.DrawImage(m_image, AutoScrollPosition.X, AutoScrollPosition.Y, m_image.Width, m_image.Height);
        }
    }
}
