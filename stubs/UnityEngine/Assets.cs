// Stand-in for Unity's assets and services: textures and PNG (BigGustave), sprites, asset bundles (zip),
// WWW (files and http), PlayerPrefs (a file under persistentDataPath), Resources, and the Android bridge types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BigGustave;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		private Color[] pixels;

		public Texture2D(int width, int height) { Resize(width, height); }

		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
			return true;
		}

		/// <summary>
		/// Coordinates outside the texture throw here; Unity's GetPixel clamps or repeats them by
		/// the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
		public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
		{
			var block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
			return block;
		}
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
		{
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(colors, j * blockWidth, pixels, (y + j) * width + x, blockWidth);
		}
		/// <summary>
		/// Does nothing, since pixels live only in memory; Unity uploads the changes to the GPU.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			var builder = PngBuilder.Create(width, height, true);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					builder.SetPixel(new Pixel(B(c.r), B(c.g), B(c.b), B(c.a), false), x, height - 1 - y);
				}
			using (var ms = new MemoryStream())
			{
				builder.Save(ms);
				return ms.ToArray();
			}
		}
		private static byte B(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }

		public bool LoadImage(byte[] data)
		{
			Png png;
			// Only PNG data loads here; Unity's LoadImage also reads JPG.
			try { png = Png.Open(data); } catch (Exception) { return false; }
			Resize(png.Width, png.Height);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Pixel p = png.GetPixel(x, height - 1 - y);
					pixels[y * width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
				}
			return true;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			// The rect, pivot and pixelsPerUnit are ignored here; Unity cuts the sprite from that
			// rect of the texture.
			return new Sprite { texture = texture, name = texture?.name };
		}
	}

	// A bundle here is a zip archive: each entry is an AudioClip named by the entry's name without extension.
	public sealed class AssetBundle : Object
	{
		private readonly List<Object> assets = new List<Object>();

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			var request = new AssetBundleCreateRequest();
			try
			{
				using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
				{
					var bundle = new AssetBundle();
					foreach (ZipArchiveEntry e in zip.Entries)
						bundle.assets.Add(new AudioClip(Path.GetFileNameWithoutExtension(e.Name), WavLength(e)));
					request.bundle = bundle;
				}
			}
			catch (InvalidDataException) { Host.Print("Failed to decompress data for the AssetBundle 'Memory'."); }
			return request;
		}

		private static float WavLength(ZipArchiveEntry e)
		{
			// RIFF/WAVE: byte rate at offset 28, data size = entry size - 44 for a plain PCM file.
			using (var s = e.Open())
			{
				var head = new byte[44];
				int n = s.Read(head, 0, 44);
				if (n < 44 || Encoding.ASCII.GetString(head, 0, 4) != "RIFF") return 1f;
				int byteRate = BitConverter.ToInt32(head, 28);
				return byteRate > 0 ? (e.Length - 44) / (float)byteRate : 1f;
			}
		}

		public Object LoadAsset(string name) { return assets.FirstOrDefault(a => a.name == name); }
		public Object[] LoadAllAssets() { return assets.ToArray(); }
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object a in assets) a.destroyed = true;
			assets.Clear();
		}
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle bundle;
		public AssetBundle assetBundle { get { return bundle; } }
	}

	public class WWW
	{
		private static readonly HttpClient http = new HttpClient();
		private volatile bool done;
		private byte[] data;
		private string err;

		public WWW(string url)
		{
			if (url != null && (url.StartsWith("http://") || url.StartsWith("https://")))
			{
				Task.Run(async () =>
				{
					try
					{
						HttpResponseMessage r = await http.GetAsync(url);
						if (r.IsSuccessStatusCode) data = await r.Content.ReadAsByteArrayAsync();
						else err = ((int)r.StatusCode) + " " + r.ReasonPhrase;
					}
					catch (Exception e) { err = e.Message; }
					done = true;
				});
				return;
			}
			string path = url ?? "";
			if (path.StartsWith("file://")) path = path.Substring("file://".Length);
			try
			{
				if (path.Length == 0) err = "<url> malformed";
				else data = File.ReadAllBytes(path);
			}
			catch (Exception e) { err = e.Message; }
			done = true;
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
		public void LoadImageIntoTexture(Texture2D texture)
		{
			if (!texture.LoadImage(bytes)) Host.Print("LoadImageIntoTexture: the data is not a PNG image");
		}
	}

	public sealed class PlayerPrefs
	{
		private static Dictionary<string, string> values;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		internal static void Forget() { values = null; }

		private static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
				}
				return values;
			}
		}

		private static void Set(string key, string value)
		{
			Values[key] = value;
			// Each set rewrites the whole file at once; Unity keeps changes in memory until Save
			// or quit.
			Save();
		}
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "\t" + kv.Value));
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		}
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		}
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
	}

	public sealed class Resources
	{
		/// <summary>
		/// Frees nothing here; Unity's call unloads assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	// Present for the compiler: the game reaches the Java side only on Android with its SDK, never here.
	public class AndroidJavaObject
	{
		public void Call(string methodName, params object[] args) { throw new NotSupportedException("no Java VM here"); }
		public FieldType GetStatic<FieldType>(string fieldName) { throw new NotSupportedException("no Java VM here"); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { throw new NotSupportedException("no Java VM here"); }
	}
}
