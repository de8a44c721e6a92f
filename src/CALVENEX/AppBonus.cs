/*
 * Describes one promoted app: its achievement id, the bundle id checked for installation, display
 * name, icon and store links. The url getter picks the link that matches the runtime platform.
 */
using System;
using UnityEngine;

namespace CALVENEX
{
    [Serializable]
    public class AppBonus
    {
        public int id;
        public string bundleId = string.Empty;
        public string name = string.Empty;
        public Sprite sprite;
        [SerializeField]
        private string androidUrl = string.Empty;
        [SerializeField]
        private string iOSUrl = string.Empty;

        /// <summary>
        /// The Android link comes first, then the iOS link; both are stored in private serialized
        /// fields.
        /// </summary>
        public void SetUrls(string android, string ios)
        {
            this.androidUrl = android;
            this.iOSUrl = ios;
        }

        /// <summary>
        /// The App Store link on iOS, the Google Play link everywhere else.
        /// </summary>
        public string url
        {
            get { return Application.platform == RuntimePlatform.IPhonePlayer ? iOSUrl : androidUrl; }
        }

        public override string ToString()
        {
            return string.Format("[bundleId: {0}, name: {1}, url: {2}]", bundleId, name, url);
        }
    }
}
