/*
 * Lets a preview control report its page count, get or set the focused page, and announce page
 * changes.
 */
namespace ECMCommander.UI.Preview
{
    public delegate void PageIndexChangedEventHandler(object sender, PageIndexChangedEventArgs e);
    public interface IPageablePreviewControl
    {
        int FocusedIndex { get; set; }

        int PageCount { get; }

        event PageIndexChangedEventHandler PageIndexChanged;
    }
}
