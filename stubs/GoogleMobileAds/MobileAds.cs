// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds, GoogleMobileAds.Api, GoogleMobileAds.Api.Mediation.AppLovin): ads load at once, show nothing and report their events on later frames.
using System;
using UnityEngine;

namespace GoogleMobileAds
{
	class StandInMarker { }
}

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
	public static class AppLovin
	{
		public static void SetHasUserConsent(bool hasUserConsent) { Debug.Log("[Ads] AppLovin consent " + hasUserConsent); }
	}
}

namespace GoogleMobileAds.Api
{
	public enum AdapterState { NotReady, Ready }

	public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

	public class AdapterStatus
	{
		public AdapterState InitializationState { get; internal set; }
	}

	public class InitializationStatus
	{
		public AdapterStatus getAdapterStatusForClassName(string className)
		{
			// Any class name, even one of no adapter, gives Ready in this stub, whereas the SDK
			// reports each adapter's real state.
			return new AdapterStatus { InitializationState = AdapterState.Ready };
		}
	}

	public static class MobileAds
	{
		public static void Initialize(Action<InitializationStatus> initCompleteAction)
		{
			Debug.Log("[Ads] initialize");
			HostEnvironment.RunLater(() => initCompleteAction(new InitializationStatus()));
		}
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdSize
	{
		public static readonly AdSize MediumRectangle = new AdSize(300, 250);
		public int Width { get; private set; }
		public int Height { get; private set; }
		public AdSize(int width, int height) { Width = width; Height = height; }
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class Reward : EventArgs
	{
		public string Type { get; internal set; }
		public double Amount { get; internal set; }
	}

	/// <summary>What every ad format shares: load at once (OnAdLoaded on the next frame) and the full-screen show cycle.</summary>
	public abstract class StandInAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		/// <summary>
		/// Never raised in this stub because every load succeeds, unlike the SDK, which raises it
		/// when no ad is served.
		/// </summary>
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		internal bool loaded, destroyed;
		internal string kind;

		internal void Load()
		{
			HostEnvironment.RunLater(() => {
				if (destroyed) return;
				loaded = true;
				if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
			});
		}

		internal void ShowFullScreen(Action between)
		{
			if (!loaded || destroyed) { Debug.Log("[Ads] " + kind + " show asked before it loaded"); return; }
			loaded = false;
			Debug.Log("[Ads] " + kind + " shown");
			HostEnvironment.RunLater(() => { if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty); });
			HostEnvironment.RunLater(between, 2);
			// The ad closes by itself three frames after Show, whereas the SDK's full-screen ad
			// stays open until the user dismisses it.
			HostEnvironment.RunLater(() => { Debug.Log("[Ads] " + kind + " closed"); if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty); }, 3);
		}

		public bool IsLoaded() { return loaded && !destroyed; }

		public void Destroy() { destroyed = true; loaded = false; }
	}

	public class InterstitialAd : StandInAd
	{
		public InterstitialAd(string adUnitId) { kind = "interstitial"; }

		public void LoadAd(AdRequest request) { Load(); }

		public void Show() { ShowFullScreen(() => { }); }
	}

	public class RewardBasedVideoAd : StandInAd
	{
		static RewardBasedVideoAd _instance = new RewardBasedVideoAd();
		static RewardBasedVideoAd() { Engine.Resetting += () => _instance = new RewardBasedVideoAd(); }
		public static RewardBasedVideoAd Instance { get { return _instance; } }

		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;

		RewardBasedVideoAd() { kind = "rewarded video"; }

		public void LoadAd(AdRequest request, string adUnitId) { Load(); }

		public void Show()
		{
			ShowFullScreen(() => {
				if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
				Debug.Log("[Ads] rewarded video rewarded");
				// Every view pays a fixed reward of type "reward" and amount 1, whereas the SDK
				// pays what the ad unit is set up to give.
				if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
			});
		}
	}

	/// <summary>A banner only keeps its state: loaded, shown or hidden, and where it stands.</summary>
	public class BannerView : StandInAd
	{
		public bool IsShown { get; private set; }

		/// <summary>
		/// The ad unit, size and position are ignored here, and both SetPosition overloads below do
		/// nothing, unlike the SDK, which places the banner by them.
		/// </summary>
		public BannerView(string adUnitId, AdSize adSize, int x, int y) { kind = "banner"; IsShown = true; }

		public void LoadAd(AdRequest request) { Load(); }

		public void Show() { if (!IsShown) Debug.Log("[Ads] banner shown"); IsShown = true; }

		public void Hide() { if (IsShown) Debug.Log("[Ads] banner hidden"); IsShown = false; }

		public void SetPosition(int x, int y) { }

		public void SetPosition(AdPosition adPosition) { }
	}
}
