/*
 * Declares the COM interfaces of the shell preview-handler protocol, plus the Win32 MSG struct, so
 * that managed code can host a handler. A handler is given its data through IInitializeWithStream
 * or IInitializeWithFile, receives the host through IObjectWithSite, and is then placed and driven
 * through IPreviewHandler.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using ECMCommander.UI.Preview;

namespace Sysworx.Runtime.InteropServices.MAPI
{
    [ComImport]
    [Guid("8895b1c6-b41f-4c1c-a562-0d564250836f")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPreviewHandler
    {
        /// <summary>
        /// With ComImport and IUnknown-based interfaces, the method order is the vtable order, so
        /// reordering or inserting members calls the wrong native slot.
        /// </summary>
        void SetWindow(IntPtr hwnd, ref RECT rect);
        void SetRect(ref RECT rect);
        void DoPreview();
        void Unload();
        void SetFocus();
    }

    [ComImport]
    [Guid("fec87aaf-35f9-447a-adb7-20234491401a")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPreviewHandlerFrame
    {
        void GetWindowContext(IntPtr pinfo);
        /// <summary>
        /// PreserveSig returns the native HRESULT as a uint instead of turning a failure into an
        /// exception.
        /// </summary>
        [PreserveSig]
        uint TranslateAccelerator(ref MSG pmsg);
    }

    [ComImport]
    [Guid("fc4801a3-2ba9-11cf-a229-00aa003d7352")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectWithSite
    {
        void SetSite([In, MarshalAs(UnmanagedType.IUnknown)] object pUnkSite);
    }

    [ComImport]
    [Guid("b824b49d-22ac-4161-ac8a-9916e8fa3f7f")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInitializeWithStream
    {
        void Initialize(IStream pstream, uint grfMode);
    }

    [ComImport]
    [Guid("b7d14566-0509-4cce-a71f-0a554233bd9b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInitializeWithFile
    {
        void Initialize([MarshalAs(UnmanagedType.LPWStr)] string pszFilePath, uint grfMode);
    }

    /// <summary>
    /// The field order and sizes follow the native MSG; its POINT member is split into pt_x and
    /// pt_y.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MSG
    {
        public IntPtr hwnd;
        public int message;
        public IntPtr wParam;
        public IntPtr lParam;
        public int time;
        public int pt_x;
        public int pt_y;
    }
}
