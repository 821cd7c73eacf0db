// Stand-in for the Crestron SDK (namespace Crestron.SimplSharp.CrestronIO): files on this machine, only the
// members this project calls. A processor path such as \NVRAM\kmp_settings.xml is taken as
// $CRESTRON_ROOT/NVRAM/kmp_settings.xml (default root: ~/.crestron).
using System;
using System.IO;
using System.Text;

namespace Crestron.SimplSharp.CrestronIO
{
    public static class File
    {
        public static bool Exists(string fileName) { return System.IO.File.Exists(Path.Map(fileName)); }
    }

    public static class Path
    {
        public static string GetExtension(string path) { return System.IO.Path.GetExtension(path); }

        /// <summary>Maps a processor path (with backslashes) onto this machine; other paths stay as they are.</summary>
        internal static string Map(string path)
        {
            if (path == null || !path.Contains("\\"))
                return path;
            string root = Environment.GetEnvironmentVariable("CRESTRON_ROOT");
            if (string.IsNullOrEmpty(root))
                root = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".crestron");
            return System.IO.Path.Combine(root, path.Replace('\\', '/').TrimStart('/'));
        }
    }

    public class StreamReader : System.IO.StreamReader
    {
        public StreamReader(string path) : base(Path.Map(path)) { }
        public StreamReader(Stream stream) : base(stream) { }
        public StreamReader(Stream stream, Encoding encoding) : base(stream, encoding) { }
    }
}
