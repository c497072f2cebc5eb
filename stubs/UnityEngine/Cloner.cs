// Stand-in for Unity: Instantiate, copying a GameObject with its children and components as Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (src == null) return CloneAsset(original);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(src, null, map, pairs);
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
			root.isAsset = false;
			if (root.activeInHierarchy) Messages.Activate(root);
			return (Object)map[original];
		}

		static Object CloneAsset(Object original)
		{
			Object copy = original is Material ? ((Material)original).Copy() : original.Clone();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name);
			go.isAsset = parent == null;
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfField = src.activeSelfField;
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null) go.transform.SetParentRaw(parent);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AttachComponent(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.Children()) CopyTree(child.gameObject, go.transform, map, pairs);
			return go;
		}

		static bool Serialized(FieldInfo f, bool engineType)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			if (from is Behaviour) ((Behaviour)to).enabledField = ((Behaviour)from).enabledField;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					object value;
					if (Serialized(f, engineType) && TryMap(f.GetValue(from), f.FieldType, map, 0, out value)) f.SetValue(to, value);
				}
			}
		}

		/// <summary>The value as the copy holds it; false for what Unity does not serialize (the copy keeps its own).</summary>
		static bool TryMap(object v, Type type, Dictionary<object, object> map, int depth, out object result)
		{
			result = v;
			if (v == null) return !typeof(Delegate).IsAssignableFrom(type);
			if (v is Object) { object m; if (map.TryGetValue(v, out m)) result = m; return true; }
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || v is string || vt.IsValueType) return true;
			if (depth > 7) return false;
			if (vt.IsArray && vt.GetArrayRank() == 1)
			{
				Array a = (Array)v, copy = Array.CreateInstance(vt.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e; if (TryMap(a.GetValue(i), vt.GetElementType(), map, depth + 1, out e)) copy.SetValue(e, i); }
				result = copy;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(vt);
				Type et = vt.GetGenericArguments()[0];
				foreach (object item in (IList)v) { object e; if (TryMap(item, et, map, depth + 1, out e)) list.Add(e); }
				result = list;
				return true;
			}
			if (vt.IsDefined(typeof(SerializableAttribute), false) && vt.IsClass && !vt.IsAbstract && !vt.IsGenericType && vt.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(vt);
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Declared))
					{
						object e;
						if (Serialized(f, false) && TryMap(f.GetValue(v), f.FieldType, map, depth + 1, out e)) f.SetValue(copy, e);
					}
				result = copy;
				return true;
			}
			return false;
		}
	}
}
