/*
 * Plots GPX or KML track files on a tile map. The first non-empty FileName builds two layers once.
 * One is an image layer whose tiles come from Bing Maps when the BINGAPIKEY environment variable
 * is set, and from OpenStreetMap otherwise. The other is a vector layer that receives a file
 * adapter for the chosen file. Later assignments only swap the vector layer's data.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraMap;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace ECMCommander.UI.Preview
{
    public class PreviewMapControl : XtraUserControl, IPreviewControl
    {
        private MapControl mapControl1;
        string m_fileName = null;
        /// <summary>
        /// Set once the layers exist, so repeated FileName assignments do not add more layers.
        /// </summary>
        bool m_layerInitted = false;
        /// <summary>
        /// The vector layer whose Data is replaced for each supported file.
        /// </summary>
        VectorItemsLayer m_mainLayer = null;
        private System.ComponentModel.IContainer components = null;

        public PreviewMapControl() 
        {
            InitializeComponent();
        }

        protected void InitVectorLayer()
        {
            if (m_layerInitted) return;

            // A missing or empty variable selects OpenStreetMap, which needs no key.
            string bingAPIKey = Environment.GetEnvironmentVariable("BINGAPIKEY");
            MapDataProviderBase mapDataProvider = null;
            if (!string.IsNullOrEmpty(bingAPIKey))
            {
                mapDataProvider = new DevExpress.XtraMap.BingMapDataProvider()
                {
                    BingKey = bingAPIKey,
                    Kind = DevExpress.XtraMap.BingMapKind.Road
                };

            }
            else
            {
                mapDataProvider = new OpenStreetMapDataProvider();
                OpenStreetMapDataProvider omProvider = (OpenStreetMapDataProvider)mapDataProvider;
                // Each OpenStreetMap tile request passes through OmdProvider_WebRequest, which
                // sets its request headers.
                omProvider.WebRequest += new MapWebRequestEventHandler(OmdProvider_WebRequest);
                omProvider.TileUriTemplate = "https://{0}.tile.openstreetmap.org/{1}/{2}/{3}.png";
            }
            
            ImageLayer imageLayer = new DevExpress.XtraMap.ImageLayer()
            {
                DataProvider = (MapImageDataProviderBase)mapDataProvider,
            };
            mapControl1.Layers.Add(imageLayer);
            imageLayer.Error += new MapErrorEventHandler(ImageLayer_Error);

            VectorItemsLayer vectorLayer = new VectorItemsLayer();
            mapControl1.Layers.Add(vectorLayer);
            m_mainLayer = vectorLayer;

            m_layerInitted = true;
        }

        void ImageLayer_Error(object sender, MapErrorEventArgs e)
        {
            // Tile layer errors are only written to debug output.
            Debug.Print(e.ToString());
        }

        private void OmdProvider_WebRequest(object sender, DevExpress.XtraMap.MapWebRequestEventArgs e)
        {
            OpenStreetMapDataProvider provider = sender as OpenStreetMapDataProvider;
            // Each request gets a fixed user agent and a referer that depends on the provider's
            // Kind.
            e.UserAgent = "com.mycompany.myapp";
            if(provider.Kind == OpenStreetMapKind.Basic)
                e.Referer = "https://www.maps-client.example/";
            else
                e.Referer = "https://www.openstreetmap.org/";
        }

        [Browsable(false)]
        public string FileName
        {
            get
            {
                return m_fileName;
            }
            set
            {
                m_fileName = value;

                // A null or empty value is only stored; the layers and their data stay unchanged.
                if (!string.IsNullOrEmpty(value))
                {
                    InitVectorLayer();

                    if (m_layerInitted && m_mainLayer != null)
                    {
                        // The extension is compared case-insensitively, so ".KML" matches. Any
                        // other extension leaves the previous data on the layer.
                        string extension = Path.GetExtension(value);

                        if (string.Compare(extension, ".gpx", true) == 0)
                        {
                            GpxFileDataAdapter gpxAdapter = new GpxFileDataAdapter();

                            // The Uri constructor needs an absolute path; a relative one throws
                            // UriFormatException here.
                            gpxAdapter.FileUri = new Uri(value);
                            m_mainLayer.Data = gpxAdapter;
                        }
                        else if (string.Compare(extension, ".kml", true) == 0)
                        {
                            KmlFileDataAdapter kmlAdapter = new KmlFileDataAdapter();

                            kmlAdapter.FileUri = new Uri(value);
                            m_mainLayer.Data = kmlAdapter;
                        }
                    }
                }
            }
        }

        public void Unload()
        {
            // Only the name is forgotten; the map layers and the loaded track stay as they are.
            m_fileName = null;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mapControl1 = new DevExpress.XtraMap.MapControl();
            ((System.ComponentModel.ISupportInitialize)(this.mapControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // mapControl1
            // 
            this.mapControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mapControl1.Location = new System.Drawing.Point(0, 0);
            this.mapControl1.Name = "mapControl1";
            this.mapControl1.Size = new System.Drawing.Size(893, 528);
            this.mapControl1.TabIndex = 0;
            // 
            // PreviewMapControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mapControl1);
            this.Name = "PreviewMapControl";
            this.Size = new System.Drawing.Size(893, 528);
            ((System.ComponentModel.ISupportInitialize)(this.mapControl1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
