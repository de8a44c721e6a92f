/*
 * Runs a purchase in two legs. Buy stores the site id and callback and asks Purchaser to charge
 * the store. A store success is backed up in PlayerPrefs, sent to the server, and timed out after
 * 30 seconds. The server's response removes the backup and reports to the callback. Static fields
 * hold a single purchase in flight, so a new Buy replaces the earlier one.
 */
using CALVENEX.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace CALVENEX.Payments {
	public sealed class PurchaseManager : MonoBehaviour {
		#region Fields

		/// <summary>
		/// Set in OnEnable. The static handlers use it only to start and stop coroutines.
		/// </summary>
		private static PurchaseManager instance;

		/// <summary>
		/// Cleared after its one call, so any later response or timeout does nothing.
		/// </summary>
		private static Action<PaymentError> onFinishBuyCallback = null;

		/// <summary>
		/// Site id of the pending Buy. It is reset to 0 only after a store failure.
		/// </summary>
		private static int oldSiteID = 0;
		/// <summary>
		/// Only a server response carrying this id, for the current profile, completes the
		/// callback.
		/// </summary>
		private static string lastTrId = string.Empty;
		private static Coroutine longCor = null;

		#endregion

		#region Methods

		/// <summary>
		/// Resends every saved purchase without clearing the list. An entry goes away only when a
		/// server response removes it by transaction id.
		/// </summary>
		private static void RestoreBackup() {
			if (!CoreManager.inAccount)
				return;

			Logger.Log("PurchaseManager: restoring backup.");

			string jText = PlayerPrefs.GetString(CoreManager.profile.id.ToString() + "_purchase_backup", string.Empty);
			if (jText != null && jText.Length > 0) {
				Logger.Log("PurchaseManager: has backup string.");

				PaymentsBackup bItem = JsonUtility.FromJson<PaymentsBackup>(jText);
				if (bItem != null && bItem.items != null && bItem.items.Count > 0) {
					Logger.Log("PurchaseManager: restoring " + bItem.items.Count + " purchases.");
					for (int i = 0; i < bItem.items.Count; i++) {
						ClientManager.Purchase(CoreManager.profile.id, bItem.items[i].gId, TechManager.platformStr,
							bItem.items[i].transactionId, bItem.items[i].purchaseToken);
					}
				}
			}
		}

		/// <summary>
		/// Reads the backup, appends the entry and rewrites it. A missing string or a null parse
		/// starts a new backup. A repeated transaction id is appended again, and RemoveBackup later
		/// drops all of its copies.
		/// </summary>
		private static void AddBackup(int gId, string transactionId, string purchaseToken) {
			Logger.Log("PurchaseManager: adding backup: goodId: " + gId + ", transactionId: " + transactionId + ".");
			BackupItem item = new BackupItem(gId, transactionId, purchaseToken);

			string jText = PlayerPrefs.GetString(CoreManager.profile.id.ToString() + "_purchase_backup", string.Empty);
			PaymentsBackup bItem;
			if (jText != null && jText.Length > 0) {
				bItem = JsonUtility.FromJson<PaymentsBackup>(jText);
				if (bItem == null)
					bItem = new PaymentsBackup();
				else if (bItem.items == null)
					bItem.items = new List<BackupItem>();
			} else {
				bItem = new PaymentsBackup();
			}

			bItem.items.Add(item);

			jText = JsonUtility.ToJson(bItem);
			PlayerPrefs.SetString(CoreManager.profile.id.ToString() + "_purchase_backup", jText);
		}

		/// <summary>
		/// The key comes from the user id in the response, so a confirmation can edit another
		/// account's backup.
		/// </summary>
		private static void RemoveBackup(int userId, string transactionId) {
			Logger.Log("PurchaseManager: removing backup: userId: " + userId + ", transactionId: " + transactionId + ".");

			string jText = PlayerPrefs.GetString(userId.ToString() + "_purchase_backup", string.Empty);
			if (jText != null && jText.Length > 0) {
				PaymentsBackup bItem = JsonUtility.FromJson<PaymentsBackup>(jText);
				if (bItem != null && bItem.items != null && bItem.items.Count > 0) {
					bItem.items.RemoveAll(x => x.transactionId == transactionId);
					jText = JsonUtility.ToJson(bItem);
					PlayerPrefs.SetString(userId.ToString() + "_purchase_backup", jText);
				}
			}
		}

		private void OnEnable() {
			instance = this;

			Purchaser.onPurchase += OnPurchase;
			ClientManager.onPurchaseResponse += OnPurhaseResponse;
			CoreManager.onAccount += RestoreBackup;
		}

		private void OnDisable() {
			Purchaser.onPurchase -= OnPurchase;
			ClientManager.onPurchaseResponse -= OnPurhaseResponse;
			CoreManager.onAccount -= RestoreBackup;
		}

		private static void OnPurchase(bool success, int siteID, string transactionId, string purchaseToken) {
			// A result whose site id differs from the pending Buy's is logged and dropped.
			if (siteID == oldSiteID) {
				if (success) {
					Logger.Log("PurchaseManager: payment [id: " + siteID + "] to store successfull. Sending request to server.");
					lastTrId = transactionId;

					// The backup is written before the request, so a lost response leaves the
					// purchase to be resent.
					AddBackup(siteID, transactionId, purchaseToken);
					// Starts a 30-second timeout, in place of an earlier purchase's; if no matching
					// response arrives, the user gets an error while the backup stays for resend.
					if (longCor != null)
						instance.StopCoroutine(longCor);
					longCor = instance.StartCoroutine(instance.LongPurchase());
					ClientManager.Purchase(CoreManager.profile.id, siteID, TechManager.platformStr, transactionId, purchaseToken);
				} else {
					// On failure, the transactionId argument holds the reason text; null becomes
					// "error".
					string reason = transactionId != null ? transactionId.ToUpper() : "error";
					Logger.Log("PurchaseManager: error for payment [siteID: " + siteID + "]. Reason: " + reason + ".");

					oldSiteID = 0;
					if (onFinishBuyCallback != null) {
						PaymentError error = new PaymentError(PayErrorReason.storeError);
						// A reason containing USERCANCELLED reports cancelled; any other reason
						// reports a store error. The server is told of the failure only if a
						// callback was waiting.
						if (reason.ToUpper().Contains("USERCANCELLED")) {
							error = new PaymentError(PayErrorReason.cancelled);
						}

						onFinishBuyCallback(error);
						onFinishBuyCallback = null;

						ClientManager.FailPurchase(CoreManager.profile.id, siteID, TechManager.platformStr, reason);
					}
				}
			} else {
				Logger.LogError("PurchaseManager: response from Purchaser about purchase [siteID: " + siteID + "], but id!=oldSiteID.");
			}
		}

		private static void OnPurhaseResponse(int userId, string transactionId, bool success, string message) {
			Logger.Log("PurchaseManager: received purchase response from server: " + success + ", transaction id: "
				+ transactionId + ", userId: " + userId + ", message: " + message);

			// Runs for every response, success or not, before any check.
			RemoveBackup(userId, transactionId);

			if (onFinishBuyCallback != null && transactionId == lastTrId && CoreManager.profile.id == userId) {
				instance.StopCoroutine(longCor);
				onFinishBuyCallback(new PaymentError(success ? PayErrorReason.success : PayErrorReason.error));
				onFinishBuyCallback = null;
			}
		}

		private IEnumerator LongPurchase() {
			yield return new WaitForSeconds(30f);
			OnLongPurchase();
		}

		private void OnLongPurchase() {
			if (onFinishBuyCallback != null) {
				Logger.Log("PurchaseManager: OnLongPurchase. Returning error to user.");

				onFinishBuyCallback(new PaymentError(PayErrorReason.error));
				onFinishBuyCallback = null;
			}
		}

		/// <summary>
		/// An unknown site id fails at once without touching the stored state.
		/// </summary>
		public static void Buy(int siteID, Action<PaymentError> onFinish) {
			StoreGood item = PaymentParameters.goods.Find(x => x.siteID == siteID);
			if (item != null) {
				oldSiteID = siteID;
				onFinishBuyCallback = onFinish;
				Logger.Log("PurchaseManager: purchasing item [siteID: " + siteID + "].");
				Purchaser.instance.BuyProduct(siteID);
			} else {
				Logger.LogError("PurchaseManager: cannot buy item [siteID: " + siteID + "]: PaymentParameters does not contains item.");
				onFinish(new PaymentError(PayErrorReason.error));
			}
		}
		#endregion
	}
}
