// Stand-in for the Heyzap ads SDK (Heyzap): fetched ads become available on the next frame; a shown ad plays "show", then ("incentivized_result_complete", or "_incomplete" when a test closes it early, and) "hide" over the following frames.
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

		/// <summary>
		/// Test-only switch: the viewer closes the next rewarded video before its end, so it reports
		/// "incentivized_result_incomplete" instead of "incentivized_result_complete". It turns itself off after that video and
		/// on Engine.Resetting. The game never sets it.
		/// </summary>
		public static bool TestClosesNextVideoEarly;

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
			Engine.Later(1, () =>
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
				Engine.Later(1, () => Report("failed"));
				return;
			}
			available = false;
			Debug.Log("[Heyzap] " + kind + " show");
			Engine.Later(1, () => Report("show"));
			Engine.Later(2, () =>
			{
				if (rewarded)
				{
					Report(HZIncentivizedAd.TestClosesNextVideoEarly ? "incentivized_result_incomplete" : "incentivized_result_complete");
					HZIncentivizedAd.TestClosesNextVideoEarly = false;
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

	// The SDK's state.
	internal static class HeyzapService
	{
		internal static readonly HeyzapAdUnit incentivized = new HeyzapAdUnit("incentivized", true);
		internal static readonly HeyzapAdUnit interstitial = new HeyzapAdUnit("interstitial", false);
		static HeyzapService()
		{
			Engine.Resetting += Reset;
		}

		static void Reset()
		{
			incentivized.Clear();
			interstitial.Clear();
			HZIncentivizedAd.TestClosesNextVideoEarly = false;
		}
	}
}
