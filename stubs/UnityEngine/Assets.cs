// Stand-in of the game engine's API: assets (Resources, AssetBundle, Texture, TextAsset, prefab placeholders) made from files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int m_width, m_height;

        public virtual int width { get { return m_width; } }
        public virtual int height { get { return m_height; } }
    }

    /// <summary>Pixels are kept in memory (row 0 at the bottom); nothing is rendered.</summary>
    public class Texture2D : Texture
    {
        readonly TextureFormat m_format;
        Color[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The format is used only to choose RGB or RGBA output in EncodeToPNG, and the mipmap
        /// argument is ignored, unlike Unity, which builds a mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_width = width;
            m_height = height;
            m_format = format;
            m_pixels = new Color[width * height];
        }

        /// <summary>Copies the screen's pixels; nothing is drawn, so the screen reads as opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int l_y = 0; l_y < (int)source.height; l_y++)
            {
                for (int l_x = 0; l_x < (int)source.width; l_x++)
                {
                    int l_sx = (int)source.x + l_x, l_sy = (int)source.y + l_y, l_dx = destX + l_x, l_dy = destY + l_y;
                    if (l_sx < 0 || l_sy < 0 || l_sx >= Screen.width || l_sy >= Screen.height) continue;
                    if (l_dx < 0 || l_dy < 0 || l_dx >= m_width || l_dy >= m_height) continue;
                    m_pixels[l_dy * m_width + l_dx] = Color.black;
                }
            }
        }

        /// <summary>Nothing is rendered: there is no drawn state to hand the pixels over to.</summary>
        public void Apply() { }

        public byte[] EncodeToPNG() { return Images.EncodePng(m_width, m_height, m_pixels, m_format != TextureFormat.RGB24); }

        /// <summary>Takes the size of a PNG image; its pixels are left blank.</summary>
        public bool LoadImage(byte[] data)
        {
            int l_w, l_h;
            // Only a PNG header is read here, so JPG data gives false and leaves the texture
            // unchanged, unlike Unity, which decodes both JPG and PNG into the texture's pixels.
            if (!Images.Size(data, out l_w, out l_h)) return false;
            m_width = l_w;
            m_height = l_h;
            m_pixels = new Color[l_w * l_h];
            return true;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        internal TextAsset(byte[] a_bytes) { m_bytes = a_bytes; }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        /// <summary>The asset at that path (without extension) under the output's Resources folder whose type fits, else null.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Assets come from loose files beside the built program, not from a packed build, and
            // each file is read and cached the first time it is asked for.
            string l_full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string l_dir = Path.GetDirectoryName(l_full), l_stem = Path.GetFileName(l_full);
            if (!Directory.Exists(l_dir)) return null;
            string[] l_files = Directory.GetFiles(l_dir, l_stem + ".*");
            Array.Sort(l_files, StringComparer.Ordinal);
            foreach (string l_file in l_files)
            {
                if (Path.GetFileNameWithoutExtension(l_file) != l_stem) continue;
                Object l_asset;
                if (!s_cache.TryGetValue(l_file, out l_asset) || l_asset == null)
                {
                    s_cache[l_file] = l_asset = Assets.Make(l_file, File.ReadAllBytes(l_file));
                }
                if (l_asset != null && systemTypeInstance.IsInstanceOfType(l_asset)) return l_asset;
            }
            return null;
        }

        /// <summary>Editor-only in the engine: a player finds nothing there.</summary>
        public static Object LoadAssetAtPath(string assetPath, Type type) { return null; }
    }

    /// <summary>A zip archive of asset files, loaded by file name without extension.</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> m_entries = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();

        internal static AssetBundle FromBytes(byte[] a_data, string a_name)
        {
            AssetBundle l_bundle = new AssetBundle { name = a_name };
            try
            {
                // A bundle here is any zip archive, and data that is not a zip gives null, whereas
                // Unity reads only its own bundle format.
                using (ZipArchive l_zip = new ZipArchive(new MemoryStream(a_data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry l_e in l_zip.Entries)
                    {
                        if (l_e.Name.Length == 0) continue;
                        using (Stream l_s = l_e.Open())
                        using (MemoryStream l_ms = new MemoryStream())
                        {
                            l_s.CopyTo(l_ms);
                            l_bundle.m_entries[l_e.FullName] = l_ms.ToArray();
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
            return l_bundle;
        }

        public static AssetBundle CreateFromFile(string path)
        {
            return File.Exists(path) ? FromBytes(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path)) : null;
        }

        Object Get(string a_entry)
        {
            Object l_asset;
            if (!m_loaded.TryGetValue(a_entry, out l_asset)) m_loaded[a_entry] = l_asset = Assets.Make(a_entry, m_entries[a_entry]);
            return l_asset;
        }

        public Object Load(string name, Type type)
        {
            foreach (string l_entry in m_entries.Keys)
            {
                if (Path.GetFileNameWithoutExtension(l_entry) != name) continue;
                Object l_asset = Get(l_entry);
                if (l_asset != null && type.IsInstanceOfType(l_asset)) return l_asset;
            }
            return null;
        }

        public Object[] LoadAll()
        {
            List<Object> l_all = new List<Object>();
            foreach (string l_entry in m_entries.Keys)
            {
                Object l_asset = Get(l_entry);
                if (l_asset != null) l_all.Add(l_asset);
            }
            return l_all.ToArray();
        }

        /// <summary>Frees the bundle; with true, the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object l_asset in m_loaded.Values) if (!ReferenceEquals(l_asset, null)) l_asset.m_destroyed = true;
            }
            m_entries.Clear();
            m_loaded.Clear();
            m_destroyed = true;
        }
    }

    /// <summary>Assets made from a file's bytes by its extension; a prefab placeholder names its objects and components.</summary>
    internal static class Assets
    {
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        internal static Object Make(string a_file, byte[] a_data)
        {
            Object l_asset;
            switch (Path.GetExtension(a_file).ToLowerInvariant())
            {
                // Only these extensions give an asset, so any other file, such as a JPG texture or
                // a model, loads as null, where Unity imports many more kinds of file.
                case ".xml": case ".txt": case ".json": case ".bytes":
                    l_asset = new TextAsset(a_data);
                    break;
                case ".png":
                    int l_w, l_h;
                    if (!Images.Size(a_data, out l_w, out l_h)) return null;
                    l_asset = new Texture2D(l_w, l_h);
                    break;
                case ".wav": case ".ogg": case ".mp3":
                    l_asset = AudioClip.FromFile(a_data, Path.GetExtension(a_file).ToLowerInvariant() == ".wav");
                    break;
                case ".prefab":
                    l_asset = Prefab(Encoding.UTF8.GetString(a_data));
                    break;
                default:
                    return null;
            }
            if (ReferenceEquals(l_asset, null)) return null;
            l_asset.name = Path.GetFileNameWithoutExtension(a_file);
            return l_asset;
        }

        // One line per object, "name: Type, Type", indented two spaces per child level; the root is the first line.
        static GameObject Prefab(string a_text)
        {
            GameObject l_root = null;
            List<GameObject> l_path = new List<GameObject>();
            foreach (string l_raw in a_text.Replace("\r", string.Empty).Split('\n'))
            {
                if (l_raw.Trim().Length == 0) continue;
                int l_depth = (l_raw.Length - l_raw.TrimStart(' ').Length) / 2;
                string[] l_parts = l_raw.Trim().Split(new[] { ':' }, 2);
                GameObject l_go = new GameObject(l_parts[0].Trim(), true);
                if (l_root == null) l_root = l_go;
                l_depth = Math.Min(l_depth, l_path.Count);
                if (l_depth > 0) l_go.transform.parent = l_path[l_depth - 1].transform;
                l_path.RemoveRange(l_depth, l_path.Count - l_depth);
                l_path.Add(l_go);
                if (l_parts.Length < 2) continue;
                foreach (string l_typeName in l_parts[1].Split(','))
                {
                    if (l_typeName.Trim().Length == 0) continue;
                    Type l_t = FindType(l_typeName.Trim());
                    if (l_t == null) Debug.LogWarning("Prefab component type not found: " + l_typeName.Trim());
                    else if (l_go.GetComponent(l_t) == null) l_go.AddComponent(l_t);
                }
            }
            return l_root;
        }

        static Type FindType(string a_name)
        {
            Type l_found;
            if (s_types.TryGetValue(a_name, out l_found)) return l_found;
            List<Assembly> l_assemblies = new List<Assembly> { typeof(Object).Assembly };
            l_assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            foreach (Assembly l_a in l_assemblies)
            {
                Type[] l_types;
                try { l_types = l_a.GetTypes(); }
                catch (ReflectionTypeLoadException l_e) { l_types = l_e.Types; }
                l_found = Array.Find(l_types, a_t => a_t != null && a_t.Name == a_name && typeof(Component).IsAssignableFrom(a_t));
                if (l_found != null) break;
            }
            s_types[a_name] = l_found;
            return l_found;
        }
    }

    /// <summary>PNG writing and the size of PNG images.</summary>
    internal static class Images
    {
        static uint[] s_crcTable;

        internal static bool Size(byte[] a_d, out int a_w, out int a_h)
        {
            a_w = a_h = 0;
            if (a_d == null) return false;
            if (a_d.Length >= 24 && a_d[0] == 0x89 && a_d[1] == 'P' && a_d[2] == 'N' && a_d[3] == 'G')
            {
                a_w = BigEndian(a_d, 16, 4);
                a_h = BigEndian(a_d, 20, 4);
                return true;
            }
            return false;
        }

        static int BigEndian(byte[] a_d, int a_at, int a_count)
        {
            int l_v = 0;
            for (int l_i = 0; l_i < a_count; l_i++) l_v = (l_v << 8) | a_d[a_at + l_i];
            return l_v;
        }

        internal static byte[] EncodePng(int a_w, int a_h, Color[] a_pixels, bool a_alpha)
        {
            int l_channels = a_alpha ? 4 : 3;
            byte[] l_raw = new byte[(a_w * l_channels + 1) * a_h];
            int l_i = 0;
            for (int l_row = 0; l_row < a_h; l_row++)
            {
                l_raw[l_i++] = 0;
                for (int l_x = 0; l_x < a_w; l_x++)
                {
                    Color l_c = a_pixels[(a_h - 1 - l_row) * a_w + l_x];
                    l_raw[l_i++] = Byte(l_c.r);
                    l_raw[l_i++] = Byte(l_c.g);
                    l_raw[l_i++] = Byte(l_c.b);
                    if (a_alpha) l_raw[l_i++] = Byte(l_c.a);
                }
            }
            MemoryStream l_idat = new MemoryStream();
            using (ZLibStream l_z = new ZLibStream(l_idat, CompressionLevel.Optimal, true)) l_z.Write(l_raw, 0, l_raw.Length);

            MemoryStream l_png = new MemoryStream();
            l_png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            byte[] l_header = new byte[13];
            PutBigEndian(l_header, 0, (uint)a_w);
            PutBigEndian(l_header, 4, (uint)a_h);
            l_header[8] = 8;
            l_header[9] = (byte)(a_alpha ? 6 : 2);
            Chunk(l_png, "IHDR", l_header);
            Chunk(l_png, "IDAT", l_idat.ToArray());
            Chunk(l_png, "IEND", new byte[0]);
            return l_png.ToArray();
        }

        static byte Byte(float a_v) { return (byte)Math.Round(Mathf.Clamp01(a_v) * 255f); }

        static void PutBigEndian(byte[] a_d, int a_at, uint a_v)
        {
            for (int l_i = 0; l_i < 4; l_i++) a_d[a_at + l_i] = (byte)(a_v >> (24 - 8 * l_i));
        }

        static void Chunk(Stream a_s, string a_type, byte[] a_data)
        {
            byte[] l_body = new byte[4 + a_data.Length];
            Encoding.ASCII.GetBytes(a_type, 0, 4, l_body, 0);
            Array.Copy(a_data, 0, l_body, 4, a_data.Length);
            byte[] l_word = new byte[4];
            PutBigEndian(l_word, 0, (uint)a_data.Length);
            a_s.Write(l_word, 0, 4);
            a_s.Write(l_body, 0, l_body.Length);
            PutBigEndian(l_word, 0, Crc(l_body));
            a_s.Write(l_word, 0, 4);
        }

        static uint Crc(byte[] a_d)
        {
            if (s_crcTable == null)
            {
                s_crcTable = new uint[256];
                for (uint l_n = 0; l_n < 256; l_n++)
                {
                    uint l_c = l_n;
                    for (int l_k = 0; l_k < 8; l_k++) l_c = (l_c & 1) != 0 ? 0xEDB88320u ^ (l_c >> 1) : l_c >> 1;
                    s_crcTable[l_n] = l_c;
                }
            }
            uint l_crc = 0xFFFFFFFFu;
            foreach (byte l_b in a_d) l_crc = s_crcTable[(l_crc ^ l_b) & 0xFF] ^ (l_crc >> 8);
            return l_crc ^ 0xFFFFFFFFu;
        }
    }
}
