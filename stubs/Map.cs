// Stand-in for the DevExpress WinForms map (XtraMap), with only what the library calls. It asks
// for no tiles (no network here): the adapters read the GPX or KML file themselves, and the
// control draws each vector layer's points as a line fitted to its bounds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace DevExpress.XtraMap
{
    public class MapControl : Control, ISupportInitialize
    {
        public MapControl()
        {
            Layers = new MapLayerCollection(this);
            BackColor = Color.White;
            DoubleBuffered = true;
        }

        public MapLayerCollection Layers { get; }

        public void BeginInit() { }

        public void EndInit() { }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (VectorItemsLayer layer in Layers.OfType<VectorItemsLayer>())
            {
                if (layer.Data == null) continue;
                List<PointF> points = layer.Data.Points;
                if (points.Count == 0) continue;

                // Longitude runs right and latitude up; the bounds fill the control less a margin.
                float minX = points.Min(p => p.X), maxX = points.Max(p => p.X);
                float minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y);
                const int margin = 20;
                float scale = Math.Min((Width - 2 * margin) / Math.Max(maxX - minX, 1e-6f),
                                       (Height - 2 * margin) / Math.Max(maxY - minY, 1e-6f));
                PointF[] screen = points.Select(p => new PointF(margin + (p.X - minX) * scale,
                                                                Height - margin - (p.Y - minY) * scale)).ToArray();
                if (screen.Length > 1)
                    using (Pen pen = new Pen(Color.Red, 2)) e.Graphics.DrawLines(pen, screen);
                foreach (PointF p in screen)
                    e.Graphics.FillEllipse(Brushes.Blue, p.X - 3, p.Y - 3, 6, 6);
            }
        }
    }

    public class MapLayerCollection : Collection<MapLayerBase>
    {
        private readonly MapControl m_map;

        internal MapLayerCollection(MapControl map) { m_map = map; }

        protected override void InsertItem(int index, MapLayerBase item)
        {
            item.Map = m_map;
            base.InsertItem(index, item);
            m_map.Invalidate();
        }
    }

    public abstract class MapLayerBase
    {
        internal MapControl Map { get; set; }
    }

    public class ImageLayer : MapLayerBase
    {
        public MapImageDataProviderBase DataProvider { get; set; }

        // Raised for a failed tile request; this stand-in requests none.
#pragma warning disable CS0067
        public event MapErrorEventHandler Error;
#pragma warning restore CS0067
    }

    public class VectorItemsLayer : MapLayerBase
    {
        private FileDataAdapterBase m_data;

        public FileDataAdapterBase Data
        {
            get { return m_data; }
            set
            {
                m_data = value;
                Map?.Invalidate();
            }
        }
    }

    public abstract class MapDataProviderBase { }

    public abstract class MapImageDataProviderBase : MapDataProviderBase { }

    public enum OpenStreetMapKind { Basic }

    public class OpenStreetMapDataProvider : MapImageDataProviderBase
    {
        public string TileUriTemplate { get; set; }
        public OpenStreetMapKind Kind { get; set; }

        // Raised before a tile request; this stand-in requests none.
#pragma warning disable CS0067
        public event MapWebRequestEventHandler WebRequest;
#pragma warning restore CS0067
    }

    public enum BingMapKind { Road }

    public class BingMapDataProvider : MapImageDataProviderBase
    {
        public string BingKey { get; set; }
        public BingMapKind Kind { get; set; }
    }

    public class MapWebRequestEventArgs : EventArgs
    {
        public string UserAgent { get; set; }
        public string Referer { get; set; }
    }

    public delegate void MapWebRequestEventHandler(object sender, MapWebRequestEventArgs e);

    public class MapErrorEventArgs : EventArgs { }

    public delegate void MapErrorEventHandler(object sender, MapErrorEventArgs e);

    /// <summary>
    /// Reads the points of the file at FileUri once, as X = longitude and Y = latitude.
    /// </summary>
    public abstract class FileDataAdapterBase
    {
        private List<PointF> m_points;

        public Uri FileUri { get; set; }

        internal List<PointF> Points
        {
            get { return m_points ?? (m_points = ReadPoints(XDocument.Load(FileUri.LocalPath))); }
        }

        protected abstract List<PointF> ReadPoints(XDocument document);

        protected static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Track, route and way points, each with lat and lon attributes.
    /// </summary>
    public class GpxFileDataAdapter : FileDataAdapterBase
    {
        protected override List<PointF> ReadPoints(XDocument document)
        {
            string[] names = { "trkpt", "rtept", "wpt" };
            return document.Descendants()
                .Where(e => names.Contains(e.Name.LocalName))
                .Select(e => new PointF(Number((string)e.Attribute("lon")), Number((string)e.Attribute("lat"))))
                .ToList();
        }
    }

    /// <summary>
    /// The tuples lon,lat[,alt] of every coordinates element.
    /// </summary>
    public class KmlFileDataAdapter : FileDataAdapterBase
    {
        protected override List<PointF> ReadPoints(XDocument document)
        {
            return document.Descendants()
                .Where(e => e.Name.LocalName == "coordinates")
                .SelectMany(e => e.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Select(t => t.Split(','))
                .Select(t => new PointF(Number(t[0]), Number(t[1])))
                .ToList();
        }
    }
}
