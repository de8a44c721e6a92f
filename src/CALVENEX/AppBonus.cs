using System;
using UnityEngine;

namespace CALVENEX
{
    /// <summary>
    /// Describes one partner app whose install earns the bonus of the achievement with the same id.
    /// </summary>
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

        public void SetUrls(string android, string ios)
        {
            this.androidUrl = android;
            this.iOSUrl = ios;
        }

        /// <summary>
        /// Always returns the Android store link; the iOS link is stored but never read here.
        /// </summary>
        public string url
        {
            get { return androidUrl; }
        }

        public override string ToString()
        {
            return string.Format("[bundleId: {0}, name: {1}, url: {2}]", bundleId, name, url);
        }
    }
}
