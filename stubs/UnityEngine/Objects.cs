// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Transform, Behaviour, MonoBehaviour.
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
		public int GetInstanceID() { return id; }

		internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && destroyed; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj != null) Engine.destroyQueue.Add(new KeyValuePair<Object, float>(obj, t > 0 ? Engine.time + t : -1f));
		}
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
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
		public static Object[] FindObjectsOfType(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in Engine.SceneObjects())
			{
				if (!includeInactive && !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) found.Add(g);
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

		public GameObject() : this("New Game Object") { }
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
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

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
		public Component[] GetComponents(Type type) { return Collect(type, false, false).ToArray(); }
		public T[] GetComponents<T>() { return Collect(typeof(T), false, false).ConvertAll(c => (T)(object)c).ToArray(); }
		public Component GetComponentInChildren(Type type)
		{
			List<Component> l = Collect(type, true, false);
			return l.Count > 0 ? l[0] : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Collect(typeof(T), true, includeInactive).ConvertAll(c => (T)(object)c).ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = tr; t != null; t = t.parent)
			{
				if (!t.go.activeInHierarchy) continue;
				Component c = t.go.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		List<Component> Collect(Type type, bool deep, bool includeInactive)
		{
			List<Component> l = new List<Component>();
			Collect(type, deep, includeInactive, l, true);
			return l;
		}
		void Collect(Type type, bool deep, bool includeInactive, List<Component> l, bool self)
		{
			if (deep && !includeInactive && !activeInHierarchy) return;
			foreach (Component c in comps)
				if (type.IsInstanceOfType(c) && !c.destroyed) l.Add(c);
			if (!deep) return;
			foreach (Transform child in tr.children) child.go.Collect(type, true, includeInactive, l, false);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.SendMessage(this, methodName, value, options, 0);
		}
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Engine.SendMessage(this, methodName, parameter, options, 1);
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
		public string tag { get { return go.tag; } set { go.tag = value; } }
		internal override string GetName() { return go == null ? "" : go.name; }
		internal override void SetName(string value) { if (go != null) go.name = value; }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return go.GetComponents(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			go.BroadcastMessage(methodName, parameter, options);
		}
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
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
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

		public Vector3 position
		{
			get { Vector3 v = localPosition; for (Transform t = parentTr; t != null; t = t.parentTr) v = Scale(v, t.localScale) + t.localPosition; return v; }
			set { localPosition = parentTr == null ? value : Unscale(value - parentTr.position, parentTr.lossyScale); }
		}
		public Vector3 lossyScale { get { return parentTr == null ? localScale : Scale(localScale, parentTr.lossyScale); } }
		static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static Vector3 Unscale(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		public Transform root { get { Transform t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
		public void DetachChildren() { foreach (Transform c in children.ToArray()) c.parent = null; }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentTr) if (t == p) return true; return false; }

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

	public class Behaviour : Component
	{
		bool on = true;
		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (go != null) Engine.RefreshComponent(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enabledCalled, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator e = Engine.CallForRoutine(this, methodName, value);
			return e == null ? null : Engine.StartCoroutine(this, e, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, r => r.name == methodName); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, r => r.stack.Count > 0 && r.stack.ToArray()[r.stack.Count - 1] == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, r => routine != null && r == routine.r); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, r => true); }

		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Pending(this, methodName, Engine.time + time, -1)); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Pending(this, methodName, Engine.time + time, repeatRate));
		}
		public void CancelInvoke() { Engine.invokes.RemoveAll(p => p.owner == this); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(p => p.owner == this && p.name == methodName); }
		public bool IsInvoking(string methodName) { return Engine.invokes.Exists(p => p.owner == this && p.name == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal Engine.Routine r;
	}
}
