/*
 * Adds an integer object ID that a preview control can get and set.
 */
namespace ECMCommander.UI.Preview
{
    public interface IPreviewControl2
    {
        int ObjectID { get; set; }
    }
}
