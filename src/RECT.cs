/*
 * Holds a rectangle by its four edges and converts it to System.Drawing.Rectangle.
 */
using System.Drawing;

namespace ECMCommander.UI.Preview
{
    public struct RECT
    {
        public int left, top, right, bottom;

        public Rectangle ToRectangle()
        {
            return Rectangle.FromLTRB(left, top, right, bottom);
        }
    }

}
