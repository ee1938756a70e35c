// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, BoxCollider.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal bool destroyed;
		readonly int id = System.Threading.Interlocked.Increment(ref nextId);
		string objName = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objName; }
		internal virtual void SetName(string value) { objName = value; }

		internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && destroyed; }
		public override int GetHashCode() { return id; }

		public static void Destroy(Object obj)
		{
			// Only a GameObject is taken here: passing a Component throws InvalidCastException,
			// while Unity's Destroy also removes a single component from its object.
			if ((object)obj != null) Engine.destroyQueue.Add((GameObject)obj);
		}
		/// <summary>
		/// A Component argument throws InvalidCastException here, while Unity accepts a component
		/// and keeps its GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			((GameObject)target).transform.root.gameObject.keep = true;
		}
		public static Object Instantiate(Object original) { return Engine.Instantiate(original); }
		public static Object FindObjectOfType(Type type) { return FindObjectOfType(type, false); }
		public static Object FindObjectOfType(Type type, bool includeInactive)
		{
			Object[] all = FindObjectsOfType(type, includeInactive);
			return all.Length > 0 ? all[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return FindObjectsOfType(type, false); }
		/// <summary>
		/// Only components on scene objects are searched here, so asking for typeof(GameObject)
		/// gives an empty array, while Unity's FindObjectsOfType also returns GameObjects.
		/// </summary>
		public static Object[] FindObjectsOfType(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in Engine.SceneObjects())
			{
				if (!includeInactive && !g.activeInHierarchy) continue;
				foreach (Component c in g.comps)
					if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool selfActive = true, keep, isAsset;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			comps.Add(tr);
			Engine.roots.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy { get { return selfActive && (tr.parent == null || tr.parent.go.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			selfActive = value;
			Engine.Refresh(this);
		}

		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in comps)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return Collect(typeof(T), false).ConvertAll(c => (T)(object)c).ToArray(); }
		public Component GetComponentInChildren(Type type)
		{
			List<Component> l = Collect(type, true);
			return l.Count > 0 ? l[0] : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

		List<Component> Collect(Type type, bool deep)
		{
			List<Component> l = new List<Component>();
			Collect(type, deep, l);
			return l;
		}
		void Collect(Type type, bool deep, List<Component> l)
		{
			if (deep && !activeInHierarchy) return;
			foreach (Component c in comps)
				if (type.IsInstanceOfType(c) && !c.destroyed) l.Add(c);
			if (!deep) return;
			foreach (Transform child in tr.children) child.go.Collect(type, true, l);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.SendMessage(this, methodName, value, options, 0);
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Engine.SendMessage(this, methodName, value, options, -1);
		}

		public static GameObject Find(string name) { return Engine.Find(name); }
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool deferred;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.tr; } }
		internal override string GetName() { return go == null ? "" : go.name; }
		internal override void SetName(string value) { if (go != null) go.name = value; }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			go.SendMessageUpwards(methodName, value, options);
		}

		// Stand-in hooks for the player (brief contract 1 and 2).
		internal virtual string Describe() { return null; }
		internal virtual bool AcceptsInput() { return true; }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition, localScale = Vector3.one;

		internal Transform() { }

		public Transform parent { get { return parentTr; } set { SetParent(value); } }
		public void SetParent(Transform p)
		{
			if (p == parentTr) return;
			for (Transform t = p; t != null; t = t.parentTr)
				if (t == this) return;
			if (parentTr != null) parentTr.children.Remove(this);
			else { Engine.roots.Remove(go); Engine.assets.Remove(go); }
			parentTr = p;
			if (p != null) p.children.Add(this);
			else if (!go.isAsset) Engine.roots.Add(go);
			else Engine.assets.Add(go);
			Engine.Refresh(go);
		}

		public Transform root { get { Transform t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
		public int childCount { get { return children.Count; } }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.go.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
	}

	/// <summary>
	/// This Behaviour adds nothing to Component, while Unity's Behaviour has an enabled property.
	/// </summary>
	public class Behaviour : Component { }

	// The player gives a touch to the topmost collider's object (Player.Target).
	public class BoxCollider : Component
	{
		public Vector3 size = Vector3.one;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enabledCalled, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator e = Engine.CallForRoutine(this, methodName, value);
			return e == null ? null : Engine.StartCoroutine(this, e, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, r => r.name == methodName); }

		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Pending(this, methodName, Engine.time + time)); }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine { }
}
