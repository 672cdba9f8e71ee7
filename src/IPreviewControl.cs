/*
 * Preview control contract: set the file name to display and unload what is shown.
 */
namespace ECMCommander.UI.Preview
{
    public interface IPreviewControl
    {
        string FileName { get; set; }

        void Unload();
    }
}
