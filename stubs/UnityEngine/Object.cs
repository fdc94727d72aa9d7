// Stand-in for Unity's engine: objects, game objects, components and behaviours.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		private string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object compares equal to null, as in Unity.
		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		// Clones the hierarchy of a game object or of a component's object, at the root, and returns
		// the clone's counterpart of the original.
		public static Object Instantiate(Object original) {
			Component component = original as Component;
			// An original that is neither a component nor a game object fails this cast and
			// throws, whereas Unity can instantiate other kinds of object too.
			GameObject source = component != null ? component.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = GameObject.Clone(source, null, map);
			clone.name = source.name + "(Clone)";
			clone.transform.position = source.transform.position;
			clone.transform.rotation = source.transform.rotation;
			foreach (var pair in map) {
				if (pair.Value is MonoBehaviour) ((MonoBehaviour)pair.Value).CopyFields((MonoBehaviour)pair.Key, map);
			}
			foreach (Object o in map.Values) {
				GameObject go = o as GameObject;
				if (go != null && go.active) go.Wake();
			}
			return map[original];
		}

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t) { Host.Schedule(o, Time.time + t); }

		public static Object[] FindObjectsOfType(Type type) {
			var found = new List<Object>();
			foreach (GameObject go in Host.objects) {
				if (!go.active) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) {
					if (type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			Array array = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
			return (Object[])array;
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		private bool activeSelf = true;
		public int layer;

		public GameObject(string name) {
			this.name = name;
			transform = (Transform)Add(typeof(Transform));
			Host.objects.Add(this);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		// Unity 3: active belongs to this object alone; Awake runs when it is first active.
		public bool active {
			get { return activeSelf; }
			set {
				activeSelf = value;
				if (value) Wake();
			}
		}

		public T AddComponent<T>() where T : Component { return (T)Add(typeof(T)); }

		private Component Add(Type type) {
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(required.type) == null) Add(required.type);
			}
			Component c = (Component)Activator.CreateInstance(type);
			c.owner = this;
			components.Add(c);
			if (activeSelf) Wake();
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		/// <summary>
		/// Components of inactive children are collected too, whereas Unity by default leaves out
		/// components on inactive objects.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component {
			var found = new List<T>();
			Collect(found);
			return found.ToArray();
		}

		private void Collect<T>(List<T> found) where T : Component {
			foreach (Component c in components) {
				if (c is T) found.Add((T)c);
			}
			foreach (Transform child in transform.children) child.gameObject.Collect(found);
		}

		/// <summary>
		/// Only a whole name is matched; Unity also takes a path with slashes through the
		/// hierarchy, which here matches nothing unless an object bears that exact name.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in Host.objects) {
				if (go.activeSelf && go.name == name) return go;
			}
			return null;
		}

		internal void Wake() {
			foreach (Component c in components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.awoken) {
					b.awoken = true;
					b.Call("Awake");
				}
			}
		}

		// Copies this object and its children, inactive and not yet awake; map pairs each original
		// object and component with its copy.
		internal static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name);
			go.activeSelf = false;
			go.layer = source.layer;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			if (parent != null) {
				go.transform.parentTransform = parent;
				parent.children.Add(go.transform);
			}
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				Component copy = c is MonoBehaviour ? (Component)Activator.CreateInstance(c.GetType()) : c.Copy();
				copy.owner = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children) Clone(child.gameObject, go.transform, map);
			go.activeSelf = source.activeSelf;
			return go;
		}
	}

	public class Component : Object {
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Collider collider { get { return owner.collider; } }
		public GUIText guiText { get { return owner.GetComponent<GUIText>(); } }

		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }

		internal Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;
		private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static void print(object message) { Debug.Log(message); }

		// Awake, Start, Update and OnGUI are private methods that the engine finds by name.
		internal void Call(string method) {
			MethodInfo m;
			if (!methods.TryGetValue((GetType(), method), out m)) {
				for (Type t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[(GetType(), method)] = m;
			}
			if (m != null) m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		// Unity copies only serialized fields: public ones not marked NonSerialized, and those marked
		// SerializeField. References into the cloned hierarchy point at the clone's counterparts.
		internal void CopyFields(MonoBehaviour source, Dictionary<Object, Object> map) {
			enabled = source.enabled;
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if ((f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), false)) {
						object value = f.GetValue(source);
						Object counterpart;
						if (value is Object && map.TryGetValue((Object)value, out counterpart)) value = counterpart;
						// Arrays, lists and other reference values are assigned as they are, so
						// the clone shares them with the original, whereas Unity's serialization
						// gives the clone its own copies of serialized arrays and lists.
						f.SetValue(this, value);
					}
				}
			}
		}
	}

	public class Transform : Component {
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		// Changing the parent keeps the world pose.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
	}
}
