// Not Unity's API: the host-facing side of the engine stand-in. The host (player/ or a test)
// registers scenes and prefabs, steps fixed frames and delivers the device's events; the engine
// runs the life cycle, coroutines, Invoke and destroys as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameStep = 1f / 30f;

		public static Action<string> log = Console.WriteLine;
		public static List<string> errors = new List<string>();
		internal static int frame;

		internal static List<GameObject> roots = new List<GameObject>();
		internal static int building;
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Pending> invokes = new List<Pending>();
		static List<Pending> destroys = new List<Pending>();
		static List<Pending> scheduled = new List<Pending>();
		static Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static List<Scene> scenes = new List<Scene>();
		static Scene pendingScene;
		static AsyncOperation pendingOperation;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static bool deviceLandscape;

		internal sealed class Pending
		{
			internal Object target;
			internal string method;
			internal float time;
			internal Action action;

			internal Pending(Object target, string method, float time)
			{
				this.target = target;
				this.method = method;
				this.time = time;
			}
		}

		internal sealed class Scene
		{
			internal int index;
			internal string name;
			internal Action build;
		}

		public static string loadedLevelName { get; private set; }

		public static void RegisterScene(int index, string name, Action build)
		{
			Scene scene = new Scene();
			scene.index = index;
			scene.name = name;
			scene.build = build;
			scenes.Add(scene);
		}

		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			prefabBuilders[path] = build;
			prefabs.Remove(path);
		}

		public static void SetDataPath(string path)
		{
			System.IO.Directory.CreateDirectory(path);
			Application.persistentDataPath = path;
			PlayerPrefs.Reload();
		}

		public static void LoadScene(int index)
		{
			LoadNow(FindScene(index));
		}

		public static void Run(float seconds)
		{
			// Seconds round to a whole number of Steps: Run(1f) makes 30 and Run(0.01f) makes
			// none.
			int frames = Mathf.RoundToInt(seconds / FrameStep);
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		public static void Step()
		{
			frame++;
			Time.Advance();
			ApplyOrientation();
			foreach (Pending p in scheduled.ToArray())
			{
				if (p.time <= Time.realtimeSinceStartup)
				{
					scheduled.Remove(p);
					p.action();
				}
			}
			if (pendingOperation != null && !pendingOperation.isDone)
			{
				// From 0, progress climbs 0.3 a Step and stops at 0.9. With allowSceneActivation
				// set, the scene loads at the end of the third Step, and then isDone and a
				// progress of 1 follow. With it cleared, progress waits at 0.9, as in Unity,
				// though Unity's progress tracks real loading.
				pendingOperation.progress = Mathf.Min(0.9f, pendingOperation.progress + 0.3f);
				if (pendingOperation.progress >= 0.9f && pendingOperation.allowSceneActivation)
				{
					pendingScene = pendingOperation.scene;
				}
			}
			foreach (Behaviour b in LiveBehaviours())
			{
				if (!b.started && IsLive(b))
				{
					b.started = true;
					Call(b, "Start", null);
				}
			}
			foreach (Behaviour b in LiveBehaviours())
			{
				if (b.started && IsLive(b))
				{
					Call(b, "Update", null);
				}
			}
			foreach (Pending p in invokes.ToArray())
			{
				if (p.time <= Time.time && invokes.Remove(p) && p.target)
				{
					Call((Component)p.target, p.method, null);
				}
			}
			RunCoroutines(false);
			foreach (Behaviour b in LiveBehaviours())
			{
				if (b.started && IsLive(b))
				{
					Call(b, "LateUpdate", null);
				}
			}
			RunCoroutines(true);
			foreach (Pending p in destroys.ToArray())
			{
				if (p.time <= Time.time)
				{
					destroys.Remove(p);
					DestroyNow(p.target);
				}
			}
			Input.EndFrame();
			if (pendingScene != null)
			{
				Scene scene = pendingScene;
				pendingScene = null;
				LoadNow(scene);
				if (pendingOperation != null)
				{
					pendingOperation.progress = 1f;
					pendingOperation.isDone = true;
					pendingOperation = null;
				}
			}
		}

		public static void After(float seconds, Action action)
		{
			Pending p = new Pending(null, null, Time.realtimeSinceStartup + seconds);
			p.action = action;
			scheduled.Add(p);
		}

		/// <summary>
		/// The app goes to the background (saving the prefs, as Unity does) or comes back.
		/// </summary>
		public static void Pause(bool paused)
		{
			if (paused)
			{
				PlayerPrefs.Save();
			}
			foreach (Component c in LiveComponents(true))
			{
				if (c is MonoBehaviour)
				{
					Call(c, "OnApplicationPause", paused);
				}
			}
		}

		public static void Quit()
		{
			foreach (Component c in LiveComponents(true))
			{
				if (c is MonoBehaviour)
				{
					Call(c, "OnApplicationQuit", null);
				}
			}
			PlayerPrefs.Save();
		}

		public static void Rotate(bool landscape)
		{
			deviceLandscape = landscape;
		}

		public static void SetReachability(NetworkReachability reachability)
		{
			Application.internetReachability = reachability;
		}

		static void ApplyOrientation()
		{
			bool landscape = Screen.width > Screen.height;
			if (landscape == deviceLandscape)
			{
				return;
			}
			// A turn takes effect on the next Step, and only when autorotation to that side is
			// allowed; width and height then swap, so 768 by 1024 becomes 1024 by 768.
			if (deviceLandscape ? Screen.autorotateToLandscapeLeft : Screen.autorotateToPortrait)
			{
				int width = Screen.width;
				Screen.width = Screen.height;
				Screen.height = width;
				Screen.orientation = deviceLandscape ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
			}
		}

		public static List<GameObject> Roots()
		{
			return new List<GameObject>(roots);
		}

		internal static void Print(string message)
		{
			if (log != null)
			{
				log(message);
			}
		}

		static Scene FindScene(object level)
		{
			foreach (Scene scene in scenes)
			{
				// level is an int index or a scene name; an unknown one logs Unity's
				// build-settings error and gives null, which LoadNow ignores.
				if (level.Equals(scene.index) || level.Equals(scene.name))
				{
					return scene;
				}
			}
			Debug.LogError("Level '" + level + "' couldn't be loaded because it has not been added to the build settings.");
			return null;
		}

		internal static void RequestLoad(object level)
		{
			pendingScene = FindScene(level);
		}

		internal static AsyncOperation RequestLoadAsync(string name)
		{
			pendingOperation = new AsyncOperation();
			pendingOperation.scene = FindScene(name);
			return pendingOperation;
		}

		static void LoadNow(Scene scene)
		{
			if (scene == null)
			{
				return;
			}
			foreach (GameObject root in roots.ToArray())
			{
				if (!root.keepOnLoad)
				{
					DestroyNow(root);
				}
			}
			// Roots present before the build are left out, so only the new scene's roots are
			// synced. Their Awake and OnEnable run once the whole scene is built, since building
			// held Sync back.
			List<GameObject> before = new List<GameObject>(roots);
			building++;
			try
			{
				scene.build();
			}
			finally
			{
				building--;
			}
			loadedLevelName = scene.name;
			foreach (GameObject root in roots.ToArray())
			{
				if (!before.Contains(root))
				{
					Sync(root);
				}
			}
		}

		internal static GameObject LoadPrefab(string path)
		{
			GameObject prefab;
			if (prefabs.TryGetValue(path, out prefab))
			{
				return prefab;
			}
			Func<GameObject> build;
			if (!prefabBuilders.TryGetValue(path, out build))
			{
				return null;
			}
			building++;
			try
			{
				prefab = build();
			}
			finally
			{
				building--;
			}
			MarkAsset(prefab);
			prefabs[path] = prefab;
			return prefab;
		}

		internal static void MarkAsset(GameObject go)
		{
			go.asset = true;
			roots.Remove(go);
			foreach (Transform child in go.transform.children)
			{
				MarkAsset(child.gameObject);
			}
		}

		static bool IsLive(Behaviour b)
		{
			return !b.destroyed && b.enabledValue && b.enableSignalled && b.owner.live;
		}

		internal static List<Component> LiveComponents(bool includeDisabled)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject root in roots.ToArray())
			{
				CollectLive(root, includeDisabled, found);
			}
			return found;
		}

		static void CollectLive(GameObject go, bool includeDisabled, List<Component> found)
		{
			if (go.destroyed || !go.live)
			{
				return;
			}
			foreach (Component c in go.components)
			{
				Behaviour b = c as Behaviour;
				if (!c.destroyed && (includeDisabled || b == null || b.enabledValue))
				{
					found.Add(c);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				CollectLive(child.gameObject, includeDisabled, found);
			}
		}

		static List<Behaviour> LiveBehaviours()
		{
			List<Behaviour> found = new List<Behaviour>();
			foreach (Component c in LiveComponents(false))
			{
				if (c is Behaviour)
				{
					found.Add((Behaviour)c);
				}
			}
			return found;
		}

		internal static void Sync(GameObject go)
		{
			if (building > 0)
			{
				return;
			}
			bool now = go.activeInHierarchy;
			if (now != go.live)
			{
				go.live = now;
				foreach (Component c in go.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null || b.destroyed)
					{
						continue;
					}
					// An Awake or OnEnable above may deactivate this object again; the remaining
					// components then get no call.
					if (go.live != now)
					{
						break;
					}
					if (now)
					{
						Wake(b);
					}
					else
					{
						Disable(b);
					}
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				Sync(child.gameObject);
			}
		}

		static void Wake(Behaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake", null);
			}
			if (b.enabledValue && !b.enableSignalled && b.owner.live && !b.destroyed)
			{
				b.enableSignalled = true;
				Call(b, "OnEnable", null);
			}
		}

		static void Disable(Behaviour b)
		{
			if (b.enableSignalled)
			{
				b.enableSignalled = false;
				Call(b, "OnDisable", null);
			}
			StopCoroutines(b as MonoBehaviour, null);
		}

		internal static void Attached(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && building == 0 && c.gameObject.live)
			{
				Wake(b);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (building > 0 || !b.owner.live || !b.awoken)
			{
				return;
			}
			if (b.enabledValue && !b.enableSignalled)
			{
				b.enableSignalled = true;
				Call(b, "OnEnable", null);
			}
			else if (!b.enabledValue && b.enableSignalled)
			{
				b.enableSignalled = false;
				Call(b, "OnDisable", null);
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
			{
				return found;
			}
			// Searches from the type up through its base types for the first method of that name
			// with at most one parameter; the answer, null included, is cached per type and name.
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
					{
						found = m;
						break;
					}
				}
			}
			methods[key] = found;
			return found;
		}

		internal static bool Call(Component target, string name, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null)
			{
				return false;
			}
			try
			{
				// A one-parameter message receives arg, such as the pause flag. A message that
				// returns IEnumerator, like a Start written as a coroutine, runs as a coroutine,
				// as in Unity.
				object result = m.Invoke(target, m.GetParameters().Length == 1 ? new object[] { arg } : null);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && target is MonoBehaviour)
				{
					StartCoroutine((MonoBehaviour)target, routine, null);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.methodName = name;
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			if (owner == null)
			{
				return;
			}
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (ReferenceEquals(c.owner, owner) && (name == null || c.methodName == name))
				{
					c.done = true;
					coroutines.Remove(c);
				}
			}
		}

		static void Advance(Coroutine c)
		{
			c.waitingOn = null;
			bool more = false;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			if (c.done)
			{
				return;
			}
			if (!more)
			{
				c.done = true;
				coroutines.Remove(c);
				foreach (Coroutine waiter in c.waiters.ToArray())
				{
					if (!waiter.done && waiter.waitingOn == c)
					{
						Advance(waiter);
					}
				}
				return;
			}
			object y = c.routine.Current;
			c.yieldFrame = frame;
			c.waitingOn = y;
			WaitForSeconds wait = y as WaitForSeconds;
			if (wait != null)
			{
				c.resumeTime = Time.time + wait.seconds;
			}
			Coroutine child = y as Coroutine;
			if (child != null && !child.done)
			{
				child.waiters.Add(c);
			}
		}

		static bool Due(Coroutine c, bool endOfFrame)
		{
			object y = c.waitingOn;
			// A routine never resumes in the Step it yielded in, so yield null waits one Step;
			// only WaitForEndOfFrame resumes in the same Step, after LateUpdate.
			if (y is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame || c.yieldFrame >= frame)
			{
				return false;
			}
			if (y is WaitForSeconds)
			{
				return Time.time >= c.resumeTime;
			}
			if (y is Coroutine)
			{
				return ((Coroutine)y).done;
			}
			if (y is AsyncOperation)
			{
				return ((AsyncOperation)y).isDone;
			}
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && Due(c, endOfFrame))
				{
					Advance(c);
				}
			}
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			destroys.Add(new Pending(obj, null, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				Transform parent = go.transform.parentTransform;
				if (parent != null)
				{
					parent.children.Remove(go.transform);
				}
				roots.Remove(go);
				List<GameObject> tree = new List<GameObject>();
				CollectTree(go, tree);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray())
					{
						if (c is Behaviour)
						{
							Disable((Behaviour)c);
						}
					}
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray())
					{
						TearDown(c);
					}
					g.live = false;
					g.destroyed = true;
				}
			}
			else if (component != null)
			{
				if (component is Transform)
				{
					return;
				}
				if (component is Behaviour)
				{
					Disable((Behaviour)component);
				}
				TearDown(component);
				component.owner.components.Remove(component);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void CollectTree(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.children)
			{
				CollectTree(child.gameObject, tree);
			}
		}

		static void TearDown(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b.awoken && !b.destroyed)
			{
				Call(b, "OnDestroy", null);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb, null);
				mb.CancelInvoke();
			}
			c.destroyed = true;
		}

		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy;
			building++;
			try
			{
				copy = CloneTree(original, null, map);
				copy.name = original.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component)
					{
						CopyFields(pair.Key, pair.Value, map);
					}
				}
				copy.transform.localPositionValue = original.transform.position;
				copy.transform.localScaleValue = original.transform.lossyScale;
			}
			finally
			{
				building--;
			}
			Sync(copy);
			return copy;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.layer = original.layer;
			copy.tag = original.tag;
			copy.activeSelfValue = original.activeSelfValue;
			map[original] = copy;
			map[original.transform] = copy.transform;
			if (parent != null)
			{
				roots.Remove(copy);
				copy.transform.parentTransform = parent;
				parent.children.Add(copy.transform);
			}
			foreach (Component c in original.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.owner = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in original.transform.children)
			{
				if (!child.destroyed)
				{
					CloneTree(child.gameObject, copy.transform, map);
				}
			}
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// As Unity's serializer does, this copies only fields that are public or
					// marked SerializeField and are neither readonly nor NonSerialized. A
					// reference into the cloned tree is pointed at its copy; any other reference
					// stays shared.
					if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
					{
						continue;
					}
					object value;
					if (TryCopy(f.FieldType, f.GetValue(from), map, out value))
					{
						f.SetValue(to, value);
					}
				}
			}
		}

		static bool Serializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 && Serializable(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Serializable(type.GetGenericArguments()[0]);
			}
			// Other classes qualify only when marked Serializable and not a delegate, abstract or
			// generic; TryCopy then builds them as new instances, field by field.
			return type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !type.IsAbstract && !type.IsGenericType;
		}

		static bool TryCopy(Type type, object value, Dictionary<Object, Object> map, out object result)
		{
			result = null;
			if (!Serializable(type))
			{
				return false;
			}
			if (value == null)
			{
				return true;
			}
			Object o = value as Object;
			IList list = value as IList;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				result = map.TryGetValue(o, out mapped) ? mapped : o;
			}
			else if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object element;
					TryCopy(type.GetElementType(), source.GetValue(i), map, out element);
					copy.SetValue(element, i);
				}
				result = copy;
			}
			else if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
				{
					object element;
					TryCopy(type.GetGenericArguments()[0], item, map, out element);
					copy.Add(element);
				}
				result = copy;
			}
			else if (type.IsValueType || type == typeof(string))
			{
				result = value;
			}
			else
			{
				result = Activator.CreateInstance(type, true);
				CopyFields(value, result, map);
			}
			return true;
		}
	}
}
