// Stand-in for the Unity engine: TextAsset, AssetBundle and Resources. Resources.Load reads the
// folder Resources/ next to the running assembly (AppContext.BaseDirectory/Resources/<path>.<ext>);
// a .txt, .json, .csv, .xml or .bytes file comes back as a TextAsset, anything else as null.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text => Encoding.UTF8.GetString(_bytes);

        public byte[] bytes => _bytes;

        public override string ToString() => text;
    }

    public class AssetBundle : Object
    {
    }

    public static class Resources
    {
        private static readonly string[] _textExtensions = { ".txt", ".json", ".csv", ".xml", ".bytes" };

        public static Object Load(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder))
            {
                return null;
            }
            string file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*")
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => _textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }
}
