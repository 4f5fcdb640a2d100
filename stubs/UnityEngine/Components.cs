// Stand-in for Unity's built-in components and assets: camera, renderers and materials, blank
// textures (EncodeToPNG writes a real PNG), colliders, audio, Animator and Animation (a clip's
// normalized time advances with game time) and particle systems. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		static List<Camera> enabledCameras = new List<Camera>();

		[SerializeField]
		float size = 5f;

		void OnEnable()
		{
			enabledCameras.Add(this);
		}

		void OnDisable()
		{
			enabledCameras.Remove(this);
		}

		public float orthographicSize
		{
			get { return size; }
			set { size = value; }
		}

		/// <summary>
		/// Read-only here and always the screen's width over its height; Unity's camera aspect can
		/// also be set.
		/// </summary>
		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		public static Camera main
		{
			get
			{
				foreach (Camera c in enabledCameras)
				{
					if (c.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Treats the camera as orthographic and unrotated, unlike Unity: with size 5 and a 768 by
		/// 1024 screen, p.x 768 lands 3.75 to the right of the camera and p.x 384 lands on it.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 center = transform.position;
			float x = center.x + (p.x / Screen.width - 0.5f) * 2f * size * aspect;
			float y = center.y + (p.y / Screen.height - 0.5f) * 2f * size;
			return new Vector3(x, y, center.z + p.z);
		}
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public byte[] EncodeToPNG()
		{
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * 4];
				for (int i = 1; i < row.Length; i++)
				{
					row[i] = 255;
				}
				for (int y = 0; y < height; y++)
				{
					zlib.Write(row, 0, row.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteInt(header, 0, width);
			WriteInt(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", pixels.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteInt(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 12];
			WriteInt(chunk, 0, data.Length);
			for (int i = 0; i < 4; i++)
			{
				chunk[4 + i] = (byte)type[i];
			}
			Array.Copy(data, 0, chunk, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			WriteInt(chunk, data.Length + 8, (int)~crc);
			stream.Write(chunk, 0, chunk.Length);
		}
	}

	public sealed class Material : Object
	{
		public Texture mainTexture;
		public int renderQueue = 3000;
	}

	public class Renderer : Component
	{
		[SerializeField]
		bool enabledValue = true;
		[SerializeField]
		Material materialValue;

		public bool enabled
		{
			get { return enabledValue; }
			set { enabledValue = value; }
		}

		/// <summary>
		/// Returns the stored material, or a new blank one when none is set, and makes no copy;
		/// Unity's renderer.material hands back a per-renderer copy of the shared material.
		/// </summary>
		public Material material
		{
			get
			{
				if (ReferenceEquals(materialValue, null))
				{
					materialValue = new Material();
				}
				return materialValue;
			}
			set { materialValue = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}

	public class Collider : Component
	{
		[SerializeField]
		bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set { enabledValue = value; }
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}

	public sealed class AudioClip : Object
	{
		// A placeholder clip: one second of silence.
		public float length
		{
			get { return 1f; }
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		bool playing;
		float playedAt;

		public bool isPlaying
		{
			get { return playing && !ReferenceEquals(clip, null) && (loop || Time.realtimeSinceStartup - playedAt < clip.length); }
		}

		public void Play()
		{
			playing = true;
			playedAt = Time.realtimeSinceStartup;
		}

		public void Pause()
		{
			playing = false;
		}

		public void Stop()
		{
			playing = false;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string state;

		public float normalizedTime { get; internal set; }

		public bool IsName(string name)
		{
			return state == name;
		}
	}

	public sealed class Animator : Behaviour
	{
		public float speed = 1f;
		AnimatorStateInfo info;

		public void Play(string stateName, int layer, float normalizedTime)
		{
			info.state = stateName;
			info.normalizedTime = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			return info;
		}

		/// <summary>
		/// Advances normalizedTime by deltaTime times speed, as if every state lasted one second;
		/// Unity divides by the state's length.
		/// </summary>
		void Update()
		{
			info.normalizedTime += Time.deltaTime * speed;
		}
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public sealed class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public sealed class AnimationState
	{
		public string name;
		public float length;
		public float normalizedTime;
		public WrapMode wrapMode;
	}

	public sealed class Animation : Behaviour
	{
		[SerializeField]
		AnimationClip defaultClip;
		[SerializeField]
		List<AnimationClip> clips = new List<AnimationClip>();
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState playing;

		public AnimationClip clip
		{
			get { return defaultClip; }
			set { defaultClip = value; }
		}

		public void AddClip(AnimationClip animationClip)
		{
			clips.Add(animationClip);
		}

		/// <summary>
		/// Any name yields a state, built once from a matching clip or with length 1, and Play
		/// always returns true; in Unity an unknown name gives null and Play returns false.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(name, out state))
				{
					state = new AnimationState();
					state.name = name;
					state.length = 1f;
					foreach (AnimationClip c in clips)
					{
						if (c.name == name)
						{
							state.length = c.length;
							state.wrapMode = c.wrapMode;
						}
					}
					if (!ReferenceEquals(defaultClip, null) && defaultClip.name == name)
					{
						state.length = defaultClip.length;
						state.wrapMode = defaultClip.wrapMode;
					}
					states[name] = state;
				}
				return state;
			}
		}

		public bool Play(string name)
		{
			playing = this[name];
			playing.normalizedTime = 0;
			return true;
		}

		public void Sample()
		{
		}

		void Update()
		{
			if (playing != null)
			{
				playing.normalizedTime += Time.deltaTime / playing.length;
				if (playing.normalizedTime >= 1 && playing.wrapMode != WrapMode.Loop)
				{
					playing = null;
				}
			}
		}
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public sealed class ParticleSystem : Component
	{
		public float startDelay;
		public Color startColor = Color.white;
		public float emissionRate = 10f;
		public bool enableEmission = true;

		public void Play()
		{
		}

		public void Clear()
		{
		}
	}
}
