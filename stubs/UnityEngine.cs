// Stand-in for the Unity engine (UnityEngine): the engine types that the plug-in calls, a frame
// loop that the host drives with Engine.Step, and an AssetBundle that reads the JSON bundle file
// described in README.md. Not Unity: nothing is rendered, no physics, no scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideAndDontSave = 61 }

	public class Object
	{
		internal bool destroyed, keptOnLoad;
		/// <summary>
		/// Setting name on a component stores it in this field, but the getter reads the
		/// GameObject's name, so the new name is never seen; in Unity, setting a component's name
		/// renames its GameObject.
		/// </summary>
		string objectName;
		// A component's name is its GameObject's, as in Unity.
		public string name { get => (this as Component)?.gameObject.name ?? objectName; set => objectName = value; }
		public HideFlags hideFlags { get; set; }
		/// <summary>
		/// Two live objects can share a runtime hash code, unlike Unity, where each live object's
		/// instance ID is unique.
		/// </summary>
		public int GetInstanceID() => RuntimeHelpers.GetHashCode(this);
		internal Object Clone() => (Object)MemberwiseClone();

		// A destroyed object is false and equals null, as in Unity.
		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !a && !b;
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object o) => Engine.doomed.Add(o);
		public static void DontDestroyOnLoad(Object o) => o.keptOnLoad = true;
		public static T FindObjectOfType<T>() where T : Object => Engine.Find(typeof(T)) as T;
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Copy(original, parent);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = Engine.Copy(original, null);
			Transform transform = (copy as GameObject)?.transform ?? (copy as Component).transform;
			transform.position = position;
			transform.rotation = rotation;
			return copy;
		}
	}

	public class ScriptableObject : Object { }

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public GameObject(string name = "New Game Object") : this(name, true) { }
		// Assets are built with live false: no Awake, Start or Update, and FindObjectOfType skips them.
		internal GameObject(string name, bool live)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			if (live) Engine.objects.Add(this);
		}
		public Transform transform => (Transform)components[0];
		public T GetComponent<T>() => transform.GetComponent<T>();
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		internal Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			components.Add(component);
			if (Engine.objects.Contains(this)) Engine.Call(component, "Awake");
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => (T)(object)gameObject.components.FirstOrDefault(c => c is T);
		public Component GetComponentInChildren(Type type) => Tree(transform).SelectMany(t => t.gameObject.components).FirstOrDefault(type.IsInstanceOfType);
		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
		public T[] GetComponentsInChildren<T>() => Tree(transform).SelectMany(t => t.gameObject.components).OfType<T>().ToArray();
		public T GetComponentInParent<T>() => GetComponent<T>() is T found ? found : transform.parent ? transform.parent.GetComponentInParent<T>() : default;
		static IEnumerable<Transform> Tree(Transform t) => t.children.SelectMany(Tree).Prepend(t);
	}

	// Positions and rotations are kept in world space; a parent does not carry its children.
	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Transform parent { get => parentTransform; set => SetParent(value, true); }
		public Transform root => parent ? parent.root : this;
		public Vector3 forward => rotation * Vector3.forward;
		/// <summary>
		/// worldPositionStays is ignored, and nothing moves either way because positions are kept
		/// in world space; in Unity, false keeps the local position, so the object moves with its
		/// new parent.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			parentTransform?.children.Remove(this);
			parentTransform = parent;
			parent?.children.Add(this);
		}
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine) => Engine.Run(new Engine.Routine { owner = this, body = routine });
		public void StopCoroutine(IEnumerator routine) => Engine.routines.RemoveAll(r => r.body == routine);
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class WaitUntil
	{
		internal readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
	}

	/// <summary>The frame loop: the host calls Step once a frame.</summary>
	public static class Engine
	{
		internal class Routine { internal MonoBehaviour owner; internal IEnumerator body; internal Func<bool> ready; }
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static readonly List<Routine> routines = new List<Routine>();
		static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		static int frame;

		public static void Step(float seconds)
		{
			Time.deltaTime = seconds;
			Time.time += seconds;
			frame++;
			for (List<MonoBehaviour> fresh; (fresh = Behaviours().Where(started.Add).ToList()).Count > 0;)
				fresh.ForEach(b => Call(b, "Start"));
			Behaviours().ToList().ForEach(b => Call(b, "Update"));
			foreach (Routine routine in routines.ToList())
				if (routines.Contains(routine) && routine.ready()) Resume(routine);
			doomed.ToList().ForEach(Kill);
			doomed.Clear();
		}

		static IEnumerable<MonoBehaviour> Behaviours() => objects.SelectMany(o => o.components).OfType<MonoBehaviour>();
		internal static Component Find(Type type) => objects.SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
		internal static void Call(object target, string method) =>
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(target, null);

		internal static void Run(Routine routine)
		{
			routines.Add(routine);
			Resume(routine);
		}
		static void Resume(Routine routine)
		{
			if (!routine.body.MoveNext())
			{
				routines.Remove(routine);
				return;
			}
			object wait = routine.body.Current;
			int at = frame;
			float end = wait is WaitForSeconds w ? Time.time + w.seconds : 0f;
			routine.ready = wait is WaitUntil until ? until.predicate : () => frame > at && Time.time >= end;
		}

		static void Kill(Object o)
		{
			o.destroyed = true;
			if (o is Component component)
			{
				component.gameObject.components.Remove(component);
				routines.RemoveAll(r => r.owner == component);
			}
			if (!(o is GameObject gameObject)) return;
			gameObject.transform.parent = null;
			objects.Remove(gameObject);
			foreach (Component c in gameObject.components)
			{
				c.destroyed = true;
				routines.RemoveAll(r => r.owner == c);
			}
			gameObject.transform.children.ToList().ForEach(t => Kill(t.gameObject));
		}

		// A live copy of the original's GameObject, its children and components; references inside
		// the copied hierarchy point at the copies.
		internal static T Copy<T>(T original, Transform parent) where T : Object
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			Clone(original as GameObject ?? (original as Component).gameObject, parent, map);
			foreach (Component copy in map.Values.OfType<Component>())
				for (Type type = copy.GetType(); type != typeof(Object); type = type.BaseType)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (field.GetValue(copy) is object value && map.TryGetValue(value, out object mapped))
							field.SetValue(copy, mapped);
			foreach (MonoBehaviour copy in map.Values.OfType<MonoBehaviour>()) Call(copy, "Awake");
			return (T)map[original];
		}
		static void Clone(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.position = source.transform.position;
			copy.transform.rotation = source.transform.rotation;
			copy.transform.SetParent(parent, true);
			foreach (Component component in source.components.Skip(1))
			{
				// MemberwiseClone copies fields shallowly, so a list or plain class object stays
				// shared with the original unless Copy remaps it; Unity's Instantiate gives the
				// copy its own serialized lists and objects, and resets fields it does not
				// serialize.
				Component clone = (Component)component.Clone();
				clone.gameObject = copy;
				copy.components.Add(clone);
				map[component] = clone;
			}
			foreach (Transform child in source.transform.children) Clone(child.gameObject, copy.transform, map);
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Random
	{
		static System.Random generator = new System.Random();
		public static void InitState(int seed) => generator = new System.Random(seed);
		/// <summary>
		/// Unity's float Range can return max; here NextDouble stays below 1, so max comes out only
		/// through float rounding.
		/// </summary>
		public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine(message);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
		public static Vector3 forward => new Vector3(0f, 0f, 1f);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);
		// Heading about y, then pitch about x; no roll, so the up side stays up.
		public static Quaternion LookRotation(Vector3 forward)
		{
			float yaw = MathF.Atan2(forward.x, forward.z) / 2f;
			float pitch = -MathF.Atan2(forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z)) / 2f;
			return new Quaternion(0f, MathF.Sin(yaw), 0f, MathF.Cos(yaw)) * new Quaternion(MathF.Sin(pitch), 0f, 0f, MathF.Cos(pitch));
		}
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0f) * new Quaternion(-q.x, -q.y, -q.z, q.w);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public struct RaycastHit
	{
		public Transform transform;
	}

	public class Collision { }

	public class ConfigurableJoint : Component { }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Only this component's flag is set; Unity's Play also plays child particle systems by
		/// default.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	/// <summary>
	/// Reads the JSON bundle file: one object of assets by name. An asset with "type" is a
	/// ScriptableObject-like asset of that type filled from "fields"; any other is a GameObject with
	/// "components" (type name: fields) and "children" (name: GameObject). A field that holds a name
	/// where an engine object is expected gets that asset, or its component of the field's type.
	/// </summary>
	public class AssetBundle : Object
	{
		readonly JsonElement assets;
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		AssetBundle(JsonElement assets) => this.assets = assets;

		public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle(JsonDocument.Parse(File.ReadAllText(path)).RootElement) : null;
		public T LoadAsset<T>(string name) where T : Object => (T)Resolve(name, typeof(T));
		public T[] LoadAllAssets<T>() where T : Object => assets.EnumerateObject().Select(a => LoadAsset(a.Name)).OfType<T>().ToArray();
		public Object LoadAsset(string name)
		{
			if (loaded.TryGetValue(name, out Object asset) || !assets.TryGetProperty(name, out JsonElement json)) return asset;
			if (json.TryGetProperty("type", out JsonElement type))
			{
				asset = loaded[name] = (Object)Activator.CreateInstance(TypeNamed(type.GetString()));
				asset.name = name;
				if (json.TryGetProperty("fields", out JsonElement fields)) Fill(asset, fields);
				return asset;
			}
			GameObject gameObject = new GameObject(name, false);
			loaded[name] = gameObject;
			Build(gameObject, json);
			return gameObject;
		}

		void Build(GameObject gameObject, JsonElement json)
		{
			if (json.TryGetProperty("components", out JsonElement components))
				foreach (JsonProperty component in components.EnumerateObject())
					Fill(gameObject.AddComponent(TypeNamed(component.Name)), component.Value);
			if (json.TryGetProperty("children", out JsonElement children))
				foreach (JsonProperty child in children.EnumerateObject())
				{
					GameObject childObject = new GameObject(child.Name, false);
					childObject.transform.SetParent(gameObject.transform, false);
					Build(childObject, child.Value);
				}
		}
		void Fill(object target, JsonElement fields)
		{
			foreach (JsonProperty field in fields.EnumerateObject())
			{
				FieldInfo info = target.GetType().GetField(field.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				info.SetValue(target, Read(field.Value, info.FieldType));
			}
		}
		object Read(JsonElement json, Type type)
		{
			if (typeof(Object).IsAssignableFrom(type)) return Resolve(json.GetString(), type);
			if (json.ValueKind == JsonValueKind.Array)
			{
				Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
				foreach (JsonElement element in json.EnumerateArray()) list.Add(Read(element, item));
				if (!type.IsArray) return list;
				Array array = Array.CreateInstance(item, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			if (json.ValueKind != JsonValueKind.Object) return json.Deserialize(type);
			object value = Activator.CreateInstance(type);
			Fill(value, json);
			return value;
		}
		Object Resolve(string name, Type type)
		{
			Object asset = LoadAsset(name);
			return type.IsInstanceOfType(asset) ? asset : (asset as GameObject)?.components.FirstOrDefault(type.IsInstanceOfType);
		}
		static Type TypeNamed(string name) => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null);
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		event Action calls;
		public void AddListener(Action call) => calls += call;
		public void Invoke() => calls?.Invoke();
	}
}
