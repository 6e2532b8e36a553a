/*
 * Drives the purchase panel for the full game. It finds the SyranexTrial2 in the scene, hooks the
 * Unibiller store events, and polls the store every half second until the right item has a price
 * to show on the buy button. CheckBuyStatus is the shared refresh that the store callbacks and
 * finished purchase coroutines run. It switches between the buy/restore view and the
 * already-bought view based on paid, membership and trial state. Buy and Restore hide the controls
 * and show a loading image until a callback refreshes the panel, and a completed purchase can
 * reload the scene once the game reports itself paid.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using SimpleJSON;
using Unibill;
using Unibill.Impl;
using UnityEngine.Networking;

/// <summary>
/// Purchase panel that shows either the store price with buy and restore buttons or the
/// already-bought state, driven by the SyranexTrial2 found in the scene.
/// </summary>
public class BuyPanelScript : MonoBehaviour
{
		/// <summary>
		/// Set at the end of Init so the scene lookup, event hooks and transaction clearing run
		/// only once per component instance.
		/// </summary>
		bool initialized = false;

		SyranexTrial2 ft;

		public GameObject registerPanel;
		public GameObject buyButton;
		public GameObject restoreButton;
		public GameObject alreadyBoughtText;
		public GameObject loadingImage;
		public GameObject prebuyText;

		/// <summary>
		/// Becomes true once the buy button shows a price; UpdatePrice cancels its own repeat when
		/// it sees this flag.
		/// </summary>
		bool pricesLoaded;

		/// <summary>
		/// Rebuilds every panel element from current state, and also hides the loading image; it
		/// reads ft, so Init must have run first.
		/// </summary>
		void CheckBuyStatus ()
		{

				loadingImage.SetActive (false);

				// The register panel stays visible until the PlayerPrefs key "FibT_acc" holds
				// exactly "OK".
				if (PlayerPrefs.GetString ("FibT_acc") != "OK") {
						registerPanel.SetActive (true);
				} else {
						registerPanel.SetActive (false);
				}

				// Paid users, and members when the premium function is Unlock, get the
				// already-bought view; the price poll is stopped because the buy button is hidden.
				if (ft.CheckIsPaid () || (ft.CheckIsMember () && ft.premiumFunction == SyranexTrial2.PremiumFunction.Unlock)) {
						buyButton.SetActive (false);
						restoreButton.SetActive (false);
						prebuyText.SetActive (false);

						alreadyBoughtText.SetActive (true);
						ft.backButton.SetActive (true);

						CancelInvoke ("UpdatePrice");
				} else {
						buyButton.SetActive (true);
						restoreButton.SetActive (true);
						alreadyBoughtText.SetActive (false);
						prebuyText.SetActive (true);

						// After the trial ends the wording depends on the freemium type; for any
						// other type the prompt keeps whatever text it already had.
						if (ft.IsTrialEnd ()) {
								if (ft.freemiumType == SyranexTrial2.FreemiumType.TrialTotalMinutes) {
										prebuyText.GetComponent<Text> ().text = Localization.Instance.GetString ("SyranexTrial", "Please, purchase to unlock the unlimited version.");
								} else if (ft.freemiumType == SyranexTrial2.FreemiumType.TrialLevelPart) {
										prebuyText.GetComponent<Text> ().text = Localization.Instance.GetString ("SyranexTrial", "Please, buy full version to continue.");
								}
						} else {
								prebuyText.GetComponent<Text> ().text = Localization.Instance.GetString ("SyranexTrial", "You can unlock the unlimited version of the game right now.");
						}
				}
		}

		/// <summary>
		/// Runs each time the panel is shown, resetting pricesLoaded and restarting the poll so a
		/// reopened panel fetches the price again.
		/// </summary>
		void OnEnable ()
		{
				Init ();

				loadingImage.SetActive (false);

				CancelInvoke ("UpdatePrice");
				pricesLoaded = false;
				InvokeRepeating ("UpdatePrice", 0.5f, 0.5f);

				CheckBuyStatus ();
		}

		void Init ()
		{
				if (initialized)
						return;

				ft = FindObjectOfType<SyranexTrial2> ();

				// Handlers are attached and Initialise is called only while Unibiller reports it
				// is not initialised.
				if (!Unibiller.Initialised) {
						Unibiller.onBillerReady += onBillerReady;
						Unibiller.onTransactionsRestored += onTransactionsRestored;
						Unibiller.onPurchaseCancelled += onCancelled;
						Unibiller.onPurchaseFailed += onFailed;
						Unibiller.onPurchaseCompleteEvent += onPurchased;
						Unibiller.onPurchaseDeferred += onDeferred;
						Unibiller.onDownloadProgressedEvent += (item, progress) => {
								Debug.Log (item + " " + progress);
						};
						Unibiller.onDownloadFailedEvent += (arg1, arg2) => {
								Debug.LogError (arg2);
						};
						// Logs every file in the finished download directory and prints the
						// contents of names ending in "txt" that are under 10000 bytes.
						Unibiller.onDownloadCompletedEventString += (obj, dir) => {
								Debug.Log ("Completed download: " + obj);
								DirectoryInfo d = new DirectoryInfo (dir);
								foreach (var file in d.GetFiles()) {
										Debug.Log (file.Name);
										if (file.Name.EndsWith ("txt") && file.Length < 10000) {
												Debug.Log (Util.ReadAllText (file.FullName));
										}
								}
						};  
						Unibiller.Initialise ();
				}

				CancelInvoke ("UpdatePrice");
				pricesLoaded = false;
				InvokeRepeating ("UpdatePrice", 0.5f, 0.5f);

				Unibiller.clearTransactions ();

				initialized = true;
		}

		/// <summary>
		/// Repeats every 0.5 s. It looks for "full_game_sale" when the premium function is
		/// HalfPrice and the user is a member, and for "full_game" otherwise. It stops once that
		/// item has a non-null localized price string; until then the button keeps its existing
		/// text.
		/// </summary>
		void UpdatePrice ()
		{
				if (pricesLoaded) {
						CancelInvoke ("UpdatePrice");
						return;
				}
				PurchasableItem[] allItems = Unibiller.AllPurchasableItems;
				if (ft.premiumFunction == SyranexTrial2.PremiumFunction.HalfPrice && ft.CheckIsMember ()) {
						for (int i = 0; i < allItems.Length; i++) {
								if (allItems [i].Id == "full_game_sale") {
										if (allItems [i].localizedPriceString != null) {
												// The label is the localized price string minus its
												// last character, e.g. a 6-character string shows
												// its first 5.
												buyButton.GetComponentInChildren<Text> ().text = allItems [i].localizedPriceString.Substring (0, allItems [i].localizedPriceString.Length - 1);
												pricesLoaded = true;
												CancelInvoke ("UpdatePrice");
												break;
										}
								}
						}
				} else {
						for (int i = 0; i < allItems.Length; i++) {
								if (allItems [i].Id == "full_game") {
										if (allItems [i].localizedPriceString != null) {
												buyButton.GetComponentInChildren<Text> ().text = allItems [i].localizedPriceString.Substring (0, allItems [i].localizedPriceString.Length - 1);
												pricesLoaded = true;
												CancelInvoke ("UpdatePrice");
												break;
										}
								}
						}
				}
		}
	
		void onBillerReady (UnibillState state)
		{
				Debug.Log ("onBillerReady:" + state);
		}

		/// <summary>
		/// The success flag is not read; the panel is refreshed in either case.
		/// </summary>
		void onTransactionsRestored (bool success)
		{
				CheckBuyStatus ();

				Debug.Log ("Transactions restored.");
		}

		void onPurchased (PurchaseEvent e)
		{
				Debug.Log ("Purchase OK: " + e.PurchasedItem.Id);
				Debug.Log ("Receipt: " + e.Receipt);
				Debug.Log (string.Format ("{0} has now been purchased {1} times.", e.PurchasedItem.name, Unibiller.GetPurchaseCount (e.PurchasedItem)));

				// The receipt is parsed as JSON, and only receipts with a "json" field are sent on
				// for processing by SyranexTrial2.
				var rc = JSON.Parse(e.Receipt);
				
				if (rc["json"] != null)
				{
					StartCoroutine (AndroidProcessBuying ((string)rc ["json"]));
				}
		}

		/// <summary>
		/// Waits for SendAndroidInApp to finish, refreshes the panel, reloads the active scene if
		/// the game now reports paid, and clears transactions last.
		/// </summary>
		IEnumerator AndroidProcessBuying (string purchaseStr)
		{
				yield return StartCoroutine (ft.SendAndroidInApp (purchaseStr));

				CheckBuyStatus ();

				if (ft.CheckIsPaid ()) {
                		UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
				}

				Unibiller.clearTransactions ();
		}


		/// <summary>
		/// Sends the receipt, then checks account activation up to 8 times, 4 seconds apart (about
		/// 32 s at most), leaving early once paid; afterwards it reloads if paid and refreshes the
		/// panel.
		/// </summary>
		IEnumerator IOSProcessBuying (string purchaseStr)
		{
				yield return StartCoroutine (ft.SendIOSInApp (purchaseStr));

				int i = 0;

				while (i < 8) {
						yield return new WaitForSeconds (4f);

						yield return StartCoroutine (ft.CheckAccountActivation ());

						if (ft.CheckIsPaid ()) {
								break;
						}

						i++;
				}


				if (ft.CheckIsPaid ()) {
                		UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
				}

				CheckBuyStatus ();

				Unibiller.clearTransactions ();
		}

		/// <summary>
		/// Cancel, defer and failure all refresh the panel, which restores the buy and restore
		/// buttons, and then hide the loading image.
		/// </summary>
		void onCancelled (PurchasableItem item)
		{
				CheckBuyStatus ();
				loadingImage.SetActive (false);
				Debug.Log ("Purchase cancelled: " + item.Id);
		}

		void onDeferred (PurchasableItem item)
		{
				CheckBuyStatus ();
				loadingImage.SetActive (false);
				Debug.Log ("Purchase deferred blud: " + item.Id);
		}

		void onFailed (PurchasableItem item)
		{
				CheckBuyStatus ();
				loadingImage.SetActive (false);
				Debug.Log ("Purchase failed: " + item.Id + " ");
		}

		/// <summary>
		/// Uses the same item choice as UpdatePrice, so the price shown and the item bought come
		/// from the same rule.
		/// </summary>
		public void Buy ()
		{
				buyButton.SetActive (false);
				restoreButton.SetActive (false);
				prebuyText.SetActive (false);
				loadingImage.SetActive (true);

				PurchasableItem[] allItems = Unibiller.AllPurchasableItems;
				if (ft.premiumFunction == SyranexTrial2.PremiumFunction.HalfPrice && ft.CheckIsMember ()) {
						for (int i = 0; i < allItems.Length; i++) {
								if (allItems [i].Id == "full_game_sale") {
										Unibiller.initiatePurchase (allItems [i], string.Empty);
										break;
								}
						}
				} else {
						for (int i = 0; i < allItems.Length; i++) {
								if (allItems [i].Id == "full_game") {
										Unibiller.initiatePurchase (allItems [i], string.Empty);
										break;
								}
						}
				}
		}

		/// <summary>
		/// The result comes back through onTransactionsRestored, which refreshes the panel.
		/// </summary>
		public void Restore ()
		{
				buyButton.SetActive (false);
				restoreButton.SetActive (false);
				prebuyText.SetActive (false);
				loadingImage.SetActive (true);

				Unibiller.restoreTransactions ();

		}

		void Start ()
		{

		}

		void Update ()
		{

		}
}
