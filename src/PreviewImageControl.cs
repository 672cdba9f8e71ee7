/*
 * Shows raster images page by page, one page per frame, so multi-frame files can be paged like
 * documents. Loading copies every frame into its own bitmap in m_pages, with a matching thumbnail
 * in m_thumbnails, the ImageList and the ListView. All four are kept in the same order, so one
 * index addresses them all. Init builds the child controls lazily on the first load of an existing
 * file. FocusedIndex is the single entry point for page changes: it clamps the index, shows the
 * page, syncs the thumbnail selection and raises PageIndexChanged.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.UI.Preview
{
    public class PreviewImageControl : UserControl, IPreviewControl, IPageablePreviewControl, IZoomablePreviewControl, IRotatablePreviewControl, IAnnotablePreviewControl
    {
        /// <summary>
        /// The child controls stay null until Init runs, which is why several methods check them
        /// before use.
        /// </summary>
        private SplitterControl m_splitterControl;
        private ListView m_thumbnailView;
        private ImageList m_thumbnailImageList;
        private Panel m_imagePanel;
        private PictureBox m_pictureBox;

        public event PageIndexChangedEventHandler PageIndexChanged;

        private string m_fileName = string.Empty;
        /// <summary>
        /// Full-size page bitmaps owned by this control and disposed in ClearImages; m_thumbnails
        /// below is disposed in ClearThumbnails.
        /// </summary>
        private readonly List<Image> m_pages = new List<Image>();
        private readonly List<Image> m_thumbnails = new List<Image>();
        /// <summary>
        /// -1 means no page is focused; the FocusedIndex getter reports that state as 0.
        /// </summary>
        private int m_focusedIndex = -1;
        /// <summary>
        /// Zoom in percent; at 100 a page is shown at its pixel size.
        /// </summary>
        private int m_zoom = 100;
        /// <summary>
        /// The values behind NoteItems and ObjectGUID are only stored; nothing in this class reads
        /// them.
        /// </summary>
        private ELONoteCollection m_noteItems = null;
        private string m_objectGuid = null;
        /// <summary>
        /// Remembered so that visibility set before Init is applied once the splitter and list
        /// exist.
        /// </summary>
        private bool m_showThumbnails = true;
        private System.ComponentModel.IContainer components = null;

        public PreviewImageControl()
        {
            // This builds no controls; they come from Init on the first load.
            InitializeComponent();
        }

        public void Init()
        {
            // The picture box serves as the marker that Init has already run, so the controls are
            // built only once.
            if (m_pictureBox != null) return;

            // Thumbnails are 128x128 at 32-bit color, and CreateThumbnail fits each page into this
            // size.
            m_thumbnailImageList = new ImageList()
            {
                ColorDepth = ColorDepth.Depth32Bit,
                ImageSize = new Size(128, 128)
            };

            m_thumbnailView = new ListView()
            {
                Dock = DockStyle.Left,
                Width = 210,
                MultiSelect = false,
                HideSelection = false,
                View = View.LargeIcon,
                LargeImageList = m_thumbnailImageList
            };
            m_thumbnailView.SelectedIndexChanged += ThumbnailView_SelectedIndexChanged;

            m_splitterControl = new SplitterControl()
            {
                Dock = DockStyle.Left,
            };

            m_imagePanel = new Panel()
            {
                Dock = DockStyle.Fill,
                AutoScroll = true
            };

            m_pictureBox = new PictureBox()
            {
                Location = new Point(0, 0),
                SizeMode = PictureBoxSizeMode.StretchImage
            };
            m_imagePanel.Controls.Add(m_pictureBox);

            // Add order matters for docking. The fill panel is added first, so it takes the space
            // left after the list and the splitter. The list is added last, so it sits at the far
            // left with the splitter to its right.
            Controls.Add(m_imagePanel);
            Controls.Add(m_splitterControl);
            Controls.Add(m_thumbnailView);

            // Reapplies the stored flag now that the splitter and list exist.
            ShowThumbnails = m_showThumbnails;
        }

        private void ThumbnailView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A click that clears the selection leaves the current page as it is.
            if (m_thumbnailView.SelectedIndices.Count == 0) return;

            int sel = m_thumbnailView.SelectedIndices[0];
            // This guard breaks the loop with ShowCurrentPage. That method clears the selection
            // and then selects the focused thumbnail again, so this handler runs once with no
            // selection and once with the index that is already focused.
            if (sel != m_focusedIndex)
            {
                FocusedIndex = sel;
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
                m_fileName = value;
                // Every assignment reloads, disposing the previous pages first.
                LoadImageFile(value);
            }
        }

        public int FocusedIndex
        {
            get
            {
                // Callers see page 0 even when nothing is loaded; PageCount 0 tells the two cases
                // apart.
                return m_focusedIndex < 0 ? 0 : m_focusedIndex;
            }
            set
            {
                if (m_pages.Count == 0)
                {
                    m_focusedIndex = -1;
                    return;
                }

                // Out-of-range values are clamped: with 5 pages, 9 becomes 4 and -3 becomes 0.
                int index = Math.Max(0, Math.Min(value, m_pages.Count - 1));
                // No event is raised when the page does not change.
                if (index == m_focusedIndex) return;

                m_focusedIndex = index;
                ShowCurrentPage();
                PageIndexChanged?.Invoke(this, new PageIndexChangedEventArgs(true));
            }
        }

        public int PageCount
        {
            get
            {
                return m_pages.Count;
            }
        }

        public int Zoom
        {
            get
            {
                return m_zoom;
            }
            set
            {
                // Clamped to 10..800, so 1000 becomes 800; the picture box is resized at once.
                m_zoom = Math.Max(10, Math.Min(value, 800));
                ApplyZoom();
            }
        }

        [DefaultValue(true)]
        [Browsable(true)]
        public bool ShowThumbnails
        {
            get
            {
                return m_showThumbnails;
            }
            set
            {
                // Stored even before Init, which reapplies it to the controls.
                m_showThumbnails = value;
                if (m_splitterControl != null)
                {
                    m_splitterControl.Visible = value;
                }
                if (m_thumbnailView != null)
                {
                    m_thumbnailView.Visible = value;
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ELONoteCollection NoteItems
        {
            get
            {
                return m_noteItems;
            }
            set
            {
                m_noteItems = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string ObjectGUID
        {
            get
            {
                return m_objectGuid;
            }
            set
            {
                m_objectGuid = value;
            }
        }

        public void Rotate(float angle)
        {
            if (m_focusedIndex < 0 || m_focusedIndex >= m_pages.Count) return;

            // Only the sign counts. Any negative angle turns the page 90 degrees counterclockwise,
            // and any other value, including 0 or 180, turns it 90 degrees clockwise.
            RotateFlipType flipType = angle < 0 ? RotateFlipType.Rotate270FlipNone : RotateFlipType.Rotate90FlipNone;
            // RotateFlip changes the page bitmap in place, so the rotation stays with that page
            // until the file is reloaded.
            m_pages[m_focusedIndex].RotateFlip(flipType);
            ReplaceThumbnail(m_focusedIndex, m_pages[m_focusedIndex]);
            ShowCurrentPage();
        }

        public void Unload()
        {
            // Resets to the empty state: the name becomes null, no page is focused and zoom
            // returns to 100.
            m_fileName = null;
            m_focusedIndex = -1;
            m_zoom = 100;
            if (m_pictureBox != null)
            {
                // The picture box drops its reference before ClearImages disposes the page it
                // shows.
                m_pictureBox.Image = null;
                m_pictureBox.Size = Size.Empty;
            }
            ClearImages();
            ClearThumbnails();
        }

        /// <summary>
        /// The four annotation members do nothing in this control.
        /// </summary>
        public void AddTextAnnotation()
        {
            // not supported
        }

        public void AddStickyNoteAnnotation()
        {
            // not supported
        }

        public void AddRedactionAnnotation()
        {
            // not supported
        }

        public void CancelAnnotation()
        {
            // not supported
        }

        private void LoadImageFile(string filePath)
        {
            Unload();
            // Unload nulled the name, so the path is stored again right after.
            m_fileName = filePath;

            // A blank or missing path leaves the control empty with the name kept, and Init is not
            // called.
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath)) return;

            Init();

            try
            {
                // Disposing the source releases the file that Image.FromFile keeps open. The pages
                // survive because each frame is copied into a new Bitmap.
                using (Image image = Image.FromFile(filePath))
                {
                    Guid[] dimensionIDs = image.FrameDimensionsList;
                    // Frames are counted along the first dimension the image reports, falling back
                    // to Page when it reports none.
                    FrameDimension dimension = dimensionIDs.Length > 0
                        ? new FrameDimension(dimensionIDs[0])
                        : FrameDimension.Page;

                    int frameCount = image.GetFrameCount(dimension);
                    // A count of 0 or less still yields one page, the image itself.
                    if (frameCount <= 0) frameCount = 1;

                    for (int index = 0; index < frameCount; index++)
                    {
                        image.SelectActiveFrame(dimension, index);
                        Bitmap pageBitmap = new Bitmap(image);
                        m_pages.Add(pageBitmap);
                        AddThumbnail(pageBitmap, index);
                    }
                }

                if (m_pages.Count > 0)
                {
                    // Unload set the focus to -1, so focusing page 0 always counts as a change: it
                    // shows the page, selects its thumbnail and raises PageIndexChanged.
                    FocusedIndex = 0;
                }
            }
            catch
            {
                // Any decoding failure discards partial pages and thumbnails, and FileName then
                // reads null.
                Unload();
            }
        }

        private void ShowCurrentPage()
        {
            if (m_focusedIndex < 0 || m_focusedIndex >= m_pages.Count || m_pictureBox == null) return;

            m_pictureBox.Image = m_pages[m_focusedIndex];
            // The picture box stretches its image, so the size set by ApplyZoom decides the shown
            // scale.
            ApplyZoom();

            if (m_thumbnailView != null && m_focusedIndex < m_thumbnailView.Items.Count)
            {
                m_thumbnailView.SelectedIndices.Clear();
                m_thumbnailView.Items[m_focusedIndex].Selected = true;
                m_thumbnailView.EnsureVisible(m_focusedIndex);
            }
        }

        private void ApplyZoom()
        {
            if (m_pictureBox == null || m_pictureBox.Image == null) return;

            // For example, a 1000x1500 page at zoom 25 gives 250x375. The minimum of 1 keeps tiny
            // images from reaching a zero size.
            int displayWidth = Math.Max(1, (m_pictureBox.Image.Width * m_zoom) / 100);
            int displayHeight = Math.Max(1, (m_pictureBox.Image.Height * m_zoom) / 100);
            m_pictureBox.Size = new Size(displayWidth, displayHeight);
        }

        private void AddThumbnail(Image pageImage, int index)
        {
            if (m_thumbnailImageList == null || m_thumbnailView == null) return;

            Bitmap thumb = CreateThumbnail(pageImage, m_thumbnailImageList.ImageSize);
            m_thumbnails.Add(thumb);
            m_thumbnailImageList.Images.Add(thumb);

            // The item's image index equals the page index, because thumbnails are appended to an
            // emptied ImageList in page order. Captions count from 1, so index 0 is "Page 1".
            var item = new ListViewItem(string.Format("Page {0}", index + 1), index);
            m_thumbnailView.Items.Add(item);
        }

        private void ReplaceThumbnail(int index, Image pageImage)
        {
            if (index < 0 || index >= m_thumbnailImageList.Images.Count) return;

            Image oldThumb = m_thumbnails[index];
            Bitmap newThumb = CreateThumbnail(pageImage, m_thumbnailImageList.ImageSize);

            m_thumbnails[index] = newThumb;
            // The old thumbnail is disposed only after both the list and the ImageList slot point
            // to the new one.
            m_thumbnailImageList.Images[index] = newThumb;
            oldThumb.Dispose();
        }

        private static Bitmap CreateThumbnail(Image source, Size targetSize)
        {
            Bitmap thumb = new Bitmap(targetSize.Width, targetSize.Height);
            using (Graphics graphics = Graphics.FromImage(thumb))
            {
                // The white fill shows in the margins left around a page whose shape differs from
                // the square.
                graphics.Clear(Color.White);
                // The smaller scale factor keeps the aspect ratio. A 1000x500 page gives ratio
                // 0.128, a 128x64 thumbnail, and offsets x=0, y=32 that center it vertically.
                float ratio = Math.Min((float)targetSize.Width / source.Width, (float)targetSize.Height / source.Height);
                int width = Math.Max(1, (int)(source.Width * ratio));
                int height = Math.Max(1, (int)(source.Height * ratio));
                int x = (targetSize.Width - width) / 2;
                int y = (targetSize.Height - height) / 2;
                graphics.DrawImage(source, new Rectangle(x, y, width, height));
            }
            return thumb;
        }

        private void ClearImages()
        {
            foreach (var image in m_pages)
            {
                image.Dispose();
            }
            m_pages.Clear();
        }

        private void ClearThumbnails()
        {
            if (m_thumbnailView != null)
            {
                // The list items and ImageList entries are cleared before the bitmaps are
                // disposed, so neither list refers to a disposed image.
                m_thumbnailView.Items.Clear();
            }
            if (m_thumbnailImageList != null)
            {
                m_thumbnailImageList.Images.Clear();
            }
            foreach (var image in m_thumbnails)
            {
                image.Dispose();
            }
            m_thumbnails.Clear();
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
            if (disposing)
            {
                // Unload frees all page and thumbnail bitmaps. The ImageList is not a child
                // control, so it is disposed here explicitly.
                Unload();
                m_thumbnailImageList?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }
    }
}
