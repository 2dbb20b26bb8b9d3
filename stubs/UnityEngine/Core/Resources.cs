// Stand-in for the Unity engine (UnityEngine): Resources (views from Assets/Resources/<path>.txt built as prefabs) and TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes;
		internal TextAsset(byte[] bytes, string name) { m_bytes = bytes; this.name = name; }
		public string text => Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF');
		public byte[] bytes => m_bytes;
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
		static readonly string[] s_textExts = { ".txt", ".xml", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static string Dir => Path.Combine(EngineHost.RootPath, "Assets", "Resources");

		internal static void ClearCache() => s_cache.Clear();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			if (s_cache.TryGetValue((path, type), out var hit) && !Object.IsNull(hit)) return hit;
			return s_cache[(path, type)] = Make(path, type);
		}

		static Object Make(string path, Type type)
		{
			string full = Path.Combine(Dir, path);
			string leaf = path.Substring(path.LastIndexOf('/') + 1);
			bool wantsObject = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (wantsObject)
			{
				if (!s_cache.TryGetValue((path, typeof(GameObject)), out var go) || Object.IsNull(go))
					s_cache[(path, typeof(GameObject))] = go = File.Exists(full + ".txt") ? BuildView(full + ".txt", leaf) : new GameObject(leaf, false);
				var g = (GameObject)go;
				if (!typeof(Component).IsAssignableFrom(type)) return g;
				// A missing component is added here, whereas Unity would return null.
				return g.GetComponent(type) ?? (type.IsAbstract ? null : g.AddComponent(type));
			}
			if (typeof(TextAsset).IsAssignableFrom(type))
			{
				string file = s_textExts.Select(e => full + e).FirstOrDefault(File.Exists);
				// No matching file still gives an empty TextAsset, unlike Unity, which returns
				// null.
				return new TextAsset(file != null ? File.ReadAllBytes(file) : new byte[0], leaf);
			}
			if (type.IsAbstract) return null;
			try
			{
				var o = (Object)Activator.CreateInstance(type, true);
				o.name = leaf;
				return o;
			}
			catch (MissingMethodException) { return null; }
		}

		/// <summary>
		/// Finished at once here; in Unity the unload runs over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }

		// A VIEW: one object a line, two spaces of indentation a level, "!name" starts inactive (a quoted name may hold spaces), then component
		// types and key=value settings;
		// a GameObject or Component member's value names an object of the same view (set once the whole view is built);
		// a Vector3 as x,y,z: "Btt_ok Transform localPosition=0,-1,0".
		static GameObject BuildView(string file, string viewName)
		{
			GameObject root = null;
			var refs = new List<Action<GameObject>>();
			var stack = new List<GameObject>();
			int lineNo = 0;
			foreach (var raw in File.ReadAllLines(file, Encoding.UTF8))
			{
				lineNo++;
				string line = raw.TrimEnd();
				string body = line.TrimStart(' ');
				if (body.Length == 0 || body.StartsWith("#")) continue;
				int level = (line.Length - body.Length) / 2;
				// A name holding spaces is written in double quotes: "Bip01 Spine" Transform.
				int q = body.StartsWith("\"") ? body.IndexOf('"', 1) : -1;
				var tokens = (q > 0 ? "_" + body.Substring(q + 1) : body).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				string name = q > 0 ? body.Substring(1, q - 1) : tokens[0];
				bool inactive = name.StartsWith("!");
				if (inactive) name = name.Substring(1);
				var go = new GameObject(name, false);
				if (inactive) go.m_activeSelf = false;
				if (root == null) { root = go; level = 0; }
				else
				{
					level = Math.Max(1, Math.Min(level, stack.Count));
					go.transform.SetParentRaw(stack[level - 1].transform, false);
				}
				if (stack.Count > level) stack.RemoveRange(level, stack.Count - level);
				stack.Add(go);
				object target = go;
				for (int i = 1; i < tokens.Length; i++)
				{
					int eq = tokens[i].IndexOf('=');
					if (eq > 0) { SetMember(target, tokens[i].Substring(0, eq), tokens[i].Substring(eq + 1), file, lineNo, refs); continue; }
					var type = EngineHost.FindType(tokens[i]);
					if (type == null) { Debug.LogWarning("View " + file + ":" + lineNo + ": unknown component type " + tokens[i]); target = null; continue; }
					target = go.GetComponent(type) is Transform tr ? tr : go.AddComponent(type);
				}
			}
			foreach (var resolve in refs) resolve(root);
			return root ?? new GameObject(viewName, false);
		}

		static void SetMember(object target, string key, string value, string file, int lineNo, List<Action<GameObject>> refs)
		{
			if (target == null) return;
			Type t = target.GetType();
			const BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy;
			var f = t.GetField(key, bf);
			var p = f == null ? t.GetProperty(key, bf) : null;
			Type mt = f?.FieldType ?? (p != null && p.CanWrite ? p.PropertyType : null);
			if (mt == null) { Debug.LogWarning("View " + file + ":" + lineNo + ": " + t.Name + " has no settable member " + key); return; }
			object v;
			if (mt == typeof(GameObject) || typeof(Component).IsAssignableFrom(mt))
			{
				refs.Add(root =>
				{
					var go = root.GetComponentsInChildren<Transform>(true).FirstOrDefault(x => x.name == value)?.gameObject;
					object r = go == null ? null : mt == typeof(GameObject) ? go : (object)go.GetComponent(mt);
					if (r == null) Debug.LogWarning("View " + file + ":" + lineNo + ": no " + mt.Name + " named " + value);
					else if (f != null) f.SetValue(target, r); else p.SetValue(target, r);
				});
				return;
			}
			if (mt == typeof(string)) v = key == "text" ? value.Replace('_', ' ') : value;
			else if (mt.IsEnum) v = Enum.Parse(mt, value, true);
			else if (mt == typeof(Vector3)) { float[] a = value.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray(); v = new Vector3(a[0], a[1], a[2]); }
			else v = Convert.ChangeType(value, mt, CultureInfo.InvariantCulture);
			if (f != null) f.SetValue(target, v); else p.SetValue(target, v);
		}
	}
}
