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
		public const int DefaultArrayLength = 6;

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
					object filled = Fill(f.FieldType, f.Name, c.gameObject, made);
					if (filled != null)
						f.SetValue(c, filled);
				}
			return made;
		}

		private static object Fill(Type type, string name, GameObject holder, List<Component> made)
		{
			if (type == typeof(string))
				return "";
			if (type.IsArray)
			{
				Type e = type.GetElementType();
				bool sceneRef = e == typeof(Transform) || typeof(Component).IsAssignableFrom(e) && e.Assembly == stubs && !IsArt(e);
				Array a = Array.CreateInstance(e, sceneRef ? DefaultArrayLength : 0);
				for (int i = 0; i < a.Length; i++)
					a.SetValue(Fill(e, name + i, holder, made), i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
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
					Component part = Child(name, holder).AddComponent(type);
					Dress(part);
					made.Add(part);
					return part;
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
				|| typeof(Material).IsAssignableFrom(t) || typeof(Shader).IsAssignableFrom(t) || typeof(RuntimeAnimatorController).IsAssignableFrom(t);
		}

		/// <summary>A renderer made for a reference shows a blank sprite, as a scene's renderer shows its art.</summary>
		public static void Dress(Component part)
		{
			SpriteRenderer sr = part as SpriteRenderer;
			if (sr != null && sr.sprite == null)
				sr.sprite = new Sprite { name = part.name };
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
