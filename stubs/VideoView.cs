// Stand-in for LibVLCSharp.WinForms' VideoView, with only what PreviewVideoControl calls: the
// player draws its video into this control's own window.
using System;
using System.Windows.Forms;
using LibVLCSharp.Shared;

namespace LibVLCSharp.WinForms
{
    public class VideoView : Control
    {
        private MediaPlayer m_mediaPlayer;

        public MediaPlayer MediaPlayer
        {
            get { return m_mediaPlayer; }
            set
            {
                m_mediaPlayer = value;
                if (m_mediaPlayer != null && IsHandleCreated) m_mediaPlayer.Hwnd = Handle;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (m_mediaPlayer != null) m_mediaPlayer.Hwnd = Handle;
        }
    }
}
