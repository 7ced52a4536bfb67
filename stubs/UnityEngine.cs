// Stand-in for the Unity engine (UnityEngine), which can't run here: not a rebuild, only the types and members
// that the game's scripts call, with behaviour enough for the game to run. A scene of GameObjects, Unity's frame
// order (Awake, Start, Update, coroutines and Invokes, LateUpdate) at 60 frames a second of game time, 2D box
// colliders and raycasts, input that the host sets, PlayerPrefs kept in a file, Resources from the build's folder.
// Host is the one entry for the host program (player/, tests), which Unity has no public name for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {

	public class SerializeField : Attribute {}
	public class HideInInspector : Attribute {}

	public enum KeyCode { None, Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum SystemLanguage { English, Russian, Ukrainian, Belarusian }

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y){ this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 right { get { return new Vector2(1, 0); } }
		public static implicit operator Vector3(Vector2 v){ return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v){ return new Vector2(v.x, v.y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z = 0){ this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator +(Vector3 a, Vector3 b){ return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b){ return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d){ return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 Scale(Vector3 a, Vector3 b){ return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
	}

	public struct Quaternion {
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a){ this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf {
		public static float Max(float a, float b){ return Math.Max(a, b); }
		public static int RoundToInt(float f){ return (int)Math.Round(f); }
	}

	public static class Random {
		static System.Random random = new System.Random();
		public static int Range(int min, int max){ return random.Next(min, max); }
	}

	public static class Debug {
		public static void Log(object message){ Console.WriteLine(message); }
	}

	public static class Time {
		public static int frameCount { get; internal set; }
		/// <summary>
		/// Fixed at a sixtieth of a second, and realtimeSinceStartup follows the frame count, where
		/// Unity measures real time.
		/// </summary>
		public static float deltaTime { get { return 1 / 60f; } }
		public static float realtimeSinceStartup { get { return frameCount / 60f; } }
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 480 by 800 and settable, where Unity reports the real screen.
		/// </summary>
		public static int width = 480;
		public static int height = 800;
	}

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input {
		internal static Touch[] current = new Touch[0];
		internal static bool mouseUp;
		internal static KeyCode key;
		public static Touch[] touches { get { return current; } }
		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int index){ return current[index]; }
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetMouseButtonUp(int button){ return button == 0 && mouseUp; }
		public static bool GetKeyDown(KeyCode k){ return key == k; }
	}

	public static class Application {
		// The user's local data folder, unless the host points it elsewhere.
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Piano II");

		public static SystemLanguage systemLanguage {
			get {
				// Read from the LANG environment variable, unlike Unity, which asks the operating
				// system.
				string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
				if(lang.StartsWith("ru")) return SystemLanguage.Russian;
				if(lang.StartsWith("uk")) return SystemLanguage.Ukrainian;
				if(lang.StartsWith("be")) return SystemLanguage.Belarusian;
				return SystemLanguage.English;
			}
		}

		public static void Quit(){ Host.quit = true; }
		/// <summary>
		/// Prints the URL instead of opening it.
		/// </summary>
		public static void OpenURL(string url){ Console.WriteLine("open " + url); }
	}

	public static class PlayerPrefs {
		internal static Dictionary<string, string> prefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Prefs {
			get {
				if(prefs == null){
					// Kept as strings in a JSON file under persistentDataPath and written on every
					// Set, where Unity keeps its own store and writes it on Save or quit.
					prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				}
				return prefs;
			}
		}

		static string Get(string key){ string value; return Prefs.TryGetValue(key, out value) ? value : null; }

		static void Set(string key, object value){
			Prefs[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
		}

		public static int GetInt(string key, int defaultValue = 0){ return Get(key) == null ? defaultValue : int.Parse(Get(key)); }
		public static float GetFloat(string key, float defaultValue = 0){ return Get(key) == null ? defaultValue : float.Parse(Get(key), CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = ""){ return Get(key) ?? defaultValue; }
		public static void SetInt(string key, int value){ Set(key, value); }
		public static void SetFloat(string key, float value){ Set(key, value); }
		public static void SetString(string key, string value){ Set(key, value); }
	}

	public static class Resources {
		public static Object Load(string path){
			// Reads only .txt files from a Resources folder beside the build, as TextAssets, where
			// Unity loads assets of any type.
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
		}
	}

	public class Object {
		public string name { get; set; }

		/// <summary>
		/// Copies only GameObjects, and copies every instance field of each component, private ones
		/// included, where Unity copies serialized fields.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original as GameObject;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = Copy(source, null, copies);
			// The copy's fields point at the copy's own children and components.
			foreach(KeyValuePair<Object, Object> pair in copies){
				if(!(pair.Key is Component) || pair.Key is Transform) continue;
				for(Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType){
					foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)){
						object value = field.GetValue(pair.Key);
						Object mapped;
						field.SetValue(pair.Value, value is Object && copies.TryGetValue((Object)value, out mapped) ? mapped : value);
					}
				}
			}
			Host.Wake(copy);
			return copy as T;
		}

		/// <summary>
		/// The rotation is ignored.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			T copy = Instantiate(original);
			(copy as GameObject).transform.position = position;
			return copy;
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> copies){
			GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localScale = source.transform.localScale;
			foreach(Component component in source.components){
				// Found by tag and checked as active from `Host.objects`.
				if(component is Transform) continue;
				Component added = (Component)Activator.CreateInstance(component.GetType());
				added.gameObject = copy;
				copy.components.Add(added);
				copies[component] = added;
			}
			foreach(Transform child in source.transform.children){
				Copy(child.gameObject, copy.transform, copies);
			}
			return copy;
		}

		/// <summary>
		/// Takes only GameObjects and removes them at once, where Unity also destroys components
		/// and defers destruction to the end of the frame.
		/// </summary>
		public static void Destroy(Object obj){
			GameObject go = obj as GameObject;
			foreach(Transform child in go.transform.children.ToList()){
				Destroy(child.gameObject);
			}
			go.transform.SetParent(null, false);
			go.destroyed = true;
			Host.objects.Remove(go);
		}
	}

	public sealed class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		internal bool active = true;
		internal bool destroyed;
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name){
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Host.objects.Add(this);
		}

		public Transform transform { get; private set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value){
			active = value;
			Host.Wake(this);
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			Host.Wake(this);
			return component;
		}
	}

	public class Component : Object {
		internal bool awoken;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public bool CompareTag(string tag){ return gameObject.tag == tag; }
		internal virtual void OnAwake(){}
	}

	public class Transform : Component {
		Transform parent_;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parent_; } }

		internal Vector3 lossyScale { get { return parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale); } }

		// A child's world position is its parent's position plus the parent's scale times its local position.
		public Vector3 position {
			get { return parent_ == null ? localPosition : parent_.position + Vector3.Scale(parent_.lossyScale, localPosition); }
			set {
				if(parent_ == null){
					localPosition = value;
				} else {
					Vector3 d = value - parent_.position, s = parent_.lossyScale;
					localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
				}
			}
		}

		public void SetParent(Transform parent, bool worldPositionStays){
			Vector3 world = position;
			if(parent_ != null) parent_.children.Remove(this);
			parent_ = parent;
			if(parent != null) parent.children.Add(this);
			if(worldPositionStays) position = world;
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds){ this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public void StartCoroutine(IEnumerator routine){ Step(routine); }

		public void Invoke(string methodName, float time){ Host.timers.Add(new Host.Timer { behaviour = this, method = methodName, frame = Host.FrameAfter(time) }); }

		internal void Step(IEnumerator routine){
			if(routine.MoveNext()){
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				Host.timers.Add(new Host.Timer { behaviour = this, routine = routine, frame = Host.FrameAfter(wait == null ? 0 : wait.seconds) });
			}
		}

		// Calls the behaviour's own method of that name, private ones too, as Unity's messages do.
		internal void Send(string methodName){
			string key = GetType().FullName + "." + methodName;
			MethodInfo method;
			if(!methods.TryGetValue(key, out method)){
				method = methods[key] = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			}
			if(method == null) return;
			try {
				method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
			} catch(Exception e){
				Console.Error.WriteLine(e);
			}
		}

		internal bool live { get { return enabled && gameObject.activeInHierarchy; } }

		internal override void OnAwake(){ Send("Awake"); }
	}

	public class Camera : Behaviour {
		public bool orthographic = true;
		public float orthographicSize = 5;

		public static Camera main {
			get {
				GameObject go = Host.objects.FirstOrDefault(o => o.tag == "MainCamera" && o.activeInHierarchy);
				return go == null ? null : go.GetComponent<Camera>();
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p){
			Vector3 c = transform.position;
			float h = orthographicSize * 2, w = h * Screen.width / Screen.height;
			return new Vector3(c.x + (p.x / Screen.width - 0.5f) * w, c.y + (p.y / Screen.height - 0.5f) * h, c.z + p.z);
		}
	}

	public class Collider2D : Behaviour {}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
		public Vector2 offset;
	}

	public struct RaycastHit2D {
		public Collider2D collider;
	}

	public static class Physics2D {
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask){
			return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
		}

		// Box colliders of active objects on the mask's layers that the ray from origin over distance meets:
		// nearest first, and where several hold the same point, the one nearest the camera (lowest z).
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask){
			List<KeyValuePair<Vector2, Collider2D>> hits = new List<KeyValuePair<Vector2, Collider2D>>();
			foreach(GameObject go in Host.objects){
				if(!go.activeInHierarchy || (layerMask & 1 << go.layer) == 0) continue;
				foreach(BoxCollider2D box in go.components.OfType<BoxCollider2D>()){
					Vector3 p = box.transform.position, s = box.transform.lossyScale;
					float cx = p.x + s.x * box.offset.x, cy = p.y + s.y * box.offset.y;
					float hx = Math.Abs(s.x * box.size.x) / 2, hy = Math.Abs(s.y * box.size.y) / 2;
					float t0 = 0, t1 = distance;
					if(box.enabled && Slab(origin.x, direction.x, cx - hx, cx + hx, ref t0, ref t1) && Slab(origin.y, direction.y, cy - hy, cy + hy, ref t0, ref t1)){
						hits.Add(new KeyValuePair<Vector2, Collider2D>(new Vector2(t0, p.z), box));
					}
				}
			}
			return hits.OrderBy(h => h.Key.x).ThenBy(h => h.Key.y).Select(h => new RaycastHit2D { collider = h.Value }).ToArray();
		}

		static bool Slab(float origin, float direction, float min, float max, ref float t0, ref float t1){
			if(direction == 0) return origin >= min && origin <= max;
			float a = (min - origin) / direction, b = (max - origin) / direction;
			t0 = Math.Max(t0, Math.Min(a, b));
			t1 = Math.Min(t1, Math.Max(a, b));
			return t0 <= t1;
		}
	}

	public class Sprite : Object {}

	public class TextAsset : Object {
		public string text;
	}

	public class AudioClip : Object {}

	public static class AudioListener {
		public static float volume = 1;
	}

	public class AudioSource : Behaviour {
		// No sound is made: the clip's name is printed, unless the listener's volume is off.
		public void PlayOneShot(AudioClip clip){
			if(AudioListener.volume > 0) Console.WriteLine("sound " + clip.name);
		}
	}

	public class SpriteRenderer : Behaviour {
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Animator : Behaviour {
		// The triggers that are set, kept so that the host can show them.
		public readonly HashSet<string> triggers = new HashSet<string>();
		public void SetTrigger(string name){ triggers.Add(name); }
		public void ResetTrigger(string name){ triggers.Remove(name); }
	}

	public class ParticleSystem : Component {
		public float duration = 1;
		public bool playOnAwake = true;
		int started = -1;

		public void Play(){ started = Time.frameCount; }
		/// <summary>
		/// No particles are simulated: it counts as alive for duration seconds' worth of frames
		/// after Play.
		/// </summary>
		public bool IsAlive(){ return started >= 0 && Time.frameCount - started < duration * 60; }
		internal override void OnAwake(){ if(playOnAwake) Play(); }
	}

	// The host's entry: the scene's objects, start afresh, load, frames and input.
	public static class Host {
		internal class Timer {
			public MonoBehaviour behaviour;
			public IEnumerator routine;
			public string method;
			public int frame;
		}

		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Timer> timers = new List<Timer>();
		static bool loaded;
		public static bool quit;

		// An empty scene, time and input, and PlayerPrefs read anew from their file.
		public static void Reset(){
			objects.Clear();
			timers.Clear();
			loaded = false;
			quit = false;
			Time.frameCount = 0;
			Input.current = new Touch[0];
			Input.mouseUp = false;
			Input.key = KeyCode.None;
			AudioListener.volume = 1;
			PlayerPrefs.prefs = null;
		}

		// The scene is loaded: its active objects awake, in the order they were made.
		public static void Load(){
			loaded = true;
			foreach(GameObject go in objects.ToList()){
				Wake(go);
			}
		}

		internal static void Wake(GameObject go){
			if(!loaded || !go.activeInHierarchy) return;
			foreach(Component component in go.components.ToList()){
				if(component.awoken) continue;
				component.awoken = true;
				component.OnAwake();
			}
			foreach(Transform child in go.transform.children.ToList()){
				Wake(child.gameObject);
			}
		}

		internal static int FrameAfter(float seconds){ return Time.frameCount + Math.Max(1, (int)Math.Round(seconds * 60)); }

		public static void Frame(){
			Time.frameCount++;
			List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			foreach(MonoBehaviour b in behaviours){
				if(b.live && !b.started){
					b.started = true;
					b.Send("Start");
				}
			}
			foreach(MonoBehaviour b in behaviours){
				if(b.live && b.started) b.Send("Update");
			}
			foreach(Timer timer in timers.ToList()){
				// A coroutine of an inactive object waits here until the object is active again,
				// where Unity stops it.
				if(timer.frame > Time.frameCount || !timer.behaviour.gameObject.activeInHierarchy) continue;
				timers.Remove(timer);
				if(timer.routine != null){
					timer.behaviour.Step(timer.routine);
				} else {
					timer.behaviour.Send(timer.method);
				}
			}
			foreach(MonoBehaviour b in behaviours){
				if(b.live && b.started) b.Send("LateUpdate");
			}
			Input.key = KeyCode.None;
			Input.mouseUp = false;
			if(Input.current.Length > 0){
				Input.current = Input.current[0].phase == TouchPhase.Ended ? new Touch[0] : new[] { new Touch { position = Input.current[0].position, phase = TouchPhase.Stationary } };
			}
		}

		// One finger, as on a phone; the mouse follows it, as Unity derives it from the first touch.
		public static void Touch(TouchPhase phase, Vector2 position){
			Input.current = new[] { new Touch { position = position, phase = phase } };
			Input.mousePosition = position;
			Input.mouseUp = phase == TouchPhase.Ended;
		}

		public static void Key(KeyCode key){ Input.key = key; }
	}
}
