// What a scene file would hold for the inspector fields that the builder does not set by hand: Unity never leaves a serialized
// string, array, list or [Serializable] object null, and a scene author drags an object into each reference. The wirer does the
// same: a reference to one of the game's components points at the scene's one instance (made, and wired in turn, if the
// scene has none); a control, renderer, tween or plain object reference gets its own child object named after the field;
// art gets a blank placeholder named after the field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class Wiring
	{
		/// <summary>How many entries an inspector array of scene objects holds when the builder does not say.</summary>
		public const int DefaultArrayLength = 3;

		private static readonly Assembly stubs = typeof(GameObject).Assembly;

		/// <summary>Wires every component of the scene, and whatever the wiring makes, until nothing is left unset.</summary>
		public static void WireScene()
		{
			Queue<Component> todo = new Queue<Component>();
			HashSet<Component> seen = new HashSet<Component>(ReferenceEqualityComparer.Instance);
			foreach (GameObject go in Engine.SceneObjects())
				foreach (Component c in go.GetComponents<Component>())
					if (seen.Add(c))
						todo.Enqueue(c);
			while (todo.Count > 0)
			{
				Component c = todo.Dequeue();
				foreach (Component made in Wire(c))
					if (seen.Add(made))
						todo.Enqueue(made);
			}
		}

		/// <summary>Fills the unset inspector fields of one component; gives back the components it made.</summary>
		public static List<Component> Wire(Component c)
		{
			List<Component> made = new List<Component>();
			for (Type t = c.GetType(); t != null && t.Assembly != stubs; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
						continue;
					object v = f.GetValue(c);
					if (v is UnityEngine.Object ? (UnityEngine.Object)v != null : v != null)
						continue;
					object filled = Fill(f.FieldType, f.Name, c.gameObject, made, t.Name + "." + f.Name);
					if (filled != null)
						f.SetValue(c, filled);
				}
			return made;
		}

		private static object Fill(Type type, string name, GameObject holder, List<Component> made, string key)
		{
			if (type == typeof(string))
				return "";
			if (type.IsArray)
			{
				Type e = type.GetElementType();
				bool sceneRef = e == typeof(GameObject) || e == typeof(Transform) || typeof(Component).IsAssignableFrom(e) && e.Assembly == stubs && !IsArt(e);
				int length;
				SceneManifest.Lengths.TryGetValue(key, out length);
				Array a = Array.CreateInstance(e, Math.Max(length, sceneRef ? DefaultArrayLength : 0));
				for (int i = 0; i < a.Length; i++)
					a.SetValue(e.IsValueType ? Activator.CreateInstance(e) : Fill(e, name + i, holder, made, key), i);
				return a;
			}
			string[] parts;
			if ((type == typeof(GameObject) || type == typeof(Transform)) && SceneManifest.Parts.TryGetValue(key, out parts))
			{
				GameObject go = Holding(parts) ?? Child(name, holder);
				foreach (string part in parts)
					AddPart(go, part, made);
				return type == typeof(GameObject) ? (object)go : go.transform;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				Type e = type.GetGenericArguments()[0];
				int length;
				SceneManifest.Lengths.TryGetValue(key, out length);
				for (int i = 0; i < length; i++)
					list.Add(e.IsValueType ? Activator.CreateInstance(e) : Fill(e, name + i, holder, made, key));
				return list;
			}
			if (IsArt(type))
			{
				UnityEngine.Object art = (UnityEngine.Object)Activator.CreateInstance(type, true);
				art.name = name;
				return art;
			}
			if (type == typeof(GameObject))
				return Child(name, holder);
			if (type == typeof(Transform))
				return Child(name, holder).transform;
			if (type == typeof(Camera) && Camera.main != null)
				return Camera.main;
			if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
			{
				if (type.Assembly == stubs)
				{
					GameObject child = Child(name, holder);
					Component part = AddPart(child, type.Name, made) ?? child.AddComponent(type);
					if (SceneManifest.Parts.TryGetValue(key, out parts))
						foreach (string extra in parts)
							AddPart(child, extra, made);
					return child.GetComponent(type);
				}
				Component existing = Existing(type);
				if (existing != null)
					return existing;
				GameObject go = new GameObject(type.Name);
				Component own = go.AddComponent(type);
				made.Add(own);
				return own;
			}
			if (!type.IsAbstract && !type.IsInterface && !type.IsValueType && type.IsSerializable && type.Assembly != stubs
				&& !typeof(Delegate).IsAssignableFrom(type) && !typeof(IEnumerable).IsAssignableFrom(type)
				&& type.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(type);
			return null;
		}

		private static bool IsArt(Type t)
		{
			return typeof(Sprite).IsAssignableFrom(t) || typeof(Texture).IsAssignableFrom(t) || typeof(AudioClip).IsAssignableFrom(t)
				|| typeof(Material).IsAssignableFrom(t);
		}

		/// <summary>A renderer made for a reference shows a blank sprite, as a scene's renderer shows its art; a tween made for a
		/// reference fades, moves or sizes a control on its own object, as a scene's tween targets one.</summary>
		public static void Dress(Component part)
		{
			SpriteRenderer sr = part as SpriteRenderer;
			if (sr != null && sr.sprite == null)
				sr.sprite = new Sprite { name = part.name };
			if (part is dfTweenPlayableBase && !(part is dfTweenGroup))
			{
				dfControl target = part.GetComponent<dfControl>() ?? part.gameObject.AddComponent<dfSprite>();
				if (part is dfTweenFloat)
				{
					dfTweenFloat t = (dfTweenFloat)part;
					t.Target = new dfComponentMemberInfo { Component = target, MemberName = "Opacity" };
					t.EndValue = 1f;
					t.Length = 0.3f;
				}
				else if (part is dfTweenVector3)
				{
					dfTweenVector3 t = (dfTweenVector3)part;
					t.Target = new dfComponentMemberInfo { Component = target, MemberName = "RelativePosition" };
					t.Length = 0.3f;
				}
				else if (part is dfTweenVector2)
				{
					dfTweenVector2 t = (dfTweenVector2)part;
					t.Target = new dfComponentMemberInfo { Component = target, MemberName = "Size" };
					t.Length = 0.3f;
				}
			}
		}

		private static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

		private static Type TypeNamed(string name)
		{
			Type t;
			if (typesByName.TryGetValue(name, out t))
				return t;
			foreach (Assembly a in new[] { typeof(Scenes).Assembly, typeof(GameplayManager).Assembly, stubs })
				foreach (Type x in a.GetTypes())
					if (x.Name == name && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract)
						t = x;
			typesByName[name] = t;
			return t;
		}

		/// <summary>Adds the named component to the object unless it holds one already; gives back the one it holds.</summary>
		private static Component AddPart(GameObject go, string typeName, List<Component> made)
		{
			Type t = TypeNamed(typeName);
			if (t == null)
				return null;
			Component c = go.GetComponent(t);
			if (c != null)
				return c;
			c = go.AddComponent(t);
			Dress(c);
			made.Add(c);
			return c;
		}

		/// <summary>The scene object that already holds the game's components named (a camera script on the camera ...).</summary>
		private static GameObject Holding(string[] parts)
		{
			foreach (string p in parts)
			{
				Type t = TypeNamed(p);
				if (t == null || t.Assembly == stubs)
					continue;
				Component c = Existing(t);
				if (c != null)
					return c.gameObject;
			}
			return null;
		}

		/// <summary>The scene's instance of a component type, active or not.</summary>
		public static Component Existing(Type type)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				Component c = go.GetComponent(type);
				if (c != null)
					return c;
			}
			return null;
		}

		private static GameObject Child(string name, GameObject holder)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(holder.transform, false);
			return go;
		}
	}
}
