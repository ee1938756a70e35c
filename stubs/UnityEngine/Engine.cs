// Stand-in for the Unity engine (UnityEngine): the world, messages, coroutines, frames, destroy, Instantiate and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<GameObject> assets = new List<GameObject>();
		internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
		internal static readonly List<Routine> routines = new List<Routine>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static readonly Stopwatch clock = Stopwatch.StartNew();
		internal static float time, deltaTime;
		internal static int frameCount;
		internal static int loading;
		internal static int pendingLevel = -1;
		internal static double lastNetwork = -1;
		static double lastFrame = -1;
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

		internal sealed class Pending
		{
			internal readonly MonoBehaviour owner;
			internal readonly string name;
			internal readonly float at;
			internal Pending(MonoBehaviour owner, string name, float at) { this.owner = owner; this.name = name; this.at = at; }
		}

		internal sealed class Routine
		{
			internal MonoBehaviour owner;
			internal string name;
			internal IEnumerator routine;
			internal float waitUntil;
			internal int resumeFrame;
			internal bool done;
		}

		// ---- world ----

		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) AddTree(r, l);
			return l;
		}

		static void AddTree(GameObject g, List<GameObject> l)
		{
			if (g.destroyed) return;
			l.Add(g);
			foreach (Transform c in g.tr.children.ToArray()) AddTree(c.go, l);
		}

		internal static bool IsAsset(GameObject g) { return g.transform.root.gameObject.isAsset; }

		static bool Live(Component c)
		{
			return c.go != null && !c.destroyed && !c.go.destroyed && !c.deferred && c.go.activeInHierarchy && !IsAsset(c.go);
		}

		// An active object by name or path suffix "A/B/C"; "PATH#N" is the N-th match in hierarchy order.
		internal static GameObject Find(string path)
		{
			int nth = 1, hash = path.LastIndexOf('#');
			if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth)) path = path.Substring(0, hash);
			else nth = 1;
			string[] parts = path.Split('/');
			foreach (GameObject g in SceneObjects())
			{
				if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
				Transform t = g.tr;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parent;
					ok = t != null && t.go.name == parts[i];
				}
				if (ok && --nth == 0) return g;
			}
			return null;
		}

		internal static Component AddComponent(GameObject g, Type t)
		{
			if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t == typeof(Transform)) throw new ArgumentException("Can't add component " + t);
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (g.GetComponent(rc.m_Type0) == null) AddComponent(g, rc.m_Type0);
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = g;
			c.deferred = loading > 0;
			g.comps.Add(c);
			RefreshComponent(c);
			return c;
		}

		// Brings the messages of a tree in line with its state (Awake, OnEnable, OnDisable).
		internal static void Refresh(GameObject g)
		{
			foreach (Component c in g.comps.ToArray()) RefreshComponent(c);
			foreach (Transform t in g.tr.children.ToArray()) Refresh(t.go);
		}

		internal static void RefreshComponent(Component c)
		{
			MonoBehaviour m = c as MonoBehaviour;
			if (m == null) return;
			if (!m.awoken && Live(m))
			{
				m.awoken = true;
				Call(m, "Awake", null, false);
				// As Unity does while an object starts.
				Call(m, "OnApplicationPause", false, true);
			}
			bool on = m.awoken && Live(m);
			if (on && !m.enabledCalled)
			{
				m.enabledCalled = true;
				Call(m, "OnEnable", null, false);
			}
			else if (!on && m.enabledCalled)
			{
				m.enabledCalled = false;
				Call(m, "OnDisable", null, false);
			}
			if (!Live(m) && !m.deferred) StopCoroutines(m, r => true);
		}

		internal static void BeginLoading() { loading++; }

		internal static void EndLoading()
		{
			if (--loading > 0) return;
			List<GameObject> all = SceneObjects();
			all.AddRange(assets);
			List<GameObject> touched = new List<GameObject>();
			foreach (GameObject g in all)
				foreach (Component c in g.comps)
					if (c.deferred) { c.deferred = false; if (!touched.Contains(g)) touched.Add(g); }
			foreach (GameObject g in touched)
				foreach (Component c in g.comps.ToArray()) RefreshComponent(c);
		}

		// ---- messages ----

		static MethodInfo[] Methods(Type type, string name)
		{
			var key = (type, name);
			MethodInfo[] found;
			lock (methodCache)
				if (methodCache.TryGetValue(key, out found)) return found;
			List<MethodInfo> l = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1 && !l.Exists(x => x.GetBaseDefinition() == mi.GetBaseDefinition()))
						l.Add(mi);
			}
			found = l.ToArray();
			lock (methodCache) methodCache[key] = found;
			return found;
		}

		static MethodInfo Pick(Component c, string name, object arg, bool hasArg)
		{
			MethodInfo zero = null;
			foreach (MethodInfo mi in Methods(c.GetType(), name))
			{
				ParameterInfo[] ps = mi.GetParameters();
				if (ps.Length == 0) { if (zero == null) zero = mi; if (!hasArg) return mi; }
				else if (hasArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return mi;
			}
			return zero;
		}

		internal static bool HasMethod(Component c, string name) { return Methods(c.GetType(), name).Length > 0; }

		// Calls a message by name; returns false when the component has no such method.
		internal static bool Call(Component c, string name, object arg, bool hasArg)
		{
			MethodInfo mi = Pick(c, name, arg, hasArg);
			if (mi == null)
			{
				if (Methods(c.GetType(), name).Length > 0)
				{
					Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name);
					return true;
				}
				return false;
			}
			ParameterInfo[] ps = mi.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { arg };
			try
			{
				mi.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		internal static void SendMessage(GameObject g, string name, object arg, SendMessageOptions options, int direction)
		{
			bool received = false;
			List<GameObject> targets = new List<GameObject>();
			for (Transform t = g.tr; t != null; t = t.parent) targets.Add(t.go);
			if (direction == 0) targets.RemoveRange(1, targets.Count - 1);
			foreach (GameObject target in targets)
			{
				if (target.destroyed || !target.activeInHierarchy) continue;
				foreach (Component c in target.comps.ToArray())
					if (c is MonoBehaviour && !c.destroyed && Call(c, name, arg, arg != null)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- coroutines ----

		internal static IEnumerator CallForRoutine(MonoBehaviour m, string name, object arg)
		{
			MethodInfo mi = Pick(m, name, arg, arg != null);
			if (mi == null || !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
			{
				Debug.LogError("Coroutine '" + name + "' couldn't be started!");
				return null;
			}
			return (IEnumerator)mi.Invoke(m, mi.GetParameters().Length == 0 ? null : new object[] { arg });
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e, string name)
		{
			if (owner.go == null || !owner.go.activeInHierarchy || owner.destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Routine r = new Routine { owner = owner, name = name, routine = e };
			routines.Add(r);
			Step(r);
			return new Coroutine();
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Routine> match)
		{
			foreach (Routine r in routines.ToArray())
				if (r.owner == (object)owner && match(r)) { r.done = true; routines.Remove(r); }
		}

		static void Step(Routine r)
		{
			bool moved;
			try { moved = r.routine.MoveNext(); }
			catch (Exception ex)
			{
				Debug.LogException(ex);
				moved = false;
			}
			if (r.done) return;
			if (!moved)
			{
				r.done = true;
				routines.Remove(r);
				return;
			}
			object y = r.routine.Current;
			r.resumeFrame = frameCount + 1;
			// Only WaitForSeconds delays a routine here; any other yielded value, such as a WWW,
			// another Coroutine or WaitForEndOfFrame, resumes it on the next frame, whereas Unity
			// waits until the download or the inner coroutine finishes.
			r.waitUntil = y is WaitForSeconds ? time + ((WaitForSeconds)y).seconds : 0f;
		}

		static bool Ready(Routine r) { return frameCount >= r.resumeFrame && time >= r.waitUntil; }

		// ---- frames ----

		static IEnumerable<MonoBehaviour> Behaviours(List<GameObject> objs)
		{
			foreach (GameObject g in objs)
				foreach (Component c in g.comps.ToArray())
					if (c is MonoBehaviour) yield return (MonoBehaviour)c;
		}

		/// <summary>
		/// Each frame sends Start, Update and OnGUI, steps coroutines and fires due Invokes; unlike
		/// Unity it sends no FixedUpdate or LateUpdate.
		/// </summary>
		internal static void Frame()
		{
			double now = clock.Elapsed.TotalSeconds;
			deltaTime = lastFrame < 0 ? 1f / 60f : (float)(now - lastFrame);
			lastFrame = now;
			time = (float)now;
			frameCount++;
			List<GameObject> objs = SceneObjects();
			foreach (MonoBehaviour m in Behaviours(objs))
				if (!m.started && m.enabledCalled && Live(m))
				{
					m.started = true;
					Call(m, "Start", null, false);
				}
			foreach (MonoBehaviour m in Behaviours(objs))
				if (m.started && m.enabledCalled && Live(m)) Call(m, "Update", null, false);
			foreach (Routine r in routines.ToArray())
			{
				if (r.done) continue;
				if (r.owner.destroyed || !Live(r.owner)) { r.done = true; routines.Remove(r); continue; }
				if (Ready(r)) Step(r);
			}
			foreach (Pending p in invokes.ToArray())
			{
				if (p.at > time) continue;
				invokes.Remove(p);
				if (!Call(p.owner, p.name, null, false))
					Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.name + " couldn't be called.");
			}
			objs = SceneObjects();
			GUI.items = new List<string>();
			GUI.pressUsed = false;
			foreach (MonoBehaviour m in Behaviours(objs))
				if (m.enabledCalled && Live(m)) Call(m, "OnGUI", null, false);
			GUI.shown = GUI.items;
			if (GUI.pressUsed || GUI.items.Count > 0) GUI.pressed = null;
			EndOfFrame();
		}

		static void EndOfFrame()
		{
			while (destroyQueue.Count > 0)
			{
				GameObject[] due = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (GameObject g in due) DestroyNow(g);
			}
			if (pendingLevel >= 0)
			{
				int level = pendingLevel;
				pendingLevel = -1;
				LoadLevelNow(level);
			}
		}

		internal static void DestroyNow(GameObject g)
		{
			if (g.destroyed) return;
			List<GameObject> tree = new List<GameObject>();
			AddTree(g, tree);
			foreach (GameObject x in tree)
				foreach (Component c in x.comps.ToArray()) Retire(c);
			if (g.tr.parentTr != null) g.tr.parentTr.children.RemoveAll(t => ReferenceEquals(t, g.tr));
			roots.RemoveAll(x => ReferenceEquals(x, g));
			assets.RemoveAll(x => ReferenceEquals(x, g));
			foreach (GameObject x in tree) x.destroyed = true;
		}

		static void Retire(Component c)
		{
			MonoBehaviour m = c as MonoBehaviour;
			if (m != null && !m.destroyed)
			{
				if (m.enabledCalled) { m.enabledCalled = false; Call(m, "OnDisable", null, false); }
				if (m.awoken) Call(m, "OnDestroy", null, false);
				StopCoroutines(m, r => true);
				invokes.RemoveAll(p => p.owner == (object)m);
			}
			c.destroyed = true;
		}

		// ---- scenes ----

		internal static void LoadLevelNow(int index)
		{
			foreach (GameObject r in roots.ToArray())
				if (!r.keep) DestroyNow(r);
			Scenes.current = index;
			BeginLoading();
			try { Scenes.list[index].Value(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { EndLoading(); }
		}

		internal static void Reset()
		{
			pendingLevel = -1;
			foreach (GameObject r in roots.ToArray()) DestroyNow(r);
			roots.Clear();
			routines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			GUI.items = new List<string>();
			GUI.shown = new List<string>();
			GUI.pressed = null;
			loading = 0;
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original)
		{
			// Only GameObjects can be cloned: a component or an asset such as a Material fails
			// this cast, whereas Unity's Instantiate copies any Object.
			GameObject src = (GameObject)original;
			Dictionary<object, object> map = new Dictionary<object, object>();
			List<GameObject> tree = new List<GameObject>();
			AddTree(src, tree);
			BeginLoading();
			try
			{
				foreach (GameObject g in tree)
				{
					GameObject c = new GameObject(g.name);
					c.selfActive = g.selfActive;
					map[g] = c;
					map[g.tr] = c.tr;
					c.tr.localPosition = g.tr.localPosition;
					c.tr.localScale = g.tr.localScale;
					if (g != src) c.tr.SetParent((Transform)map[g.tr.parent]);
				}
				((GameObject)map[src]).name = src.name + "(Clone)";
				foreach (GameObject g in tree)
				{
					GameObject c = (GameObject)map[g];
					foreach (Component comp in g.comps)
					{
						if (comp is Transform || comp.destroyed) continue;
						Component cc = (Component)Activator.CreateInstance(comp.GetType(), true);
						cc.go = c;
						cc.deferred = true;
						c.comps.Add(cc);
						map[comp] = cc;
					}
				}
				foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
					if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map);
			}
			finally { EndLoading(); }
			return (Object)map[original];
		}

		static object CloneShallow(object o)
		{
			return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly || !(from is Object)) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		// Object refs into the copied tree are re-pointed; arrays, lists and [Serializable] classes are copied.
		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v is Delegate) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (map.TryGetValue(v, out mapped)) return mapped;
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)v, b = (Array)a.Clone();
				map[v] = b;
				if (a.Rank == 1) for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map), i);
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList a = (IList)v, b = (IList)Activator.CreateInstance(t);
				map[v] = b;
				foreach (object x in a) b.Add(CopyValue(x, map));
				return b;
			}
			if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null && !(t.Namespace ?? "").StartsWith("System"))
			{
				object b = CloneShallow(v);
				map[v] = b;
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(b, CopyValue(f.GetValue(v), map));
				return b;
			}
			return v;
		}
	}
}
