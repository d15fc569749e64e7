// Stand-in for the Unity engine: the application, its prefs and log, input, screen and device,
// resources, web requests and the platform's sign-in, leaderboard and achievements.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName = string.Empty;
		public static int loadedLevel = -1;
		public static int targetFrameRate = -1;

		/// <summary>The last page opened and the last script run, as there is no browser.</summary>
		public static string lastURL, lastExternalEval;

		public static void LoadLevel(string name) { Engine.RequestLoad(name); }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.quit = true;
		}

		public static void OpenURL(string url)
		{
			lastURL = url;
			Debug.Log("OpenURL: " + url);
		}

		public static void ExternalEval(string script)
		{
			lastExternalEval = script;
			Debug.Log("ExternalEval: " + script);
		}
	}

	// Kept in memory, and written to a file when the host side names one.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs = new Dictionary<string, string>();
		static string file;

		public static string path
		{
			set
			{
				file = value;
				prefs = new Dictionary<string, string>();
				if (file != null && File.Exists(file))
					prefs = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
			}
		}

		static void Set(string key, string value)
		{
			prefs[key] = value;
			// Each set writes the whole file at once, whereas Unity keeps changes in memory and
			// writes them on quit or Save.
			if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(prefs));
		}

		static string Get(string key, char kind)
		{
			string v;
			return prefs.TryGetValue(key, out v) && v.Length > 0 && v[0] == kind ? v.Substring(1) : null;
		}

		public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s" + value); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, 'i');
			return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key, float defaultValue = 0)
		{
			string v = Get(key, 'f');
			return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }

		public static void DeleteAll()
		{
			prefs.Clear();
			if (file != null) File.WriteAllText(file, "{}");
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Every level goes to standard output, with Warning or Error prefixed, where Unity sends
		/// messages to its console and log.
		/// </summary>
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }

		// Editor drawing: nothing to draw on.
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	// Editor drawing: nothing to draw on.
	public static class Gizmos
	{
		public static Color color;

		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static class Resources
	{
		// A TextAsset from a file under a Resources folder beside the program, any extension.
		public static T Load<T>(string path) where T : Object
		{
			// This stub gives null for every type but TextAsset and reads from a Resources folder
			// beside the program, while Unity loads any asset type from the built resources.
			if (typeof(T) != typeof(TextAsset)) return null;
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
			if (!Directory.Exists(folder)) return null;
			foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
				return new TextAsset(Path.GetFileName(path), File.ReadAllText(file)) as T;
			return null;
		}
	}

	// A real HTTP GET, done in the background while the frames run.
	public class WWW
	{
		public readonly string url;
		volatile bool done;
		byte[] body;
		string failure;

		public WWW(string url)
		{
			this.url = url;
			Task.Run(Fetch);
		}

		async Task Fetch()
		{
			try
			{
				using (HttpClient client = new HttpClient())
				{
					client.Timeout = TimeSpan.FromSeconds(20);
					using (HttpResponseMessage response = await client.GetAsync(url))
					{
						body = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done && body != null ? body : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public string data { get { return text; } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	// A plain stand-in for the platform's sign-in: the local user signs in at once.
	public class LocalUser
	{
		public void Authenticate(Action<bool> callback)
		{
			// The callback gets true at once in this stub, unlike Unity, where the platform
			// answers and can refuse.
			callback(true);
		}
	}

	public static class Social
	{
		public static LocalUser localUser = new LocalUser();

		/// <summary>How often the leaderboard was asked for, as nothing is shown.</summary>
		public static int leaderboardShown;

		public static void ShowLeaderboardUI()
		{
			leaderboardShown++;
			Debug.Log("Social: leaderboard shown");
		}

		/// <summary>The progress last reported for each achievement; the report always succeeds.</summary>
		public static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			achievements[achievementID] = progress;
			callback(true);
		}
	}

	public enum KeyCode
	{
		/// <summary>
		/// Only these ten keys exist, numbered from zero, while Unity's KeyCode has many more with
		/// other numbers; Space is 32 there.
		/// </summary>
		Space, Escape, UpArrow, DownArrow, LeftArrow, RightArrow, C,
		JoystickButton0, JoystickButton1, JoystickButton6
	}

	public enum DeviceOrientation { Unknown, PortraitUpsideDown, FaceDown }

	public enum ScreenOrientation { LandscapeLeft, AutoRotation }

	// The keys, buttons and axes the host side holds down.
	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly bool[] mouse = new bool[3], mouseBefore = new bool[3], mouseDown = new bool[3];

		public static Vector3 mousePosition;
		public static DeviceOrientation deviceOrientation;
		public static bool touchSupported;
		public static string[] joystickNames = new string[0];

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		/// <summary>
		/// This stub returns the value last set, unsmoothed, while Unity reads the input manager's
		/// axes and smooths key input.
		/// </summary>
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }
		public static bool GetMouseButton(int button) { return mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
		public static string[] GetJoystickNames() { return joystickNames; }

		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetMouseButton(int button, bool down) { mouse[button] = down; }

		internal static void NewFrame()
		{
			for (int i = 0; i < mouse.Length; i++)
			{
				mouseDown[i] = mouse[i] && !mouseBefore[i];
				mouseBefore[i] = mouse[i];
			}
		}

		internal static void Reset()
		{
			keys.Clear();
			axes.Clear();
			for (int i = 0; i < mouse.Length; i++) mouse[i] = mouseBefore[i] = mouseDown[i] = false;
			mousePosition = Vector3.zero;
			deviceOrientation = DeviceOrientation.Unknown;
			touchSupported = false;
			joystickNames = new string[0];
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed here, while Unity reports the real window.
		/// </summary>
		public static int width = 1280, height = 720;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public static class SystemInfo
	{
		public static string deviceModel = "PC";
	}

	// A real PNG of a blank image, for screenshots of a screen that is never drawn.
	static class Png
	{
		static uint[] table;

		public static byte[] Encode(int width, int height)
		{
			byte[] raw = new byte[(width * 4 + 1) * height];
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			Big(header, 0, (uint)width);
			Big(header, 4, (uint)height);
			header[8] = 8;	// bits per channel
			header[9] = 6;	// RGBA
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Big(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[12 + data.Length];
			Big(b, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			Array.Copy(data, 0, b, 8, data.Length);
			Big(b, 8 + data.Length, Crc(b, 4, 4 + data.Length));
			s.Write(b, 0, b.Length);
		}

		static uint Crc(byte[] b, int start, int count)
		{
			if (table == null)
			{
				table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
			}
			uint crc = 0xFFFFFFFF;
			for (int i = start; i < start + count; i++) crc = table[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFF;
		}
	}
}
