// Stand-in for the Unity engine: the built-in components the scripts use. Nothing is drawn or
// heard; each keeps the values the scripts set so that they can be read back.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
		public Rect rect = new Rect(0, 0, 1, 1);

		// The enabled camera tagged MainCamera.
		public static Camera main
		{
			get { return Engine.FindAll(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
		}

		// An orthographic camera: the ray starts on the screen point and looks along the camera.
		public Ray ScreenPointToRay(Vector3 screenPoint)
		{
			float aspect = (float)Screen.width / Screen.height;
			float sx = (screenPoint.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect;
			float sy = (screenPoint.y / Screen.height - 0.5f) * 2 * orthographicSize;
			Quaternion r = transform.rotation;
			Vector3 origin = transform.position + r * new Vector3(sx, sy, 0);
			return new Ray(origin, r * Vector3.forward);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Sprite : Object
	{
		public Rect rect;

		public Sprite(string name, Rect rect)
		{
			this.name = name;
			this.rect = rect;
		}
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10;
		public bool enableEmission = true;
	}

	// Keeps the parameters the scripts set; there are no animation clips to play.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void SetTrigger(string name) { parameters[name] = true; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	// Plays nothing; it keeps what it was told to play.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public List<AudioClip> oneShots = new List<AudioClip>();
		bool playing;

		public bool isPlaying { get { return playing && clip != null; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip oneShot) { oneShots.Add(oneShot); }
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		byte[] image;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		// The screen is never drawn, so what is read back is a black image.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		public bool LoadImage(byte[] data)
		{
			image = data;
			if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			return false;
		}

		public byte[] EncodeToPNG() { return image ?? Png.Encode(width, height); }
	}

	public class TextAsset : Object
	{
		public string text = string.Empty;

		public TextAsset(string name, string text)
		{
			this.name = name;
			this.text = text;
		}
	}
}
