/*
 * Lets a preview control's read-only state be read and switched.
 */
namespace ECMCommander.UI.Preview
{
    public interface IEditControl
    {
        bool ReadOnly { get; set; }
    }
}
