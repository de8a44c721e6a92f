/*
 * Serializable container that holds a list of backup items.
 */
namespace CALVENEX.Payments
{
    using System.Collections.Generic;

    [System.Serializable]
    public sealed class PaymentsBackup
    {
        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<BackupItem> items = new List<BackupItem>();
    }
}
