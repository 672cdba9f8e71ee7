/*
 * Lets a preview control rotate its content by an angle given as a float.
 */
namespace ECMCommander.UI.Preview
{
    public interface IRotatablePreviewControl
    {
        void Rotate(float angle);
    }
}
