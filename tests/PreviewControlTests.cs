/*
 * Tests each preview control on its own by setting FileName and then checking the child controls,
 * page count, zoom, events or alert that result. Inputs come from TestFiles: Temp writes a
 * throwaway text file with a chosen extension, Data points at fixtures beside the test assembly,
 * and Find returns the first child of a type, looking at direct children before recursing. Several
 * tests give a file the right extension but the wrong content and expect the control to clear
 * FileName and PageCount.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraMap;
using ECMCommander.Interfaces;
using ECMCommander.UI.Preview;
using Xunit;

namespace Tests
{
    public class PreviewControlTests
    {
        [Fact]
        public void TextControlShowsTheFile()
        {
            // The CRLF pair checks that the text, line break included, reaches the TextBox
            // unchanged.
            string path = TestFiles.Temp(".txt", "first line\r\nsecond line");
            PreviewTextControl control = new PreviewTextControl { FileName = path };
            Assert.Equal("first line\r\nsecond line", TestFiles.Find<TextBox>(control).Text);
        }

        [Fact]
        public void ImageControlShowsEachFrameAsAPage()
        {
            PreviewImageControl control = new PreviewImageControl();
            int changes = 0;
            // Counts every PageIndexChanged raise, from loading as well as from the later
            // FocusedIndex set.
            control.PageIndexChanged += (s, e) => changes++;
            control.FileName = TestFiles.Data("pages.tif");
            // pages.tif has three frames, and each becomes one page and one ListView item.
            Assert.Equal(3, control.PageCount);
            Assert.Equal(3, TestFiles.Find<ListView>(control).Items.Count);
            // Index 9 is past the last zero-based index 2, so the control is expected to clamp to
            // 2, and only two raises are expected in total.
            control.FocusedIndex = 9;
            Assert.Equal(2, control.FocusedIndex);
            Assert.Equal(2, changes);
            control.Zoom = 150;
            // Zoom 150 scales a 40x30 page by 1.5, giving 60x45.
            Assert.Equal(new System.Drawing.Size(60, 45), TestFiles.Find<PictureBox>(control).Size);
        }

        [Fact]
        public void ImageControlLeavesAFileItCannotReadEmpty()
        {
            // The .png extension is right but the bytes are not an image, so the control is
            // expected to reset FileName to null and report no pages.
            PreviewImageControl control = new PreviewImageControl { FileName = TestFiles.Temp(".png", "not an image") };
            Assert.Null(control.FileName);
            Assert.Equal(0, control.PageCount);
        }

        [Fact]
        public void PdfControlLoadsPagesAndZooms()
        {
            PreviewPDFControl control = new PreviewPDFControl();
            int changes = 0;
            control.PageIndexChanged += (s, e) => changes++;
            control.FileName = TestFiles.Data("three-pages.pdf");
            Assert.Equal(3, control.PageCount);
            Assert.Equal(0, control.FocusedIndex);
            // Loading alone focuses the first page and raises the event once.
            Assert.Equal(1, changes);

            control.FocusedIndex = 9;
            Assert.Equal(2, control.FocusedIndex);
            Assert.Equal(2, changes);

            // 150 is accepted as given, while 5 is below the floor and is expected to come back as
            // 10.
            control.Zoom = 150;
            Assert.Equal(150, control.Zoom);
            control.Zoom = 5;
            Assert.Equal(10, control.Zoom);
        }

        [Fact]
        public void PdfControlLeavesAFileThatIsNoPdfEmpty()
        {
            PreviewPDFControl control = new PreviewPDFControl { FileName = TestFiles.Temp(".pdf", "not a pdf") };
            Assert.Null(control.FileName);
            Assert.Equal(0, control.PageCount);
        }

        [Fact]
        public void MapControlLoadsGpxAndKmlOnly()
        {
            PreviewMapControl control = new PreviewMapControl();
            // Fetches the layer again on each call, so every assertion sees the data current after
            // the last FileName change; Single fails if the control adds a second vector layer.
            VectorItemsLayer Layer() => TestFiles.Find<MapControl>(control).Layers.OfType<VectorItemsLayer>().Single();
            string gpx = Path.Combine(Path.GetTempPath(), "track.gpx");
            // Neither file exists, so only the extension picks the adapter, and the upper-case KML
            // checks that the match ignores case.
            string kml = Path.Combine(Path.GetTempPath(), "track.KML");

            control.FileName = gpx;
            Assert.IsType<GpxFileDataAdapter>(Layer().Data);
            Assert.Equal(gpx, ((GpxFileDataAdapter)Layer().Data).FileUri.LocalPath);

            control.FileName = kml;
            FileDataAdapterBase data = Layer().Data;
            Assert.IsType<KmlFileDataAdapter>(data);
            Assert.Equal(kml, data.FileUri.LocalPath);

            // Neither a .txt name nor an empty one may replace the adapter, so the same KML
            // adapter instance must still be in place.
            control.FileName = Path.Combine(Path.GetTempPath(), "notes.txt");
            control.FileName = "";
            Assert.Same(data, Layer().Data);
        }

        [Fact]
        public void VideoControlWithoutVlcMakesNoPlayer()
        {
            string path = TestFiles.Temp(".mp4", "no video");
            // Points VLCLIBPATH at a random, non-existent directory, so no VLC library can be
            // found. The variable is process-wide and stays set after this test.
            Environment.SetEnvironmentVariable("VLCLIBPATH", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            PreviewVideoControl control = new PreviewVideoControl { FileName = path };
            // With no player, no child control is created, but the name is kept until Unload sets
            // it to null.
            Assert.Empty(control.Controls);
            Assert.Equal(path, control.FileName);
            control.Unload();
            Assert.Null(control.FileName);
        }

        [Fact]
        public void WebControlNavigatesToTheFile()
        {
            PreviewWebControl control = new PreviewWebControl { FileName = @"C:\pages\index.html" };
            // The Windows path is expected to become a file URI with forward slashes.
            Assert.Equal(new Uri("file:///C:/pages/index.html"), TestFiles.Find<WebView2CompatBrowser>(control).Source);
        }

        [Fact]
        public void AnyControlNamesTheFileAndAlertsWhenItCannotBeOpened()
        {
            string path = TestFiles.Temp(".xyz", "no program opens this");
            PreviewAnyControl control = new PreviewAnyControl { FileName = path };
            Assert.Contains(control.Controls.OfType<LabelControl>(), l => l.Text == path);

            string alert = null;
            // Clicking the button shows a modal box that blocks PerformClick. The WinForms timer
            // still ticks inside that modal loop, records the caption and child texts of the last
            // open form, and closes it so the click can return. Without it the test would hang; a
            // tick with no form open simply waits for the next one.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().LastOrDefault();
                if (box == null) return;
                timer.Stop();
                alert = box.Text + ": " + string.Join(" ", box.Controls.Cast<Control>().Select(c => c.Text));
                box.Close();
            };
            timer.Start();
            control.Controls.OfType<SimpleButton>().Single().PerformClick();
            timer.Dispose();
            // The alert string begins with the box caption, so the caption itself must start with
            // PROBLEM.
            Assert.StartsWith("PROBLEM", alert);
        }

        [Fact]
        public void SummaryControlKeepsTheObjectIdOnUnload()
        {
            // Unload is expected to clear FileName to an empty string, not null as the video
            // control does, while ObjectID 42 stays.
            PreviewSummaryControl control = new PreviewSummaryControl { FileName = "a.doc", ObjectID = 42 };
            control.Unload();
            Assert.Equal("", control.FileName);
            Assert.Equal(42, control.ObjectID);
        }
    }
}
