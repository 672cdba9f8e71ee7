/*
 * Lets a preview control get and set its zoom level as an integer.
 */
namespace ECMCommander.UI.Preview
{
    public interface IZoomablePreviewControl
    {
        int Zoom { get; set; }
    }
}
