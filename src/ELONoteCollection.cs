namespace Sysworx.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    /// <summary>
    /// The notes of an image preview, held by PreviewImageControl.NoteItems.
    /// </summary>
    public class ELONoteCollection
    {
    }
}
