// Stand-in for Unity's static services: Time, Application, Screen, Input, PlayerPrefs (a real
// store in a file), Resources (text files, registered prefabs, blank art), Debug and the device
// types, with the enums and attributes the game uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's static services for a headless host. Time moves by Host.FrameStep on each
	/// Advance. PlayerPrefs keeps typed values as strings in a JSON file under persistentDataPath.
	/// Resources reads text files from a folder, takes prefabs from Host and returns placeholder
	/// art.
	/// </summary>
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum RuntimePlatform
	{
		Android,
		IPhonePlayer
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public enum KeyCode
	{
		None,
		Escape
	}

	public enum AndroidActivityIndicatorStyle
	{
		DontShow = -1,
		Large = 0
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type type;

		public RequireComponent(Type type)
		{
			this.type = type;
		}
	}

	public static class Time
	{
		static float scale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		internal static void Advance()
		{
			unscaledDeltaTime = Host.FrameStep;
			deltaTime = Host.FrameStep * scale;
			time += deltaTime;
			realtimeSinceStartup += Host.FrameStep;
		}
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		internal Host.Scene scene;

		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; }
	}

	public static class Application
	{
		public static string persistentDataPath { get; internal set; }
		public static NetworkReachability internetReachability { get; internal set; }

		static Application()
		{
			persistentDataPath = Directory.GetCurrentDirectory();
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		/// <summary>
		/// Fixed to Android in this stub, whereas Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static string loadedLevelName
		{
			get { return Host.loadedLevelName; }
		}

		public static void LoadLevel(int index)
		{
			Host.RequestLoad(index);
		}

		public static void LoadLevel(string name)
		{
			Host.RequestLoad(name);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return Host.RequestLoadAsync(name);
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
		public static ScreenOrientation orientation { get; internal set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }

		static Screen()
		{
			width = 768;
			height = 1024;
			orientation = ScreenOrientation.Portrait;
		}

		/// <summary>
		/// The fullscreen flag is ignored in this stub; only the width and height are stored.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Input
	{
		static HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static int touchCount { get; set; }

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static void PressKey(KeyCode key)
		{
			down.Add(key);
		}

		internal static void EndFrame()
		{
			down.Clear();
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		internal static void Reload()
		{
			values = null;
		}

		static string Get(string key, char type)
		{
			string value;
			if (Values.TryGetValue(key, out value) && value[0] == type)
			{
				return value.Substring(2);
			}
			return null;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = "i:" + value;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = "f:" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
		}

		public static void SetString(string key, string value)
		{
			Values[key] = "s:" + value;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value = Get(key, 'i');
			return value == null ? defaultValue : int.Parse(value);
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string value = Get(key, 'f');
			return value == null ? defaultValue : float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			string value = Get(key, 's');
			return value == null ? defaultValue : value;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	public sealed class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static Dictionary<string, Object> art = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type type)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			if (type == typeof(Object) && path.StartsWith("Sounds/"))
			{
				type = typeof(AudioClip);
			}
			// Unity returns null for an asset that does not exist, but this stub returns a cached
			// blank placeholder of these types for any non-empty path.
			if (type == typeof(AudioClip) || type == typeof(Material) || type == typeof(Texture2D) || type == typeof(Texture))
			{
				return Art(path, type);
			}
			GameObject prefab = Host.LoadPrefab(path);
			if (prefab != null && type.IsAssignableFrom(typeof(GameObject)))
			{
				return prefab;
			}
			string directory = Path.GetDirectoryName(Path.Combine(root, path));
			if (type.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(directory))
			{
				foreach (string file in Directory.GetFiles(directory, Path.GetFileName(path) + ".*"))
				{
					TextAsset asset = new TextAsset();
					asset.name = Path.GetFileName(path);
					asset.text = File.ReadAllText(file);
					return asset;
				}
			}
			return null;
		}

		static Object Art(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object asset;
			if (!art.TryGetValue(key, out asset))
			{
				if (type == typeof(AudioClip))
				{
					asset = new AudioClip();
				}
				else if (type == typeof(Material))
				{
					Material material = new Material();
					material.mainTexture = (Texture)Art(path, typeof(Texture2D));
					asset = material;
				}
				else
				{
					asset = new Texture2D(4, 4);
				}
				asset.name = Path.GetFileName(path);
				art[key] = asset;
			}
			return asset;
		}

		public static void UnloadAsset(Object asset)
		{
		}

		/// <summary>
		/// Already finished on return in this stub, whereas Unity unloads asynchronously.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation();
			operation.isDone = true;
			return operation;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild
		{
			// Always false here, while Unity reports true in development builds.
			get { return false; }
		}

		public static void Log(object message)
		{
			Host.Print(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			Host.Print("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Host.errors.Add(message == null ? "Null" : message.ToString());
			Host.Print("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Host.errors.Add(exception.ToString());
			Host.Print("Exception: " + exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}
	}

	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
		{
		}

		public static void StartActivityIndicator()
		{
		}

		public static void StopActivityIndicator()
		{
		}
	}

	public static class SystemInfo
	{
		public static int systemMemorySize { get; set; }

		static SystemInfo()
		{
			systemMemorySize = 2048;
		}
	}

	public static class AudioListener
	{
		public static float volume { get; set; }

		static AudioListener()
		{
			volume = 1f;
		}
	}
}
