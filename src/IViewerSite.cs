/*
 * Host that exposes the active preview control and an event raised when it changes.
 */
using System;

namespace ECMCommander.UI.Preview
{
    public interface IViewerSite
    {
        IPreviewControl ActiveViewerControl { get; }

        event EventHandler ActiveViewerControlChanged;
    }
}
