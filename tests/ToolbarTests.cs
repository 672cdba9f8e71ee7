/*
 * Drives ViewerToolbarHandler the way a host would: a Bar on its own BarManager, a stub
 * IViewerSite, and a PreviewImageControl loaded with the three-page TIFF. Each test gets a fresh
 * fixture, built in order: the handler is created, the file is loaded, the image is activated, and
 * ResetPageSpin runs last against three pages. Helpers find items by button caption, by item name,
 * or as the one hosted SpinEdit. The tests check zoom limits, rotation, syncing between spinner
 * and page, button events and visibility groups.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ECMCommander.UI.Preview;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The toolbar as a host joins it: a bar, a site and a PreviewImageControl on a 3-page TIFF.
    /// </summary>
    public class ToolbarTests : IDisposable
    {
        /// <summary>
        /// Activate sets the active control and then raises the change event, standing in for a
        /// host that switches viewers.
        /// </summary>
        private class Site : IViewerSite
        {
            public IPreviewControl ActiveViewerControl { get; private set; }
            public event EventHandler ActiveViewerControlChanged;

            public void Activate(IPreviewControl control)
            {
                ActiveViewerControl = control;
                ActiveViewerControlChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A non-image control that records each annotation call by name, so tests can see which
        /// methods the toolbar reached.
        /// </summary>
        private class AnnotableControl : Control, IPreviewControl, IAnnotablePreviewControl
        {
            public readonly List<string> Calls = new List<string>();
            public string FileName { get; set; }
            public void Unload() { }
            public void AddTextAnnotation() { Calls.Add("text"); }
            public void AddRedactionAnnotation() { Calls.Add("redaction"); }
            public void AddStickyNoteAnnotation() { Calls.Add("stickynote"); }
            public void CancelAnnotation() { Calls.Add("cancel"); }
        }

        /// <summary>
        /// The Bar gets its own new BarManager, and Dispose disposes only the bar and the image.
        /// </summary>
        private readonly Bar m_bar = new Bar(new BarManager());
        private readonly Site m_site = new Site();
        private readonly ViewerToolbarHandler m_handler;
        private readonly PreviewImageControl m_image = new PreviewImageControl();

        public ToolbarTests()
        {
            m_handler = new ViewerToolbarHandler(m_bar, m_site, true);
            m_image.FileName = TestFiles.Data("pages.tif");
            m_site.Activate(m_image);
            m_handler.ResetPageSpin();
        }

        public void Dispose()
        {
            m_image.Dispose();
            m_bar.Dispose();
        }

        private SpinEdit Spinner
        {
            // Single fails unless the bar hosts exactly one SpinEdit.
            get { return m_bar.Items.OfType<ToolStripControlHost>().Select(h => h.Control).OfType<SpinEdit>().Single(); }
        }

        private BarItem Item(string name)
        {
            // Looks the item up by its Name through the bar's links; a missing or duplicate name
            // makes Single throw.
            return m_bar.ItemLinks.Cast<BarItemLink>().Select(l => l.Item).Single(i => i.Name == name);
        }

        private void Click(string caption)
        {
            // Buttons are found by caption, so the German rotate captions must match exactly.
            m_bar.Items.OfType<ToolStripButton>().Single(b => b.Text == caption).PerformClick();
        }

        [Fact]
        public void ZoomStepsBy25WithinTheRange()
        {
            // Five clicks of 25 must end at 200, so the upper bound is expected to hold the zoom
            // there rather than step past it.
            for (int i = 0; i < 5; i++) Click("Zoom in");
            Assert.Equal(200, m_image.Zoom);
            m_image.Zoom = 40;
            // 40 minus 25 is 15, below the floor, so the zoom is expected to stop at 25.
            Click("Zoom out");
            Assert.Equal(25, m_image.Zoom);
        }

        [Fact]
        public void RotateTurnsTheFocusedPage()
        {
            PictureBox picture = TestFiles.Find<PictureBox>(m_image);
            // The first page is 40x30 with a white 10x10 block at its top left. Turning right
            // gives 30x40 with the block at the top right, pixel (29, 0). Two turns left are a net
            // single left turn from the original, which puts the block at the bottom left, pixel
            // (0, 39). Image is read again because each turn replaces it.
            Click("90° nach rechts");
            Bitmap page = (Bitmap)picture.Image;
            Assert.Equal(new Size(30, 40), page.Size);
            Assert.Equal(Color.White.ToArgb(), page.GetPixel(29, 0).ToArgb());
            Click("90° nach links");
            Click("90° nach links");
            page = (Bitmap)picture.Image;
            Assert.Equal(Color.White.ToArgb(), page.GetPixel(0, 39).ToArgb());
        }

        [Fact]
        public void ResetPageSpinSetsTheRangeAndCaption()
        {
            // The spinner is one-based, 1 to 3, while the focused index 0 shows as 1.
            Assert.Equal(1m, Spinner.Properties.MinValue);
            Assert.Equal(3m, Spinner.Properties.MaxValue);
            Assert.Equal("von 3", Item("lblPageOf").Caption);
            Assert.Equal(1, ((BarEditItem)Item("txtPageIndex")).EditValue);
        }

        [Fact]
        public void SpinningUpPastTheLastPageStaysOnIt()
        {
            // Three ups from 1 go 2, 3, 3. Spinner value 3 maps to zero-based index 2, and one
            // down goes back to index 1.
            for (int i = 0; i < 3; i++) Spinner.UpButton();
            Assert.Equal(2, m_image.FocusedIndex);
            Assert.Equal(3m, Spinner.Value);
            Spinner.DownButton();
            Assert.Equal(1, m_image.FocusedIndex);
        }

        [Fact]
        public void SpinnerAndPageFollowEachOther()
        {
            // Typed text must move the page, and a page change must move the spinner, always
            // offset by one.
            Spinner.Text = "3";
            Assert.Equal(3m, Spinner.Value);
            Assert.Equal(2, m_image.FocusedIndex);

            m_image.FocusedIndex = 1;
            Assert.Equal(2m, Spinner.Value);
        }

        [Fact]
        public void PageChangesOfAnInactiveControlAreIgnored()
        {
            // Once another control is active, page changes of the image must not reach the
            // spinner, which stays at 1.
            m_site.Activate(new AnnotableControl());
            m_image.FocusedIndex = 2;
            Assert.Equal(1m, Spinner.Value);
        }

        [Fact]
        public void ButtonClickedIsRaisedForEveryButton()
        {
            List<string> clicked = new List<string>();
            m_handler.ButtonClicked += (s, e) => clicked.Add(e.Item.Name);
            // Clicks follow bar.Items order and are compared with the item-link order, so both
            // orders must match across all 11 buttons.
            foreach (ToolStripButton button in m_bar.Items.OfType<ToolStripButton>()) button.PerformClick();
            string[] buttons = m_bar.ItemLinks.Cast<BarItemLink>().Select(l => l.Item).OfType<BarButtonItem>().Select(i => i.Name).ToArray();
            Assert.Equal(11, buttons.Length);
            Assert.Equal(buttons, clicked);
        }

        [Fact]
        public void AnnotationButtonsReachTheActiveControl()
        {
            AnnotableControl control = new AnnotableControl();
            m_site.Activate(control);
            Click("Text");
            Click("Sticky note");
            Click("Redaction");
            // Calls are expected in click order, each caption mapping to one method; no cancel is
            // expected.
            Assert.Equal(new[] { "text", "stickynote", "redaction" }, control.Calls);
        }

        [Fact]
        public void CommandsAreHiddenAndShown()
        {
            string[] viewer = { "btnRotateLeft", "btnRotateRight", "btnZoomIn", "btnZoomOut", "txtPageIndex", "lblPageOf" };
            string[] annot = { "btnAnnotText", "btnAnnotStickyNote", "btnAnnotRedaction" };
            // Viewer and annotation groups toggle on their own between Never and Always, and
            // btnPrint stays visible in either case.
            m_handler.EnableViewerCommands(false);
            m_handler.EnableAnnotCommands(true);
            Assert.All(viewer, n => Assert.Equal(BarItemVisibility.Never, Item(n).Visibility));
            Assert.All(annot, n => Assert.Equal(BarItemVisibility.Always, Item(n).Visibility));
            Assert.Equal(BarItemVisibility.Always, Item("btnPrint").Visibility);
            m_handler.EnableViewerCommands(true);
            m_handler.EnableAnnotCommands(false);
            Assert.All(viewer, n => Assert.Equal(BarItemVisibility.Always, Item(n).Visibility));
            Assert.All(annot, n => Assert.Equal(BarItemVisibility.Never, Item(n).Visibility));
        }
    }
}
