/*
 * Plays a video file as a looping preview through LibVLC. The player is built lazily on the first
 * FileName assignment that names an existing file: InitPlayer finds the VLC libraries, creates the
 * LibVLC instance, a MediaPlayer and a docked VideoView, and keeps them for reuse. Later
 * assignments start new media on the same player. Unload stops playback and releases the current
 * media but keeps the player. Dispose releases the player and LibVLC after the view.
 */
using System;
using System.IO;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using LibVLCSharp.Shared;
using LibVLCSharp.WinForms;

namespace ECMCommander.UI.Preview
{
    public class PreviewVideoControl : XtraUserControl, IPreviewControl
    {
        private string m_fileName = null;
        private bool m_playerInitted = false;

        private VideoView m_videoView = null;
        private MediaPlayer m_mediaPlayer  = null;
        private LibVLC m_libVLC =null;

        private System.ComponentModel.IContainer components = null;

        public PreviewVideoControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// m_playerInitted is set only after every object exists. A missing VLC folder or any
        /// exception therefore leaves it false, and the next file assignment tries again.
        /// Exceptions are swallowed, and playback is then simply skipped.
        /// </summary>
        protected void InitPlayer()
        {
            if (m_playerInitted)
                return;

            try
            {                
                // VLCLIBPATH overrides the location. When it is unset or empty, the VideoLAN\VLC
                // folder under Program Files is used.
                string VLCLibPath = Environment.GetEnvironmentVariable("VLCLIBPATH");
                if (string.IsNullOrEmpty(VLCLibPath))
                {
                    VLCLibPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"VideoLAN\VLC");
                }

                if (Directory.Exists(VLCLibPath))
                {

                    Core.Initialize(VLCLibPath);

                    LibVLC lib = new LibVLC();

                    VideoView vv = new VideoView();
                    vv.MediaPlayer = new MediaPlayer(lib);                    
                    vv.Dock = DockStyle.Fill;

                    this.Controls.Add(vv);

                    m_playerInitted = true;
                    m_videoView = vv;
                    m_mediaPlayer = vv.MediaPlayer;
                    m_libVLC = lib;
                    
                }
            }
            catch (Exception)
            { }
        }

        public string FileName
        {
            get { return m_fileName; }
            set {
                m_fileName = value;

                // A null, empty or nonexistent path stores the name but starts nothing, leaving
                // any current playback running.
                if (!string.IsNullOrEmpty(value))
                {
                    if (File.Exists(value))
                    {
                        InitPlayer();

                        if (m_playerInitted)
                        {
                            Uri uri = new Uri(value);
                            // The input-repeat option asks VLC to replay the input, so the preview
                            // loops.
                            var media = new Media(m_libVLC, uri, ":input-repeat=65535");

                            m_mediaPlayer.Play(media);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The MediaPlayer and LibVLC stay alive so the next file can reuse them. Only the current
        /// media is stopped, disposed and detached.
        /// </summary>
        public void Unload()
        {
            if (m_mediaPlayer != null)
            {
                if (m_mediaPlayer.IsPlaying)
                {
                    m_mediaPlayer.Stop();
                }

                if (m_mediaPlayer.Media != null)
                {
                    m_mediaPlayer.Media.Dispose();
                    m_mediaPlayer.Media = null;
                }
            }


            m_fileName = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (disposing)
            {
                // After the view, which draws through the player, is gone.
                m_mediaPlayer?.Dispose();
                // LibVLC goes last because the media player was created from it.
                m_libVLC?.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "PreviewVideoControl";
            this.Size = new System.Drawing.Size(976, 620);
            this.ResumeLayout(false);
        }
    }
}
