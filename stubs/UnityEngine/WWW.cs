// Stand-in for Unity's TextAsset and the old WWW download class: no network; a file:// path to an existing file loads.
using System;
using System.IO;

namespace UnityEngine {
	/// <summary>The text of a file in Resources.</summary>
	public class TextAsset : Object {
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	/// <summary>Finishes at once: a file:// path to an existing file gives its image, anything else fails with the
	/// engine's 8-pixel-wide error texture.</summary>
	public class WWW {
		const int kErrorTextureSize = 8;
		readonly int _width, _height;

		public WWW(string url) {
			string path = url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : null;
			(_width, _height) = path != null && File.Exists(path) ? ImageSize(File.ReadAllBytes(path)) : (kErrorTextureSize, kErrorTextureSize);
		}

		public bool isDone => true;
		public Texture2D texture => new Texture2D(_width, _height);
		/// <summary>Holds no native buffer or connection here, so there is nothing to release.</summary>
		public void Dispose() { }

		/// <summary>The size a PNG's header gives; other files are blank placeholder art.</summary>
		static (int, int) ImageSize(byte[] data) {
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
				return (BigEndian(data, 16), BigEndian(data, 20));
			return (Texture2D.kPlaceholderSize, Texture2D.kPlaceholderSize);
		}
		static int BigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
	}
}
