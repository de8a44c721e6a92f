// Stand-in for Unity's Texture2D, Sprite, SpriteRenderer, TextMesh, AudioSource and Animator (engine replacement; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed partial class Texture2D : Object {
		private byte[] imageData = new byte[0];
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}

		// Accepts PNG or JPEG data only, and takes the size from its header.
		public bool LoadImage(byte[] data) {
			if (data == null) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G' && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R') {
				return Loaded(data, BigEndian(data, 16), BigEndian(data, 20));
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8) {
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF) {
					byte marker = data[i + 1];
					int length = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
						return Loaded(data, (data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]);
					}
					i += 2 + length;
				}
			}
			return false;
		}

		private bool Loaded(byte[] data, int w, int h) {
			if (w <= 0 || h <= 0) return false;
			width = w;
			height = h;
			imageData = (byte[])data.Clone();
			return true;
		}

		// No pixels are decoded: both give back the image data that LoadImage took (empty if none).
		public byte[] EncodeToPNG() { return (byte[])imageData.Clone(); }
		public byte[] EncodeToJPG() { return (byte[])imageData.Clone(); }

		private static int BigEndian(byte[] d, int at) { return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3]; }
	}

	public sealed partial class Sprite : Object {
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
			if (texture == null) return null;
			return new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit };
		}
	}

	public partial class Renderer : Component {
		public bool enabled { get; set; } = true;
	}

	public sealed partial class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed partial class TextMesh : Component {
		public string text { get; set; } = string.Empty;
		public Color color { get; set; } = Color.white;
	}

	public sealed partial class AudioSource : Behaviour {
		private float offset, startedAt;
		public bool isPlaying { get; private set; }

		// The playback position in seconds; it runs with Time.time while playing.
		public float time {
			get { return isPlaying ? offset + Time.time - startedAt : offset; }
			set { offset = value; startedAt = Time.time; }
		}

		/// <summary>
		/// With no clip, isPlaying stays true until Stop or deactivation, and time keeps growing;
		/// in Unity, isPlaying turns false when a non-looping clip ends.
		/// </summary>
		public void Play() {
			startedAt = Time.time;
			isPlaying = isActiveAndEnabled;
		}

		public void Stop() {
			isPlaying = false;
			offset = 0f;
		}

		internal override void Deactivate() {
			base.Deactivate();
			Stop();
		}
	}

	// Records the parameters and triggers that the code sets.
	public sealed partial class Animator : Behaviour {
		private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public string lastTrigger { get; private set; }

		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
		public void SetTrigger(string name) { lastTrigger = name; }
	}
}
