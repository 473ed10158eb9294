// The scenes, built as Unity would load them from the scene files that are not in the repo: the objects the code finds by tag
// or name, each with the project's components, the inspector references between them, the prefabs, and the button bindings.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static readonly string[] Names = { "Loading", "Game" };

		/// <summary>Answers the engine's scene requests (Engine.SceneBuilder).</summary>
		public static void Build(int index)
		{
			if (index == 0)
				BuildLoading();
			else if (index == 1)
				BuildGame();
			else
				Debug.LogError("Scene " + index + " is not in the build.");
		}

		/// <summary>Scene 0: the boot splash. LoadingScreen shows the logos, plays the jingle and loads scene 1.</summary>
		public static LoadingScreen BuildLoading()
		{
			GameObject root = new GameObject("LoadingScreen");
			LoadingScreen ls = root.AddComponent<LoadingScreen>();
			ls.showLoadBar = true;
			ls.delayTime = 2f;
			ls.splashBack = Control<dfSprite>("SplashBack", root);
			ls.splashLogo = Control<dfSprite>("SplashLogo", root);
			ls.ncLogo = Control<dfSprite>("NcLogo", root);
			ls.coverSprite = Control<dfSprite>("Cover", root);
			ls.loadSlider = Control<dfSlider>("LoadSlider", root);
			ls.clip = root.AddComponent<AudioSource>();
			ls.clip.clip = new AudioClip { name = "Jingle" };
			root.AddComponent<GUITexture>().enabled = false;
			dfSprite faderSprite = Control<dfSprite>("Fader", root);
			ls.fader = faderSprite.gameObject.AddComponent<FullScreenFaderUI>();
			ls.fader.loadScene = true;
			return ls;
		}

		/// <summary>Binds a control's (or tween's) event to a handler, as the scene's dfEventBinding does (once, whoever binds it first).</summary>
		internal static void Bind(Component control, string evt, Component target, string method)
		{
			foreach (dfEventBinding b in control.GetComponents<dfEventBinding>())
				if (b.DataTarget != null && b.DataTarget.Component == target && b.DataTarget.MemberName == method)
					return;
			dfEventBinding binding = control.gameObject.AddComponent<dfEventBinding>();
			binding.DataSource = new dfComponentMemberInfo { Component = control, MemberName = evt };
			binding.DataTarget = new dfComponentMemberInfo { Component = target, MemberName = method };
		}

		/// <summary>A child object holding one Daikon Forge control of the given kind.</summary>
		internal static T Control<T>(string name, GameObject parent) where T : Component
		{
			GameObject go = new GameObject(name);
			if (parent != null)
				go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}
	}
}
