/*
 * Holds serializable data classes for the player UI: a notification pairing text with a type, a
 * bundle of profile widgets, and a screen state mapped to a canvas group. UpdateFromCore reads the
 * current profile from CoreManager and writes name, level, chips, aziks and game counts into the
 * widgets that are assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using NLExtensions;

namespace CALVENEX.Visual
{
    [System.Serializable]
    public class PlayerNotify
    {
        public PlayerNotifyType type;
        /// <summary>
        /// The text starts empty until the constructor sets it.
        /// </summary>
        public string text = string.Empty;

        public PlayerNotify(string txt, PlayerNotifyType type)
        {
            this.text = txt;
            this.type = type;
        }
    }

    [System.Serializable]
    public class PlayerUIInfo
    {
        public Text chipsText,
            azikiText,
            playerNameText,
            playerLevelText;

        public Image playerAvatar;
        public PlayerGamesCountVisualizer gamesCounter;

        public void UpdateFromCore()
        {
            string chips = string.Empty;
            string aziks = string.Empty;
            // Chips below 10,000,000,000 use LongToStr; any amount at or above that uses
            // LongToStrFormat(false).
            if (CoreManager.profile.chips < 10000000000)
            {
                chips = CoreManager.profile.chips.LongToStr();
            }
            else
            {
                chips = CoreManager.profile.chips.LongToStrFormat(false);
            }

            // Aziks below 100,000 show as plain digits, so 99999 prints as 99999, while 100000
            // goes through LongToStrFormat(false).
            if (CoreManager.profile.aziks < 100000)
            {
                aziks = CoreManager.profile.aziks.ToString();
            }
            else
            {
                aziks = CoreManager.profile.aziks.LongToStrFormat(false);
            }
            // Each widget is optional, and a null reference is skipped without error.
            if (playerNameText != null)
            {
                playerNameText.text = CoreManager.profile.userName;
            }
            if (playerLevelText != null)
            {
                playerLevelText.text = CoreManager.profile.level.ToString();
            }
            if (chipsText != null)
            {
                chipsText.text = chips;
            }
            if (azikiText != null)
            {
                azikiText.text = aziks;
            }

            if (gamesCounter != null)
            {
                // Passes the total game count and the win count together.
                gamesCounter.SetValues(CoreManager.profile.gamesCount, CoreManager.profile.winnerCount);
            }

        }

    }

    [System.Serializable]
    public class ScreenObject
    {
        public ScreenState state;
        public CanvasGroup group;
    }
}
