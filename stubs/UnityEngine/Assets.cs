// Stands in for Unity's asset types (textures, materials, shaders, text assets, asset bundles) and Resources.Load.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 = 4 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		int m_Width, m_Height;
		public TextureFormat format { get; private set; }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.format = format; Resize(width, height); }
		public override int width { get => m_Width; set { } }
		public override int height { get => m_Height; set { } }
		internal void Resize(int w, int h)
		{
			m_Width = Math.Max(0, w);
			m_Height = Math.Max(0, h);
			m_Pixels = Enumerable.Repeat(Color.white, m_Width * m_Height).ToArray();
		}
		public Color[] GetPixels(int miplevel = 0) => (Color[])m_Pixels.Clone();
		public void SetPixels(Color[] colors, int miplevel = 0) { if (colors.Length == m_Pixels.Length) m_Pixels = (Color[])colors.Clone(); }
		Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return m_Pixels[y * m_Width + x];
		}
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
			int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(a, b, fy);
		}
		/// <summary>
		/// Apply uploads nothing here; GetPixels, GetPixelBilinear and EncodeToPNG read the pixel
		/// array directly.
		/// </summary>
		public void Apply() { }

		public bool LoadImage(byte[] data)
		{
			// Only the size in a PNG or JPEG header is read, and every pixel stays white, where
			// Unity decodes the image's pixels.
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				Resize(BigEndian(data, 16), BigEndian(data, 20));
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length;)
				{
					if (data[i] != 0xFF) { i++; continue; }
					byte marker = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]);
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
		static int BigEndian(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];

		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int r = m_Height - 1; r >= 0; r--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < m_Width; x++)
				{
					Color32 c = m_Pixels[r * m_Width + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			byte[] ihdr = new byte[13];
			PutBigEndian(ihdr, 0, m_Width);
			PutBigEndian(ihdr, 4, m_Height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void PutBigEndian(byte[] d, int i, int v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutBigEndian(head, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head);
			s.Write(data);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head.Skip(4).Concat(data))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			crc ^= 0xFFFFFFFF;
			byte[] tail = new byte[4];
			PutBigEndian(tail, 0, (int)crc);
			s.Write(tail);
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Gives a new shader for any name, while Unity returns null when no shader has that name.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		/// <summary>
		/// Only _Color is kept in this stub, and other property names are dropped, unlike Unity,
		/// which stores them on the material.
		/// </summary>
		public void SetColor(string propertyName, Color c) { if (propertyName == "_Color") color = c; }
	}

	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];
		public byte[] bytes => m_Bytes;
		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}
		public override string ToString() => text;
	}

	public class AssetBundle : Object
	{
		public void Unload(bool unloadAllLoadedObjects) => m_Destroyed = true;
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			type = type ?? typeof(Object);
			string key = path + "|" + type.FullName;
			if (s_Loaded.TryGetValue(key, out Object cached) && cached) return cached;
			Object o = LoadNew(path.Replace('\\', '/').Trim('/'), type);
			if (o != null) s_Loaded[key] = o;
			return o;
		}

		static Object LoadNew(string path, Type type)
		{
			string last = path.Substring(path.LastIndexOf('/') + 1);
			string file = FindFile(path);
			if (file != null)
			{
				string ext = Path.GetExtension(file).ToLowerInvariant();
				if (typeof(Texture).IsAssignableFrom(type) || (type == typeof(Object) && (ext == ".png" || ext == ".jpg")))
				{
					Texture2D t = new Texture2D(2, 2) { name = last };
					t.LoadImage(File.ReadAllBytes(file));
					return type.IsInstanceOfType(t) ? t : null;
				}
				if (s_TextExtensions.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset)))
					return new TextAsset { name = last, m_Bytes = File.ReadAllBytes(file) };
			}
			// A path with no matching file still gives a blank texture, material or prefab here,
			// where Unity's Resources.Load returns null.
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2) { name = last };
			if (type == typeof(Material)) return new Material((Shader)null) { name = last };
			if (type == typeof(Object) || type == typeof(GameObject) || Host.CanAutoAdd(type))
			{
				GameObject prefab = Host.MakePrefab(last);
				return type == typeof(Object) || type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
			}
			return null;
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Host.ResourcesPath, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			return Directory.GetFiles(dir, name + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
		}

		/// <summary>
		/// Unloads nothing and is done at once.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
	}
}
