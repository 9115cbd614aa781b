using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using TapjoyUnity;

namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// Wraps Tapjoy placements. It caches ready content by placement name, shows content on demand,
	/// and routes dismiss events to callbacks stored per name.
	/// </summary>
	public class TapjoyPlacementManager : ApplicationSelririxMonoBehaviour<TapjoyPlacementManager>
	{
		/// <summary>
		/// These strings go to TJPlacement.CreatePlacement. They are also the keys of both
		/// dictionaries below.
		/// </summary>
		public static class PlacementNames
		{
			/// <summary>
			/// オファーウォール
			/// </summary>
			public static readonly string OfferWall = "OfferWallInStore";
			/// <summary>
			/// バトルの敗北台
			/// </summary>
			public static readonly string BattleLose = "Announcement_BattleLose";
			/// <summary>
			/// ホームの最上部に掲載される
			/// </summary>
			public static readonly string HomeTop = "Announcement_HomeTop";
			/// <summary>
			/// ガチャの最上部に掲載される
			/// </summary>
			public static readonly string GachaTop = "Announcement_GachaTop";
			/// <summary>
			/// 強化の最上部に掲載される
			/// </summary>
			public static readonly string EnhancementTop = "Announcement_EnhancementTop";
			/// <summary>
			/// 進化の最上部に掲載される
			/// </summary>
			public static readonly string EvolutionTop = "Announcement_EvolutionTop";
			/// <summary>
			/// テレパスの最上部に掲載される
			/// </summary>
			public static readonly string DateTop = "Announcement_DateTop";
		}
		/// <summary>
		/// Holds the latest ready placement for each name. An entry is replaced on each
		/// OnContentReady and is never removed.
		/// </summary>
		Dictionary<string, TJPlacement> cachedTJPlacement = new Dictionary<string, TJPlacement> ();
		/// <summary>
		/// Holds at most one dismiss listener per name. A listener is not removed after it fires,
		/// so it runs on every later dismiss of that name until it is replaced or cleared.
		/// </summary>
		Dictionary<string, Action> onDismissListenerMap = new Dictionary<string, Action> ();

		object lockObject = new object ();

		void Awake ()
		{
		}

		/// <summary>
		/// The Tapjoy events are static. Handlers are added here and removed in OnDisable, so every
		/// += needs a matching -= there.
		/// </summary>
		void OnEnable ()
		{
			// Subscribe to Tapjoy public events
			Tapjoy.OnOffersResponse += OnOffersResponse;
			Tapjoy.OnOffersResponseFailure += OnOffersResponseFailure;

			// Subscribe to Tapjoy placement content events
			TJPlacement.OnContentDismiss += OnContentDismiss;
			TJPlacement.OnContentReady += OnContentReady;
			TJPlacement.OnContentShow += OnContentShow;
			TJPlacement.OnPurchaseRequest += OnPurchaseRequest;
			TJPlacement.OnRequestFailure += OnRequestFailure;
			TJPlacement.OnRequestSuccess += OnRequestSuccess;
			TJPlacement.OnRewardRequest += OnRewardRequest;

			// Subscribe to Tapjoy virtual currency events
			Tapjoy.OnAwardCurrencyResponse += OnAwardCurrencyResponse;
			Tapjoy.OnAwardCurrencyResponseFailure += OnAwardCurrencyResponseFailure;
			Tapjoy.OnSpendCurrencyResponse += OnSpendCurrencyResponse;
			Tapjoy.OnSpendCurrencyResponseFailure += OnSpendCurrencyResponseFailure;
			Tapjoy.OnGetCurrencyBalanceResponse += OnGetCurrencyBalanceResponse;
			Tapjoy.OnGetCurrencyBalanceResponseFailure += OnGetCurrencyBalanceResponseFailure;
			Tapjoy.OnEarnedCurrency += OnEarnedCurrency;
		}

		void OnDisable ()
		{
			// Unsubscribe to Tapjoy public events
			Tapjoy.OnOffersResponse -= OnOffersResponse;
			Tapjoy.OnOffersResponseFailure -= OnOffersResponseFailure;

			// Unsubscribe to Tapjoy placement content events
			TJPlacement.OnRequestSuccess -= OnRequestSuccess;
			TJPlacement.OnRequestFailure -= OnRequestFailure;
			TJPlacement.OnContentReady -= OnContentReady;
			TJPlacement.OnContentShow -= OnContentShow;
			TJPlacement.OnContentDismiss -= OnContentDismiss;
			TJPlacement.OnPurchaseRequest -= OnPurchaseRequest;
			TJPlacement.OnRewardRequest -= OnRewardRequest;

			// Unsubscribe to Tapjoy virtual currency events
			Tapjoy.OnAwardCurrencyResponse -= OnAwardCurrencyResponse;
			Tapjoy.OnAwardCurrencyResponseFailure -= OnAwardCurrencyResponseFailure;
			Tapjoy.OnSpendCurrencyResponse -= OnSpendCurrencyResponse;
			Tapjoy.OnSpendCurrencyResponseFailure -= OnSpendCurrencyResponseFailure;
			Tapjoy.OnGetCurrencyBalanceResponse -= OnGetCurrencyBalanceResponse;
			Tapjoy.OnGetCurrencyBalanceResponseFailure -= OnGetCurrencyBalanceResponseFailure;
			Tapjoy.OnEarnedCurrency -= OnEarnedCurrency;
		}

		/// <summary>
		/// This only requests content. A placement becomes usable by ShowPlacementByCache once
		/// OnContentReady caches it.
		/// </summary>
		public void PreLoad ()
		{
			LoadStart (PlacementNames.HomeTop);
			LoadStart (PlacementNames.EnhancementTop);
			LoadStart (PlacementNames.EvolutionTop);
			LoadStart (PlacementNames.DateTop);
		}

		void LoadStart (string name)
		{
			// The placement is not kept here. It reaches the cache only through OnContentReady.
			var p = TJPlacement.CreatePlacement (name);
			p.RequestContent ();
		}

		void SaveChache (TJPlacement placement)
		{
			lock (this.lockObject) {
				var name = placement.GetName ();
				// The old entry is removed first because Dictionary.Add throws ArgumentException
				// on a duplicate key.
				var target = this.cachedTJPlacement.GetValueOption (name);
				if (target.IsDefined ()) {
					this.cachedTJPlacement.Remove (name);
				}
				this.cachedTJPlacement.Add (name, placement);
			}
		}

		void SetDismiss (string name, Action onDismiss)
		{
			// Any earlier listener is replaced. Passing null only clears it.
			if (this.onDismissListenerMap.ContainsKey (name)) {
				this.onDismissListenerMap.Remove (name);
			}
			if (onDismiss != null) {
				this.onDismissListenerMap.Add (name, onDismiss);
			}
		}

		/// <summary>
		/// キャッシュからPlacementを表示する
		/// </summary>
		public void ShowPlacementByCache (string name, Action onDismiss = null)
		{
			var target = this.cachedTJPlacement.GetValueOption (name);

			if (target.IsDefined ()) {
				this.SetDismiss (name, onDismiss);
				target.Get ().ShowContent ();
			} else {
				// When nothing is cached, onDismiss runs at once, so the caller carries on as if
				// the content had been shown and closed.
				if (onDismiss != null)
					onDismiss ();
			}
		}

		public void ShowPlacement (string name, Action onFailure, Action onDismiss = null, bool useIndicator = true)
		{
			// The listener is set before the request and replaces any listener set earlier for
			// this name.
			this.SetDismiss (name, onDismiss);
			StartCoroutine (this.Wait (name, onFailure, useIndicator));
		}

		IEnumerator Wait (string name, Action onFailure, bool useIndicator)
		{
			var placement = TJPlacement.CreatePlacement (name);

			if (placement != null) {
				if (useIndicator)
					GlobalMenuManager.Instance.ShowLoadIndicator ();
				placement.RequestContent ();

				// waitTime = 3.0 / 10 = 0.3 s. retry-- is a post-decrement, so retry values 10
				// down to 0 pass the check. That allows up to 11 waits, about 3.3 s.
				float totalWaitTime = 3.0f;
				float retry = 10;
				float waitTime = totalWaitTime / retry;

				while (!placement.IsContentReady () && (retry--) >= 0) {
					yield return new UnityEngine.WaitForSeconds (waitTime);
				}

				// Readiness is checked again after the loop, so content that became ready during
				// the last wait is still shown.
				if (placement.IsContentReady ()) {
					if (useIndicator)
						GlobalMenuManager.Instance.HideLoadIndicator ();
					placement.ShowContent ();
				} else {
					if (useIndicator)
						GlobalMenuManager.Instance.HideLoadIndicator ();
					onFailure ();
				}
			} else {
				// CreatePlacement returned null, so failure is reported without showing the
				// indicator.
				onFailure ();
			}
		}

		void OnOffersResponse ()
		{
			Debug.Log ("CALL OnOffersResponse");
		}

		void OnOffersResponseFailure (string error)
		{
			Debug.Log ("CALL OnOffersResponseFailure: " + error);
		}

		// Called after a content unit has been closed.
		// This is a convenience method for when the user exits the content, and control is returned to the client app.
		// @IMPORTANT: When an ad is show, a new TJPlacement is allocated, so the
		// following parameter will NOT match any TJPlacement(s) in the client app.
		void OnContentDismiss (TJPlacement placement)
		{
			Debug.Log ("CALL OnContentDismiss: " + placement.GetName ());
			// Because of that mismatch, the listener is looked up by name, not by object.
			var target = this.onDismissListenerMap.GetValueOption (placement.GetName ());
			if (target.IsDefined ()) {
				target.Get () ();
			}
		}

		// Called when the content is actually available to display.
		void OnContentReady (TJPlacement placement)
		{
			Debug.Log ("CALL OnContentReady: " + placement.GetName ());
			// Every ready placement replaces the cached entry with its name, including placements
			// requested by ShowPlacement.
			this.SaveChache (placement);
		}

		// Called after the content unit has been shown on the device screen
		void OnContentShow (TJPlacement placement)
		{
			Debug.Log ("CALL OnContentShow: " + placement.GetName ());
		}

		// Called when the user has initiated a purchase that cannot be tracked
		// automatically and needs to be tracked manually for the client app
		// using the TapjoyConnect MakePurchase() call
		void OnPurchaseRequest (TJPlacement placement, TJActionRequest request, string productId)
		{
			Debug.Log ("CALL OnPurchaseRequest: " + placement.GetName () + ", " + productId);
		}

		// Called when the content failed to retrieve
		void OnRequestFailure (TJPlacement placement, string error)
		{     
			Debug.Log ("CALL OnRequestFailure: " + placement.GetName () + ", " + error);
		}

		// Called when the content has successfully been retrieved
		void OnRequestSuccess (TJPlacement placement)
		{     
			Debug.Log ("CALL OnRequestSuccess: " + placement.GetName ());
		}

		// Called when the user has initiated an action that requires a reward and
		// needs to be tracked manually for the client app using the
		// TapjoyConnect ActionComplete() call
		void OnRewardRequest (TJPlacement placement, TJActionRequest request, string itemId, int quantity)
		{
			Debug.Log ("CALL OnRewardRequest: " + placement.GetName () + ", " + itemId + ", " + quantity);
		}

		void OnAwardCurrencyResponse (string currencyName, int balance)
		{
			Debug.Log ("CALL OnAwardCurrencyResponse: " + currencyName + ", " + balance);
		}

		void OnAwardCurrencyResponseFailure (string errorMessage)
		{
			Debug.Log ("CALL OnAwardCurrencyResponseFailure: " + errorMessage);
		}

		void OnSpendCurrencyResponse (string currencyName, int balance)
		{
			Debug.Log ("CALL OnSpendCurrencyResponse: " + currencyName + ", " + balance);
		}

		void OnSpendCurrencyResponseFailure (string errorMessage)
		{
			Debug.Log ("CALL OnSpendCurrencyResponseFailure: " + errorMessage);
		}

		void OnGetCurrencyBalanceResponse (string currencyName, int balance)
		{
			Debug.Log ("CALL OnGetCurrencyBalanceResponse: " + currencyName + ", " + balance);
		}

		void OnGetCurrencyBalanceResponseFailure (string errorMessage)
		{
			Debug.Log ("CALL OnGetCurrencyBalanceResponseFailure: " + errorMessage);
		}

		void OnEarnedCurrency (string currencyName, int amount)
		{
			Debug.Log ("CALL OnEarnedCurrency: " + currencyName + ", " + amount);
		}
	}
}
