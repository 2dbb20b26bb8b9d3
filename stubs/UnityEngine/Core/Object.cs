// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object (names, Instantiate, Destroy, lookup).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		internal int m_id = ++s_nextId;
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get => m_name; set => m_name = value; }
		public int GetInstanceID() => m_id;
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object other) => other is Object o ? this == o : (other == null && IsNull(this));
		public override int GetHashCode() => m_id;

		internal static bool IsNull(Object o) => (object)o == null || o.m_destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);

		// ---- Instantiate ----
		public static Object Instantiate(Object original) => Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);

		static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// This is a shallow copy, so reference fields stay shared with the original. Unity
				// copies the serialized data instead.
				var copy = (Object)original.MemberwiseClone();
				copy.m_id = ++s_nextId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (var o in map.Values) if (o is Component c && !(c is Transform)) Remap(c, map);
			if (pos.HasValue) { root.transform.localPosition = pos.Value; root.transform.localRotation = rot.Value; }
			root.EnterScene();
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false);
			map[src] = go;
			go.tag = src.tag; go.layer = src.layer; go.m_activeSelf = src.m_activeSelf;
			Transform st = src.transform, dt = go.transform;
			dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
			map[st] = dt;
			foreach (var c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				// Every field is copied, private non-serialized ones included. Only Object
				// references and top-level List, array and Dictionary fields are remapped or
				// rebuilt. Unity copies only serialized fields, and other fields start at their
				// defaults.
				var cc = (Component)c.MemberwiseClone();
				cc.m_id = ++s_nextId;
				cc.ResetForCopy(go);
				go.m_components.Add(cc);
				map[c] = cc;
			}
			foreach (var ch in st.m_children.ToArray())
			{
				if (ch.gameObject.m_destroyed) continue;
				var cg = CopyTree(ch.gameObject, map);
				cg.transform.SetParentRaw(dt, false);
			}
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] FieldsOf(Type t)
		{
			if (s_fields.TryGetValue(t, out var f)) return f;
			var list = new List<FieldInfo>();
			for (var b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component) && b != typeof(Object); b = b.BaseType)
				list.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return s_fields[t] = list.ToArray();
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			foreach (var f in FieldsOf(c.GetType()))
			{
				object v = f.GetValue(c);
				if (v == null) continue;
				object nv = RemapValue(v, map);
				if (!ReferenceEquals(nv, v)) f.SetValue(c, nv);
			}
		}

		static object RemapValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var r) ? r : v;
			Type t = v.GetType();
			if (v is Array arr && t.GetArrayRank() == 1)
			{
				var copy = (Array)arr.Clone();
				if (typeof(Object).IsAssignableFrom(t.GetElementType()))
					for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapValue(copy.GetValue(i), map), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t, v);
				if (typeof(Object).IsAssignableFrom(t.GetGenericArguments()[0]))
					for (int i = 0; i < list.Count; i++) list[i] = RemapValue(list[i], map);
				return list;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				var ga = t.GetGenericArguments();
				if (typeof(Object).IsAssignableFrom(ga[1]))
				{
					var d = (IDictionary)Activator.CreateInstance(t);
					foreach (DictionaryEntry e in (IDictionary)v) d[e.Key] = RemapValue(e.Value, map);
					return d;
				}
				return Activator.CreateInstance(t, v);
			}
			return v;
		}

		// ---- Destroy ----
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineHost.s_destroyQueue.Add((obj, Time.timeAsDouble + t)); }

		public static void DestroyImmediate(Object obj) => DestroyNow(obj);
		internal static void DestroyNow(Object obj)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject go) go.DestroyTree();
			else if (obj is Transform tr) tr.gameObject.DestroyTree();
			else if (obj is Component c) c.gameObject.RemoveComponent(c);
			else obj.m_destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.m_parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.m_dontDestroy = true;
		}

		// ---- Find ----
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => FindAll(type).FirstOrDefault();
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = FindAll(type).ToArray();
			var arr = (Object[])Array.CreateInstance(type, found.Length);
			Array.Copy(found, arr, found.Length);
			return arr;
		}

		static IEnumerable<Object> FindAll(Type type)
		{
			foreach (var go in EngineHost.s_objects.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { yield return go; continue; }
				foreach (var c in go.m_components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}
	}
}
