/*
 * Wraps Acrobat's COM automation objects so a PDF can be opened, its pages counted, and a page
 * rendered to an image. OpenPDFDocument creates an AcroExch.PDDoc and keeps it in _Document, the
 * state that PageCount, DrawToBitmap and CloseDocument all depend on. DrawToBitmap acquires a
 * page, sizes an AcroExch.Rect from the page size, has Acrobat copy that region to the clipboard,
 * and reads the picture back. A document must be opened, through the file-name constructor or
 * OpenPDFDocument, before PageCount or DrawToBitmap is used. Dispose and CloseDocument both
 * release the document.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

/////////////////////////////////////////////////////////////////
/// Summary:    This class wraps the Acrobat PDF services to allow
///             us to access the contents of PDF documents
///             programmatically
/////////////////////////////////////////////////////////////////
public class AcrobatServices : IDisposable
{
    /// <summary>
    /// Holds the single open document; OpenPDFDocument closes it before opening the next one, and
    /// CloseDocument sets it back to null.
    /// </summary>
    private CAcroPDDoc _Document = null;
    /// <summary>
    /// Last page acquired by DrawToBitmap; it is replaced on each call and is not released by
    /// CloseDocument.
    /// </summary>
    private CAcroPDPage _CurrentPage = null;
    /// <summary>
    /// Zero-based index of the page last passed to DrawToBitmap, reported through PageNumber.
    /// </summary>
    private int _pageNumber = 0;
    /// <summary>
    /// Path of the last document that opened successfully; CloseDocument does not reset it.
    /// </summary>
    private string _currentFileName = string.Empty;

    #region Imported Interfaces
    /////////////////////////////////////////////////////////////
    /// The imports from Acrobat used by this class and the
    /// definition of any of their constants
    ///
    /////////////////////////////////////////////////////////////

    #region Acrobat Interfaces
    #region CAcroPDDoc
    [Guid("9B4CD3E7-4981-101B-9CA8-9240CE2738AE")]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    private interface CAcroPDDoc
    {
        /// <summary>
        /// These interfaces are IDispatch-only, so each call is routed by its DispId, and those
        /// numbers must match Acrobat's type library. The method names do not affect which Acrobat
        /// method runs.
        /// </summary>
        [PreserveSig]
        [DispId(1)]
        int Open([MarshalAs(UnmanagedType.BStr)] string szFullPath);

        [PreserveSig]
        [DispId(2)]
        int Close();

        [PreserveSig]
        [DispId(3)]
        int InsertPages(int nInsertPageAfter, [MarshalAs(UnmanagedType.IDispatch)] object iPDDocSource, int nStartPage, int nNumPages, int bBookmarks);

        [PreserveSig]
        [DispId(4)]
        int ReplacePages(int nStartPage, [MarshalAs(UnmanagedType.IDispatch)] object iPDDocSource, int nStartSourcePage, int nNumPages, int bMergeTextAnnotations);

        [PreserveSig]
        [DispId(5)]
        int DeletePages(int nStartPage, int nEndPage);

        /// <summary>
        /// Read by the PageCount property, which bounds the page index that DrawToBitmap accepts.
        /// </summary>
        [PreserveSig]
        [DispId(6)]
        int GetNumPages();

        [PreserveSig]
        [DispId(7)]
        int Create();

        [PreserveSig]
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetInfo([MarshalAs(UnmanagedType.BStr)] string szInfoKey);

        [PreserveSig]
        [DispId(9)]
        int SetInfo([MarshalAs(UnmanagedType.BStr)] string szInfoKey, [MarshalAs(UnmanagedType.BStr)] string szBuffer);

        [PreserveSig]
        [DispId(10)]
        int DeleteThumbs(int nStartPage, int nEndPage);

        [PreserveSig]
        [DispId(11)]
        int MovePage(int nMoveAfterThisPage, int nPageToMove);

        [PreserveSig]
        [DispId(12)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFileName();

        [PreserveSig]
        [DispId(13)]
        int GetPageMode();

        [PreserveSig]
        [DispId(14)]
        int SetPageMode(int nPageMode);

        [PreserveSig]
        [DispId(15)]
        int CreateThumbs(int nFirstPage, int nLastPage);

        [PreserveSig]
        [DispId(0x10)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateTextSelect(int nPage, [MarshalAs(UnmanagedType.IDispatch)] object iAcroRect);

        /// <summary>
        /// Returns a page object that DrawToBitmap casts to CAcroPDPage.
        /// </summary>
        [PreserveSig]
        [DispId(0x11)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object AcquirePage(int nPage);

        [PreserveSig]
        [DispId(0x12)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetInstanceID();

        [PreserveSig]
        [DispId(0x13)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetPermanentID();

        [PreserveSig]
        [DispId(20)]
        int GetFlags();

        [PreserveSig]
        [DispId(0x15)]
        int SetFlags(int nFlags);

        [PreserveSig]
        [DispId(0x16)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object OpenAVDoc([MarshalAs(UnmanagedType.BStr)] string szTempTitle);

        [PreserveSig]
        [DispId(0x17)]
        int Save(short nType, [MarshalAs(UnmanagedType.BStr)] string szFullPath);

        [PreserveSig]
        [DispId(0x18)]
        int ClearFlags(int nFlags);

        [PreserveSig]
        [DispId(0x19)]
        int SetOpenInfo(int pgNum, short viewMode, [MarshalAs(UnmanagedType.BStr)] string magnification);

        [PreserveSig]
        [DispId(0x1a)]
        int CropPages(int nStartPage, int nEndPage, short nOddOrEvenPagesOnly, [MarshalAs(UnmanagedType.IDispatch)] object iAcroRect);
        [PreserveSig]
        [DispId(0x1b)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetJSObject();
    }
    #endregion

    #region CAcroPDPage
    /// <summary>
    /// Page interface; DrawToBitmap uses only GetSize and CopyToClipboard from it.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("9B4CD3EA-4981-101B-9CA8-9240CE2738AE")]
    [ComImport]
    private interface CAcroPDPage
    {
        /// <summary>
        /// DrawToBitmap casts the result to CAcroPoint and reads x as the page width and y as the
        /// page height.
        /// </summary>
        [PreserveSig]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetSize();

        [PreserveSig]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetAnnot(int nIndex);

        [PreserveSig]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object AddNewAnnot(int nIndexAddAfter, [MarshalAs(UnmanagedType.BStr)] string szSubType, [MarshalAs(UnmanagedType.IDispatch)] object rect);

        [PreserveSig]
        [DispId(4)]
        int AddAnnot(int nIndexAddAfter, [MarshalAs(UnmanagedType.IDispatch)] object i);

        [PreserveSig]
        [DispId(5)]
        int RemoveAnnot(int nIndex);

        [DispId(6)]
        [PreserveSig]
        int GetAnnotIndex([MarshalAs(UnmanagedType.IDispatch)] object i);

        [DispId(7)]
        [PreserveSig]
        int GetNumAnnots();

        [PreserveSig]
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreatePageHilite([MarshalAs(UnmanagedType.IDispatch)] object iAcroHiliteList);

        [PreserveSig]
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateWordHilite([MarshalAs(UnmanagedType.IDispatch)] object iAcroHiliteList);

        [PreserveSig]
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetDoc();

        [PreserveSig]
        [DispId(11)]
        int GetNumber();

        [PreserveSig]
        [DispId(12)]
        int Draw(short nHWND, short nHDC, short nXOrigin, short nYOrigin, short nZoom);

        [PreserveSig]
        [DispId(13)]
        short GetRotate();

        [PreserveSig]
        [DispId(14)]
        int SetRotate(short nRotate);

        [PreserveSig]
        [DispId(15)]
        int DrawEx(int nHWND, int nHDC, [MarshalAs(UnmanagedType.IDispatch)] object updateRect, short nXOrigin, short nYOrigin, short nZoom);

        /// <summary>
        /// Renders the part of the page inside boundRect at the given zoom and places the image on
        /// the system clipboard.
        /// </summary>
        [PreserveSig]
        [DispId(0x10)]
        int CopyToClipboard([MarshalAs(UnmanagedType.IDispatch)] object boundRect, short nXOrigin, short nYOrigin, short nZoom);

        [PreserveSig]
        [DispId(0x11)]
        int CropPage([MarshalAs(UnmanagedType.IDispatch)] object rect);
    }
    #endregion

    #region CAcroPoint
    /// <summary>
    /// Two short coordinates; GetSize returns one to carry a page's width and height.
    /// </summary>
    [Guid("9B4CD3EC-4981-101B-9CA8-9240CE2738AE")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    private interface CAcroPoint
    {
        [DispId(1)]
        short x
        {
            [DispId(1)]
            get;
            [DispId(1)]
            set;
        }

        [DispId(2)]
        short y
        {
            [DispId(2)]
            get;
            [DispId(2)]
            set;
        }
    }
    #endregion

    #region CAcroRect
    /// <summary>
    /// Rectangle built in DrawToBitmap to choose the region of the page that is copied to the
    /// clipboard.
    /// </summary>
    [ComImport]
    [Guid("9B4CD3ED-4981-101B-9CA8-9240CE2738AE")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    private interface CAcroRect
    {
        [DispId(1)]
        short Left
        {
            [DispId(1)]
            get;
            [DispId(1)]
            set;
        }

        [DispId(2)]
        short Top
        {
            [DispId(2)]
            get;
            [DispId(2)]
            set;
        }

        [DispId(3)]
        short right
        {
            [DispId(3)]
            get;
            [DispId(3)]
            set;
        }

        [DispId(4)]
        short bottom
        {
            [DispId(4)]
            get;
            [DispId(4)]
            set;
        }
    }
    #endregion
    #endregion
    #endregion

    /// <summary>
    /// Leaves no document open, so PageCount throws until OpenPDFDocument succeeds.
    /// </summary>
    public AcrobatServices()
    {
    }

    /// <summary>
    /// Any exception from OpenPDFDocument propagates, and in that case no object is constructed.
    /// </summary>
    public AcrobatServices(string fileName)
    {
        OpenPDFDocument(fileName);
    }

    #region Exported Methods
    /// <summary>
    /// Replaces any open document with the one at fileName, and throws if the file is missing or
    /// Acrobat rejects it.
    /// </summary>
    public void OpenPDFDocument(string fileName)
    {
        // The existence check runs before CloseDocument, so a missing path leaves the current
        // document open.
        if (!File.Exists(fileName)) throw new FileNotFoundException();
        CloseDocument();
        // Needs Acrobat registered under the AcroExch.PDDoc ProgID to create the document object.
        _Document = (CAcroPDDoc)Activator.CreateInstance(Type.GetTypeFromProgID("AcroExch.PDDoc"));
        // Open returns zero for a file that exists but is no PDF it can open.
        if (_Document.Open(fileName) == 0)
        {
            // Clearing the field makes PageCount throw and CloseDocument skip Close for the
            // rejected file.
            _Document = null;
            throw new IOException("Acrobat could not open " + fileName);
        }
        // Recorded only after Open succeeds, so FileName never names a file that was rejected.
        _currentFileName = fileName;
    }

    /// <summary>
    /// Passes -1 for both dimensions, and DrawToBitmap's Math.Max then always picks the page's own
    /// size.
    /// </summary>
    public System.Drawing.Image DrawToBitmap(int zoomLevel, int pageNumber, IntPtr handle)
    {
        return DrawToBitmap(-1, -1, zoomLevel, pageNumber, handle);
    }

    /// <summary>
    /// Renders one page to an Image and returns it, going through the clipboard. A width or height
    /// of 0, or any value below the page size, falls back to the page size. Larger values widen the
    /// copied region.
    /// </summary>
    public System.Drawing.Image DrawToBitmap(int width, int height, int zoomLevel, int pageNumber, IntPtr handle)
    {
        // Page indices are zero-based, so a three-page document accepts 0, 1 and 2. PageCount also
        // throws here when no document is open.
        if (pageNumber < 0 || pageNumber >= PageCount) throw new ArgumentOutOfRangeException("Page number");
        _pageNumber = pageNumber;
        // AcquirePage receives the same zero-based index that passed the range check.
        _CurrentPage = (CAcroPDPage)_Document.AcquirePage(_pageNumber);
        if (_CurrentPage == null) throw new ArgumentNullException("Current page");
        CAcroPoint pageSize = (CAcroPoint)_CurrentPage.GetSize();
        CAcroRect selectionRect = (CAcroRect)Activator.CreateInstance(Type.GetTypeFromProgID("AcroExch.Rect"));
        // For a page 612 wide, width -1 gives Math.Max(-1, 612) = 612, width 0 gives 612, and
        // width 800 gives 800. Height follows the same rule with pageSize.y.
        if(width != 0) width = Math.Max(width, pageSize.x); else width = pageSize.x;
        if(height != 0) height = Math.Max(height, pageSize.y); else height = pageSize.y;
        selectionRect.Left = 0;
        selectionRect.Top = 0;
        selectionRect.right = (short)width;
        selectionRect.bottom = (short)height;
        // The zoom level is narrowed to short as CopyToClipboard requires, and the image lands on
        // the system clipboard, replacing whatever it held.
        _CurrentPage.CopyToClipboard(selectionRect, 0, 0, (short)zoomLevel);
        // Clipboard.GetImage reads the picture Acrobat just placed there; Windows Forms clipboard
        // access needs an STA thread.
        return Clipboard.GetImage();
    }

    #endregion

    #region Properties
    public string FileName { get { return _currentFileName; } }
    /// <summary>
    /// Asks Acrobat on every read instead of caching the count, and throws ArgumentNullException
    /// while no document is open.
    /// </summary>
    public int PageCount { get { if (_Document == null) throw new ArgumentNullException("Document"); return _Document.GetNumPages(); } }
    public int PageNumber { get { return _pageNumber; } }
    #endregion

    #region IDisposable Members
    /// <summary>
    /// Only closes the current document and does not release _CurrentPage.
    /// </summary>
    public void Dispose()
    {
        CloseDocument();
    }
    #endregion

    /// <summary>
    /// Can be called repeatedly; once _Document is null, further calls only reassign null.
    /// </summary>
    public void CloseDocument()
    {
        // Close runs only on an open document, after which the reference is dropped.
        if (_Document != null) _Document.Close();
        _Document = null;
    }
}
