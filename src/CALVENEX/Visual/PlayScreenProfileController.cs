/*
 * Fills a player's profile panel with name, level, avatar and games text. It switches between a
 * gifts page and a gift shop page, pointing the shared ScrollRect at whichever is visible. Open
 * must run before BuyGift, since it stores the viewed player and the local flag. It also feeds
 * both gift visualizers. BuyGift sends the purchase through the local player's command: to all
 * players when the panel shows the local player, otherwise to the viewed player.
 */
using CALVENEX.AssetSystem;
using NLExtensions;
using SimpleLocalizator;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Visual
{
    public class PlayScreenProfileController : MonoBehaviour
    {
        public enum ProfileState { gifts, giftShop }

        const int maxPlayerNameLength = 15;

        [SerializeField] GameObject giftsScreen;
        [SerializeField] GameObject giftShopScreen;
        [SerializeField] ScrollRect scrollRect;
        [SerializeField] ProfileState _state;
        [SerializeField] PlayGiftsVisualizer giftsVisualizer;
        [SerializeField] PlayUserGiftsVisualizer userGiftsVisualizer;

        [SerializeField] Toggle giftsToggle;
        [SerializeField] Toggle giftShopToggle;

        [Space]
        [SerializeField] Text playerName;
        [SerializeField] Text level;

        [SerializeField] Text chipsText;
        [SerializeField] Text aziksText;

        [SerializeField] Text winText;
        [SerializeField] Image avatarImage;
        [SerializeField] Sprite defaultAvatar;

        bool local;
        AziPlayer player;

        /// <summary>
        /// Setting the state activates exactly one of the two screens and makes its RectTransform
        /// the ScrollRect content. That way scrolling always moves the visible page.
        /// </summary>
        public ProfileState state
        {
            get { return _state; }
            set
            {
                _state = value;


                giftsScreen.SetActive(state == ProfileState.gifts);

                giftShopScreen.SetActive(state == ProfileState.giftShop);

                scrollRect.content = GetScreen().GetComponent<RectTransform>();
            }
        }

        public void Open(AziPlayer player, bool local, bool enableShop, bool firstUser)
        {
            this.player = player;
            this.local = local;
            giftsVisualizer.Open(local);
            userGiftsVisualizer.Open(player.gifts, player.id);
            // The local player's name is replaced by a localized string. Other names are cut to
            // maxPlayerNameLength (15) characters.
            playerName.text = local ? LanguageManager.GetString(177) : player.username.CropString(maxPlayerNameLength);
            level.text = player.level.ToString();

            // Chip and azik texts are shown only on the local player's profile.
            chipsText.enabled = local;
            aziksText.enabled = local;


            Sprite s = AssetManager.GetSpriteLink(player.iconLink);
            // A missing icon sprite falls back to defaultAvatar.
            avatarImage.sprite = s != null ? s : defaultAvatar;

            winText.text = player.games + " / " + player.winGames;

            // Without the shop, both its screen and its toggle are hidden.
            giftShopScreen.SetActive (enableShop);
            giftShopToggle.gameObject.SetActive (enableShop);

            // The toggles are set before state so the toggle group matches the page. The shop page
            // opens only when the shop is enabled and firstUser is false.
            if (firstUser || !enableShop)
            {
                giftShopToggle.isOn = false;
                giftsToggle.isOn = true;
                state = ProfileState.gifts;
            }
            else
            {
                giftsToggle.isOn = false;
                giftShopToggle.isOn = true;
                state = ProfileState.giftShop;
            }
        }

        /// <summary>
        /// Returns null for any value outside the two enum members.
        /// </summary>
        GameObject GetScreen()
        {
            switch (state)
            {
                case ProfileState.gifts:
                    return giftsScreen;
                case ProfileState.giftShop:
                    return giftShopScreen;
                default:
                    return null;
            }
        }

        /// <summary>
        /// With onlyToggle, only the toggle is switched on and state is not touched here. Otherwise
        /// state changes directly and the toggles are left as they are.
        /// </summary>
        public void SetAllGiftsState(bool onlyToggle = false)
        {
            if (onlyToggle)
                giftShopToggle.isOn = true;
            else
                state = ProfileState.giftShop;
        }

        public void SetUserGiftsState(bool onlyToggle = false)
        {
            if (onlyToggle)
                giftsToggle.isOn = true;
            else
                state = ProfileState.gifts;
        }

        /// <summary>
        /// Does nothing unless Open has stored a player and a local player exists.
        /// </summary>
        public void BuyGift(GiftShopItem item)
        {
            if (player != null && AziPlayer.localPlayer != null)
            {
                if (local)
                {
                    Logger.Log("PlayScreenProfileController: buy gift " + item.gift + " to all.");
                    AziPlayer.localPlayer.CmdBuyGiftAll(item.gift.id);
                }
                else
                {
                    Logger.Log("PlayScreenProfileController: buy gift " + item.gift + " to " + player.IdLog() + ".");
                    AziPlayer.localPlayer.CmdBuyGift(player.id, item.gift.id);
                }
            }
        }

        /// <summary>
        /// Every enable starts on the gifts page, whatever Open chose earlier.
        /// </summary>
        void OnEnable()
        {
			state = ProfileState.gifts;
        }

        /// <summary>
        /// Reassigning state runs the setter, so editing _state in the inspector updates screen
        /// activity and scroll content in the editor.
        /// </summary>
        void OnValidate()
        {
            state = state;
        }
    }
}
