/*
 * Annotation commands a toolbar can invoke on the active preview control.
 */
namespace ECMCommander.UI.Preview
{
    public interface IAnnotablePreviewControl
    {
        void AddTextAnnotation();
        void AddRedactionAnnotation();
        void AddStickyNoteAnnotation();
        void CancelAnnotation();
    }
}
