// Stand-in for Unity's engine (UnityEngine): rendering, animation, audio and particle holders. They keep what the code sets and
// give it back; nothing is drawn or heard. The orthographic Camera maps world and screen points.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 4, height = 4;
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		private readonly Dictionary<string, object> props = new Dictionary<string, object>();

		public void SetTexture(string name, Texture value) { props[name] = value; }
		public void SetFloat(string name, float value) { props[name] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		private Material mat;

		public Material material
		{
			get
			{
				if (mat == null)
					mat = new Material { name = name + " material" };
				return mat;
			}
			set { mat = value; }
		}
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
	}

	public class GUITexture : Behaviour { }

	public struct AnimatorStateInfo
	{
		internal string stateName;
		public float normalizedTime;

		public bool IsName(string name) { return stateName == name || stateName != null && stateName.EndsWith("." + name); }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		private string state = "";
		private float stateStart;

		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters.Remove(name); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		/// <summary>True while the trigger is set and not yet reset (the holder has no state machine to consume it).</summary>
		public bool IsTriggerSet(string name) { return GetBool(name); }
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			state = stateName;
			stateStart = Time.time;
		}
		public void StopPlayback() { }
		public bool IsInTransition(int layer) { return false; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			return new AnimatorStateInfo { stateName = state, normalizedTime = Time.time - stateStart };
		}
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool mute;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			Debug.Log("[Audio] " + name + " plays " + (clip != null ? clip.name : "its clip") + " at volume " + volume);
		}
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
		public void Simulate(float t, bool withChildren, bool restart) { }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		private static readonly List<Camera> all = new List<Camera>();

		public Camera() { all.Add(this); }

		internal static void ResetAll() { all.Clear(); }

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				all.RemoveAll(c => !Alive(c));
				foreach (Camera c in all)
					if (c.gameObject != null && !c.gameObject.isAsset && c.enabled && c.gameObject.activeInHierarchy && c.tag == "MainCamera")
						return c;
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2f * orthographicSize) + 0.5f, p.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2f * orthographicSize, c.z + v.z);
		}
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 w = ScreenToWorldPoint(new Vector3(s.x, s.y, 0f));
			return new Ray(new Vector3(w.x, w.y, transform.position.z), Vector3.forward);
		}
	}
}
