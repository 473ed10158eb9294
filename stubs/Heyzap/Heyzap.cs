// Stand-in for the Heyzap ads SDK (Heyzap): fetched ads become available on the next frame; a shown ad plays "show", then ("incentivized_result_complete" and) "hide" over the following frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public static void Start(string publisherId, int options)
		{
			Debug.Log("[Heyzap] started (publisher " + publisherId + ", options " + options + ")");
		}

		public static void ShowMediationTestSuite()
		{
			Debug.Log("[Heyzap] mediation test suite opened");
		}
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		public static void Fetch()
		{
			HeyzapService.incentivized.Fetch();
		}

		public static bool IsAvailable()
		{
			return HeyzapService.incentivized.available;
		}

		public static void Show()
		{
			HeyzapService.incentivized.Show();
		}

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			HeyzapService.incentivized.listener = listener == null ? null : new Action<string, string>(listener);
		}
	}

	public static class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		public static void Fetch()
		{
			HeyzapService.interstitial.Fetch();
		}

		public static bool IsAvailable()
		{
			return HeyzapService.interstitial.available;
		}

		public static void Show()
		{
			HeyzapService.interstitial.Show();
		}

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			HeyzapService.interstitial.listener = listener == null ? null : new Action<string, string>(listener);
		}
	}

	// One ad format: its fetched ad, its display listener and the steps still to report.
	internal class HeyzapAdUnit
	{
		const string Tag = "default";

		readonly string kind;
		readonly bool rewarded;
		internal bool available;
		bool fetching;
		internal Action<string, string> listener;

		internal HeyzapAdUnit(string kind, bool rewarded)
		{
			this.kind = kind;
			this.rewarded = rewarded;
		}

		internal void Fetch()
		{
			if (available || fetching)
			{
				Debug.Log("[Heyzap] " + kind + " fetch: an ad is already " + (available ? "available" : "being fetched"));
				return;
			}
			fetching = true;
			Debug.Log("[Heyzap] " + kind + " fetch");
			HeyzapService.Later(1, () =>
			{
				fetching = false;
				available = true;
				Report("available");
			});
		}

		internal void Show()
		{
			if (!available)
			{
				Debug.Log("[Heyzap] " + kind + " show: no ad available");
				HeyzapService.Later(1, () => Report("failed"));
				return;
			}
			available = false;
			Debug.Log("[Heyzap] " + kind + " show");
			HeyzapService.Later(1, () => Report("show"));
			HeyzapService.Later(2, () =>
			{
				if (rewarded)
				{
					Report("incentivized_result_complete");
				}
				Report("hide");
			});
		}

		void Report(string state)
		{
			Debug.Log("[Heyzap] " + kind + " ad: " + state);
			if (listener != null)
			{
				listener(state, Tag);
			}
		}

		internal void Clear()
		{
			available = false;
			fetching = false;
			listener = null;
		}
	}

	// The SDK's state and its frame clock: steps due at a later frame run in Engine.FrameTick.
	internal static class HeyzapService
	{
		internal static readonly HeyzapAdUnit incentivized = new HeyzapAdUnit("incentivized", true);
		internal static readonly HeyzapAdUnit interstitial = new HeyzapAdUnit("interstitial", false);
		static readonly List<KeyValuePair<int, Action>> steps = new List<KeyValuePair<int, Action>>();

		static HeyzapService()
		{
			Engine.FrameTick += Tick;
			Engine.Resetting += Reset;
		}

		internal static void Later(int frames, Action step)
		{
			steps.Add(new KeyValuePair<int, Action>(Time.frameCount + frames, step));
		}

		static void Tick()
		{
			List<KeyValuePair<int, Action>> due = steps.FindAll(s => s.Key <= Time.frameCount);
			steps.RemoveAll(s => s.Key <= Time.frameCount);
			foreach (KeyValuePair<int, Action> step in due)
			{
				try
				{
					step.Value();
				}
				catch (Exception e)
				{
					Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
				}
			}
		}

		static void Reset()
		{
			steps.Clear();
			incentivized.Clear();
			interstitial.Clear();
		}
	}
}
