using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class TestFiles
    {
        /// <summary>
        /// A file of data/ beside the tests: pages.tif has three 40x30 pages, the first red with a
        /// white 10x10 block at its top left; three-pages.pdf has three pages.
        /// </summary>
        public static string Data(string name)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(TestFiles).Assembly.Location), "data", name);
        }

        public static string Temp(string extension, string text)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            File.WriteAllText(path, text);
            return path;
        }

        public static T Find<T>(Control root) where T : Control
        {
            return root.Controls.OfType<T>().FirstOrDefault()
                ?? root.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);
        }
    }
}
