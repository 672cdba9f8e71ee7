using System;
using Microsoft.Web.WebView2.WinForms;

namespace ECMCommander.Interfaces
{
    /// <summary>
    /// The WebView2 control with the browser's Navigate(url).
    /// </summary>
    public class WebView2CompatBrowser : WebView2
    {
        public void Navigate(string url)
        {
            Source = new Uri(url);
        }
    }
}
