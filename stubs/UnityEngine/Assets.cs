// Stand-in for the Unity engine (not rebuilt): assets and the small components the scripts touch -
// Resources (reads the Resources/ folder beside the program), TextAsset, Texture2D (LoadImage
// decodes with StbImageSharp), Material, Shader, BoxCollider, Renderer, AudioSource (plays nothing),
// AudioClip, WWWForm, Application and SystemInfo. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
	public enum TextureFormat { DXT1 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Bilinear }

	public class TextAsset : Object
	{
		public string text;
	}

	public class Texture : Object
	{
		public int width;
		public int height;
		public TextureWrapMode wrapMode;
		public FilterMode filterMode;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// The format and mipmap arguments are ignored.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		/// <summary>Decodes a PNG or JPG; the texture takes the image's size.</summary>
		public bool LoadImage(byte[] data)
		{
			try
			{
				ImageInfo? info = ImageInfo.FromStream(new MemoryStream(data));
				if (info == null)
				{
					return false;
				}
				// Only the size is kept and the decoded pixels are dropped, unlike Unity, which
				// loads them into the texture.
				ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
				width = image.Width;
				height = image.Height;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void Apply()
		{
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Any name gives a shader here, where Unity's Shader.Find gives null for a shader it
			// can't find.
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;

		public Material(Shader shader)
		{
			this.shader = shader;
		}
	}

	public static class Resources
	{
		/// <summary>Loads Resources/&lt;path&gt;.* beside the program: images as Texture2D, the rest as TextAsset.</summary>
		public static Object Load(string path, Type type = null)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
			if (!Directory.Exists(folder))
			{
				return null;
			}
			string file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
			if (file == null)
			{
				return null;
			}
			string extension = Path.GetExtension(file).ToLowerInvariant();
			if (type == typeof(Texture2D) || extension == ".png" || extension == ".jpg")
			{
				Texture2D texture = new Texture2D(2, 2);
				texture.LoadImage(File.ReadAllBytes(file));
				texture.name = Path.GetFileName(path);
				return texture;
			}
			TextAsset asset = new TextAsset();
			asset.name = Path.GetFileName(path);
			asset.text = File.ReadAllText(file);
			return asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static void UnloadUnusedAssets()
		{
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class AudioClip : Object
	{
		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip)
		{
		}
	}

	public class WWWForm
	{
		public readonly Dictionary<string, string> fields = new Dictionary<string, string>();

		public void AddField(string name, string value)
		{
			fields[name] = value;
		}
	}

	public static class Application
	{
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "cardgame-data");
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed identifier, where Unity gives one per device.
		/// </summary>
		public static string deviceUniqueIdentifier = "device-0001";
	}
}
