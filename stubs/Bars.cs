// Stand-in for the DevExpress WinForms bars (XtraBars): a Bar is a ToolStrip on which each link
// is a toolbar item, with only what the library and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// DevExpress also defines OnlyInCustomizing and OnlyInRuntime; this stub has only Always and
    /// Never.
    /// </summary>
    public enum BarItemVisibility { Always, Never }

    public enum BarButtonStyle { Default, Check }

    public enum BarLinkUserDefines { None, Width }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }

        public BarItem Item { get; }
    }

    public class BarManager
    {
        public List<BarItem> Items { get; } = new List<BarItem>();
    }

    public class Bar : ToolStrip
    {
        public Bar(BarManager manager)
        {
            Manager = manager;
            LayoutStyle = ToolStripLayoutStyle.Flow;
            ItemLinks = new BarItemLinkCollection(this);
        }

        public BarManager Manager { get; }
        public BarItemLinkCollection ItemLinks { get; }
    }

    public class BarItemLinkCollection : IEnumerable
    {
        private readonly Bar m_bar;
        private readonly List<BarItemLink> m_links = new List<BarItemLink>();

        internal BarItemLinkCollection(Bar bar) { m_bar = bar; }

        public BarItemLink Add(BarItem item) { return Add(item, false); }

        /// <summary>
        /// A link that begins a group gets a separator before its toolbar item.
        /// </summary>
        public BarItemLink Add(BarItem item, bool beginGroup)
        {
            if (beginGroup) m_bar.Items.Add(new ToolStripSeparator());
            BarItemLink link = new BarItemLink(item, item.CreateView());
            m_bar.Items.Add(link.View);
            m_links.Add(link);
            return link;
        }

        public IEnumerator GetEnumerator() { return m_links.GetEnumerator(); }
    }

    public class BarItemLink
    {
        internal BarItemLink(BarItem item, ToolStripItem view)
        {
            Item = item;
            View = view;
        }

        internal ToolStripItem View { get; }
        public BarItem Item { get; }
        public BarLinkUserDefines UserDefine { get; set; }

        public int Width
        {
            get { return View.Width; }
            set
            {
                if (UserDefine != BarLinkUserDefines.Width) return;
                View.AutoSize = false;
                View.Width = value;
            }
        }
    }

    /// <summary>
    /// Keeps the toolbar items that show it in step with its caption and visibility.
    /// </summary>
    public class BarItem
    {
        private string m_caption;
        private BarItemVisibility m_visibility;
        internal readonly List<ToolStripItem> Views = new List<ToolStripItem>();

        public string Name { get; set; }

        public event ItemClickEventHandler ItemClick;

        public string Caption
        {
            get { return m_caption; }
            set
            {
                m_caption = value;
                foreach (ToolStripItem view in Views) view.Text = value;
            }
        }

        public BarItemVisibility Visibility
        {
            get { return m_visibility; }
            set
            {
                m_visibility = value;
                foreach (ToolStripItem view in Views) view.Visible = value != BarItemVisibility.Never;
            }
        }

        internal ToolStripItem CreateView()
        {
            ToolStripItem view = NewView();
            if (m_caption != null) view.Text = m_caption;
            view.Visible = m_visibility != BarItemVisibility.Never;
            Views.Add(view);
            return view;
        }

        protected internal virtual ToolStripItem NewView() { return new ToolStripLabel(); }

        protected void OnItemClick() { ItemClick?.Invoke(this, new ItemClickEventArgs(this)); }
    }

    public class BarStaticItem : BarItem { }

    public class BarButtonItem : BarItem
    {
        public Image Glyph { get; set; }
        public BarButtonStyle ButtonStyle { get; set; }

        protected internal override ToolStripItem NewView()
        {
            ToolStripButton button = new ToolStripButton
            {
                Image = Glyph,
                CheckOnClick = ButtonStyle == BarButtonStyle.Check,
                DisplayStyle = ToolStripItemDisplayStyle.ImageAndText
            };
            button.Click += (s, e) => OnItemClick();
            return button;
        }
    }

    /// <summary>
    /// Shows its EditValue in a spin editor made from Edit.
    /// </summary>
    public class BarEditItem : BarItem
    {
        private object m_editValue;

        /// <summary>
        /// The property is typed as a spin repository item and every view is built as a SpinEdit,
        /// whereas in DevExpress Edit takes any RepositoryItem and the editor shown follows its
        /// type.
        /// </summary>
        public RepositoryItemSpinEdit Edit { get; set; }

        public object EditValue
        {
            get { return m_editValue; }
            set
            {
                m_editValue = value;
                foreach (ToolStripControlHost view in Views) ((SpinEdit)view.Control).EditValue = value;
            }
        }

        protected internal override ToolStripItem NewView()
        {
            SpinEdit editor = new SpinEdit { Properties = Edit };
            if (m_editValue != null) editor.EditValue = m_editValue;
            return new ToolStripControlHost(editor);
        }
    }
}
