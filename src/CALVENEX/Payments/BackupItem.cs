/*
 * Serializable record of one purchase that the server has not yet confirmed: good id, store
 * transaction id and purchase token. PurchaseManager keeps these in PlayerPrefs.
 */
namespace CALVENEX.Payments {
	[System.Serializable]
	public sealed class BackupItem {
		public int gId = -1;
		public string transactionId = string.Empty;
		public string purchaseToken = string.Empty;

		public BackupItem(int gId, string transactionId, string purchaseToken) {
			this.gId = gId;
			this.transactionId = transactionId;
			this.purchaseToken = purchaseToken;
		}
	}
}
