/*
 * Wires a DevExpress toolbar to whichever preview control the viewer site reports as active. The
 * constructor can first add the standard buttons and page spinner to the bar. It then hooks click
 * and spin handlers on the button and spin editor items linked to the bar, and follows the site's
 * active-control changes. Each command checks at run time which preview interfaces the active
 * control implements (rotatable, zoomable, pageable, annotatable) and does nothing when one is
 * missing. The spinner shows one-based page numbers while controls use a zero-based FocusedIndex,
 * and the two are kept in step in both directions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;

namespace ECMCommander.UI.Preview
{
    public class ViewerToolbarHandler
    {
        private BarButtonItem m_rotateLeft;
        private BarButtonItem m_rotateRight;
        private BarButtonItem m_zoomIn;
        private BarButtonItem m_zoomOut;
        private RepositoryItemSpinEdit m_pageSpinner;
        private BarEditItem m_pageIndexItem;
        private BarStaticItem m_lblPageOf;
        
        /// <summary>
        /// Raised after each click on a button hooked by hookEvents, following any built-in action.
        /// This lets the owner handle the print, e-mail, save-as and preview-toggle buttons, for
        /// which this class does nothing else.
        /// </summary>
        public event ItemClickEventHandler ButtonClicked;
        
        private Bar m_bar = null;
        private IViewerSite m_site = null;
        private BarButtonItem m_annotRedaction = null;
        private BarButtonItem m_annotText = null;

        private BarButtonItem m_annotStickyNote = null;

        /// <summary>
        /// Order matters: attachItems must add the items before hookEvents walks the bar's links,
        /// or the new buttons and spinner get no handlers. With doAttachItems false, only the bar's
        /// existing items are hooked, and the fields that attachItems assigns stay null.
        /// </summary>
        public ViewerToolbarHandler(Bar bar, IViewerSite site, bool doAttachItems)
        {
            m_bar = bar;
            m_site = site;
            if (doAttachItems)
            {
                attachItems();
            }

            hookEvents();

            hookViewerEvents();            
        }

        /// <summary>
        /// Uses fields that only attachItems assigns, so the handler must have been built with
        /// doAttachItems true. Items are hidden by setting Never, not removed, so their links stay
        /// in place.
        /// </summary>
        public void EnableViewerCommands(bool enable)
        {
            m_rotateLeft.Visibility = enable ? BarItemVisibility.Always : BarItemVisibility.Never;
            m_rotateRight.Visibility = enable ? BarItemVisibility.Always : BarItemVisibility.Never;
            m_zoomIn.Visibility = enable ? BarItemVisibility.Always : BarItemVisibility.Never;
            m_zoomOut.Visibility = enable ? BarItemVisibility.Always : BarItemVisibility.Never;

            m_pageIndexItem.Visibility = enable ? BarItemVisibility.Always : BarItemVisibility.Never;
            m_lblPageOf.Visibility = enable ? BarItemVisibility.Always : BarItemVisibility.Never;
        }

        /// <summary>
        /// Has the same precondition as EnableViewerCommands: the annotation fields exist only
        /// after attachItems.
        /// </summary>
        public void EnableAnnotCommands(bool enable)
        {
            m_annotStickyNote.Visibility = enable ? BarItemVisibility.Always : BarItemVisibility.Never;
            m_annotText.Visibility = enable ? BarItemVisibility.Always : BarItemVisibility.Never;
            m_annotRedaction.Visibility = enable ? BarItemVisibility.Always : BarItemVisibility.Never;
        }

        /// <summary>
        /// Hooks only what is linked to the bar at this moment; items linked later get no handlers.
        /// The spin events are taken from the repository item, so they fire for the editor it
        /// creates.
        /// </summary>
        private void hookEvents()
        {
            foreach (BarItemLink link in m_bar.ItemLinks)
            {
                if (link.Item is BarButtonItem)
                {
                    BarButtonItem item = (BarButtonItem)link.Item;
                    item.ItemClick += new ItemClickEventHandler(bbi_ItemClick);
                }
                else if(link.Item is BarEditItem){
                    BarEditItem item = (BarEditItem)link.Item;

                    if(item.Edit is RepositoryItemSpinEdit){
                        RepositoryItemSpinEdit spin = (RepositoryItemSpinEdit)item.Edit;
                        spin.Spin += new SpinEventHandler(se_Spin);
                        spin.EditValueChanged += new EventHandler(se_EditValueChanged);
                    }                    
                } 
            }

            m_site.ActiveViewerControlChanged += new EventHandler(m_site_ActiveViewerControlChanged);
        }

        /// <summary>
        /// Removing the handler before adding it keeps a control from being subscribed twice when
        /// it becomes active again. Handlers on formerly active controls stay attached, which is
        /// why ctl_PageIndexChanged checks the sender.
        /// </summary>
        private void hookViewerEvents()
        {
            if (m_site.ActiveViewerControl is IPageablePreviewControl)
            {
                IPageablePreviewControl ctl = (IPageablePreviewControl)m_site.ActiveViewerControl;

                ctl.PageIndexChanged -= new PageIndexChangedEventHandler(ctl_PageIndexChanged);
                ctl.PageIndexChanged += new PageIndexChangedEventHandler(ctl_PageIndexChanged);

            }
        }

        void m_site_ActiveViewerControlChanged(object sender, EventArgs e)
        {
            hookViewerEvents();
        }

        /// <summary>
        /// Updates the spinner only for the active control and only for changes flagged IsInternal.
        /// Other page changes are ignored here.
        /// </summary>
        void ctl_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
        {
            if (sender.Equals(m_site.ActiveViewerControl))
            {
                if (e.IsInternal)
                {
                    RefreshPageIndex();
                }
            }
        }

        private void attachItems()
        {
            BarStaticItem ph1 = new BarStaticItem() { Name = "barPH1" };
            BarStaticItem ph2 = new BarStaticItem() { Name = "barPH2" };

            this.m_lblPageOf = new BarStaticItem(){ Name="lblPageOf" };

            this.m_rotateLeft = new BarButtonItem() { Caption = "90° nach links", Name = "btnRotateLeft", Glyph = Resources.rotate_left };
            this.m_rotateRight = new BarButtonItem() { Caption = "90° nach rechts", Name = "btnRotateRight", Glyph = Resources.rotate_right };
            this.m_zoomIn = new BarButtonItem() { Caption = "Zoom in", Name = "btnZoomIn", Glyph = Resources.zoom_in };
            this.m_zoomOut = new BarButtonItem() { Caption = "Zoom out", Name = "btnZoomOut", Glyph = Resources.zoom_out };
            // These buttons have no action in bbi_ItemClick beyond raising ButtonClicked.
            BarButtonItem printButton = new BarButtonItem() { Caption = "Drucken", Name = "btnPrint", Glyph = Resources.printer };
            BarButtonItem emailButton = new BarButtonItem() { Caption = "E-Mail", Name = "btnEmail", Glyph = Resources.email };
            BarButtonItem saveAsButton = new BarButtonItem() { Caption = "Speichern unter", Name = "btnSaveAs", Glyph = Resources.save };
            BarButtonItem togglePreviewButton = new BarButtonItem() { Caption = "Vorschau umschalten", Name = "btnTogglePreview", Glyph = Resources.page_white_acrobat, ButtonStyle=BarButtonStyle.Check };
            this.m_annotText = new BarButtonItem() { Caption = "Text", Name = "btnAnnotText" };
            this.m_annotStickyNote = new BarButtonItem() { Caption = "Sticky note", Name = "btnAnnotStickyNote" };
            this.m_annotRedaction = new BarButtonItem() { Caption = "Redaction", Name = "btnAnnotRedaction" };

            // BeginInit and EndInit batch the spinner settings, and IsFloatValue false keeps the
            // page number whole.
            m_pageSpinner = new RepositoryItemSpinEdit();
            ((System.ComponentModel.ISupportInitialize)(m_pageSpinner)).BeginInit();
            m_pageSpinner.AutoHeight = false;
            m_pageSpinner.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            m_pageSpinner.IsFloatValue = false;
            m_pageSpinner.Mask.EditMask = "N00";
            m_pageSpinner.Name = "repositoryItemSpinEdit1";
            ((System.ComponentModel.ISupportInitialize)(m_pageSpinner)).EndInit();
            m_pageIndexItem = new BarEditItem() { Edit=m_pageSpinner, Name="txtPageIndex" };            

            m_bar.Manager.Items.AddRange(new BarItem[] { ph1,ph2,m_lblPageOf, m_rotateLeft, m_rotateRight, m_zoomIn, m_zoomOut, m_pageIndexItem});
            
            // A second argument of true starts a new group, drawing a separator before that link.
            m_bar.ItemLinks.Add(this.m_rotateLeft);
            m_bar.ItemLinks.Add(this.m_rotateRight);
            m_bar.ItemLinks.Add(this.m_zoomIn, true);
            m_bar.ItemLinks.Add(this.m_zoomOut);
            m_bar.ItemLinks.Add(printButton,true);
            m_bar.ItemLinks.Add(emailButton);
            m_bar.ItemLinks.Add(saveAsButton);
            m_bar.ItemLinks.Add(togglePreviewButton,true);
            // The page spinner link gets a fixed width of 58. UserDefine must flag Width, or the
            // width set here is not used.
            var link = m_bar.ItemLinks.Add(this.m_pageIndexItem);
            link.UserDefine = BarLinkUserDefines.Width;
            link.Width = 58;
            m_bar.ItemLinks.Add(m_lblPageOf);

            m_bar.ItemLinks.Add(this.m_annotText, true);
            m_bar.ItemLinks.Add(this.m_annotStickyNote);
            m_bar.ItemLinks.Add(this.m_annotRedaction);
            
        }

        /// <summary>
        /// The spinner shows one-based pages while FocusedIndex is zero-based, so a value of 3
        /// selects index 2. Skipping the assignment when the two already match stops the round trip
        /// if setting FocusedIndex leads back through RefreshPageIndex to this handler.
        /// </summary>
        void se_EditValueChanged(object sender, EventArgs e)
        {
            if (m_site.ActiveViewerControl is IPageablePreviewControl)
            {
                IPageablePreviewControl ctl = (IPageablePreviewControl)m_site.ActiveViewerControl;

                SpinEdit se = (SpinEdit)sender;

                int num = Convert.ToInt32(se.EditValue) - 1;

                if (num != ctl.FocusedIndex)
                    ctl.FocusedIndex = num;
            }
        }

        /// <summary>
        /// Replaces the editor's own stepping: the value moves by one and is clamped to MinValue
        /// through MaxValue. With a maximum of 5, spinning up from 5 stays at 5. Setting EditValue
        /// can also raise EditValueChanged, and the later index check then finds nothing left to
        /// change.
        /// </summary>
        void se_Spin(object sender, SpinEventArgs e)
        {
            if (m_site.ActiveViewerControl is IPageablePreviewControl)
            {
                IPageablePreviewControl ctl = (IPageablePreviewControl)m_site.ActiveViewerControl;

                SpinEdit se = (SpinEdit)sender;
                int num = Convert.ToInt32(se.EditValue);
                if (e.IsSpinUp)
                    num++;
                else
                    num--;

                if (num < Convert.ToDecimal(se.Properties.MinValue))
                    num = Convert.ToInt32(se.Properties.MinValue);
                else if (num > Convert.ToDecimal(se.Properties.MaxValue))
                    num = Convert.ToInt32(se.Properties.MaxValue);

                se.EditValue = num;
                num--;
                if (num != ctl.FocusedIndex)
                    ctl.FocusedIndex = num;

                // Marking the event handled stops the editor from applying its own step on top of
                // this one.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Dispatches on the suffix of the lower-cased item name, so any button whose name ends in
        /// zoomin acts as zoom-in, whatever its prefix. Annotation commands need the active control
        /// to implement IAnnotablePreviewControl and are skipped otherwise.
        /// </summary>
        private void bbi_ItemClick(object sender, ItemClickEventArgs e)
        {
            string name = e.Item.Name.ToLower();

            IAnnotablePreviewControl actrl = m_site.ActiveViewerControl as IAnnotablePreviewControl;

            if (name.EndsWith("annottext"))
            {
                if (actrl != null)
                    actrl.AddTextAnnotation();
            }
            else if (name.EndsWith("annotstickynote"))
            {
                if (actrl != null)
                    actrl.AddStickyNoteAnnotation();
            }
            else if (name.EndsWith("annotredaction"))
            {
                if (actrl != null)
                    actrl.AddRedactionAnnotation();
            }
            else if (name.EndsWith("rotateleft"))
            {
                RotateLeft();
            }
            else if (name.EndsWith("rotateright"))
            {
                RotateRight();
            }
            else if (name.EndsWith("zoomin"))
            {
                ZoomIn();
            }
            else if (name.EndsWith("zoomout"))
            {
                ZoomOut();
            }
                        
            // Fires for every hooked button, including those already handled above.
            if(ButtonClicked != null)
                ButtonClicked(sender,e);
        }

        private void rotateLeftRight(bool left)
        {
            if (m_site.ActiveViewerControl is IRotatablePreviewControl)
            {
                IRotatablePreviewControl prev = (IRotatablePreviewControl)m_site.ActiveViewerControl;

                // Left is a turn of -90 degrees and right a turn of +90.
                float degrees = 0;

                if (left)
                    degrees = -90;
                else
                    degrees = 90;

                prev.Rotate(degrees);
            }
        }

        private void zoomInOut(bool zoomIn)
        {
            if (m_site.ActiveViewerControl is IZoomablePreviewControl)
            {
                IZoomablePreviewControl prev = (IZoomablePreviewControl)m_site.ActiveViewerControl;

                int num = prev.Zoom;

                // Zoom moves in steps of 25, clamped to 25 through 200. Zooming in from 190 gives
                // 215, held at 200; zooming out from 40 gives 15, raised to 25. Values off the
                // grid keep their offset, so 110 zooms in to 135.
                int step = 25;
                int zmin = 25;
                int zmax = 200;

                

                if (zoomIn)
                    num += step;
                else
                    num -= step;

                if (num < zmin)
                    num = zmin;
                else if (num > zmax)
                    num = zmax;

                prev.Zoom = num;
            }
        }


        public void RotateLeft()
        {
            rotateLeftRight(true);
        }

        public void RotateRight()
        {
            rotateLeftRight(false);
        }

        public void ZoomIn()
        {
            zoomInOut(true);
        }

        public void ZoomOut()
        {
            zoomInOut(false);
        }

        /// <summary>
        /// Searches the bar's links without regard to case. The last match wins, and null comes
        /// back when no linked item has the name; items not linked to the bar are never found.
        /// </summary>
        private BarItem getBarItem(string name)
        {
            BarItem ret = null;

            foreach (BarItemLink link in m_bar.ItemLinks)
            {
                if (string.Compare(link.Item.Name, name, true) == 0)
                {
                    ret = link.Item;
                }
            }
            return ret;
        }

        /// <summary>
        /// Needs links named txtPageIndex and lblPageOf on the bar, or the casts and dereferences
        /// fail. The range is set before the value so that 1 falls inside it, and the caption reads
        /// "von" followed by the page count.
        /// </summary>
        public void ResetPageSpin()
        {
            if (m_site.ActiveViewerControl is IPageablePreviewControl)
            {
                IPageablePreviewControl ctl = (IPageablePreviewControl)m_site.ActiveViewerControl;

                ((((BarEditItem)getBarItem("txtPageIndex")).Edit as RepositoryItemSpinEdit).MinValue) = 1;
                ((((BarEditItem)getBarItem("txtPageIndex")).Edit as RepositoryItemSpinEdit).MaxValue) = ctl.PageCount;
                ((BarStaticItem)getBarItem("lblPageOf")).Caption = "von " + ctl.PageCount.ToString();
                ((BarEditItem)getBarItem("txtPageIndex")).EditValue = 1;
            }
        }

        /// <summary>
        /// Converts the zero-based FocusedIndex to the spinner's one-based page number.
        /// </summary>
        public void RefreshPageIndex()
        {
            if (m_site.ActiveViewerControl is IPageablePreviewControl)
            {
                IPageablePreviewControl ctl = (IPageablePreviewControl)m_site.ActiveViewerControl;
                ((BarEditItem)getBarItem("txtPageIndex")).EditValue = ctl.FocusedIndex + 1;
            }
        }
    }
}
