/*
 * Keeps the achievement catalogue, the gift catalogue, the player's own gifts and a list of
 * promoted apps, all in static fields read by other code. It asks ClientManager for data on login
 * and handles the answers through events. Each answer is parsed, sorted and stored, then the
 * matching static Action fires. App-type achievements the player has not unlocked become allApps.
 * RefreshOtherApps then asks for a bonus for each one installed on the device and offers the
 * others as appsToInstall. Unread achievement ids become localized Notify messages that GetUnread
 * hands out. Responses are handled only while an enabled instance has its handlers subscribed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SimpleLocalizator;
using NLExtensions;
using CALVENEX.Visual;
using CALVENEX.Networking;

namespace CALVENEX.Achievements
{
    public class AchievmentsManager : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key for the AppProfile JSON that WriteSave writes and ReadSave reads.
        /// </summary>
        private const string appsKey = "apps";
        /// <summary>
        /// Raw JSON of the last user-gift response that parsed successfully.
        /// </summary>
        private static string _giftsStr = string.Empty;

        /// <summary>
        /// Filled by OnAchieves and handed out by GetUnread.
        /// </summary>
        private static List<Notify> unreadNotify = new List<Notify>();

        /// <summary>
        /// Set and cleared within one synchronous RefreshOtherApps call.
        /// </summary>
        private static bool otherAppsRefreshing = false;

        /// <summary>
        /// Its apps ids count as already held in RefreshOtherApps; loaded from PlayerPrefs in
        /// Start.
        /// </summary>
        private static AppProfile profile = new AppProfile();
        /// <summary>
        /// Starting at -300 lets any Time.time above zero pass the strict 300-second check: at 1 s,
        /// 1 - (-300) = 301 &gt; 300.
        /// </summary>
        private static float lastRefresh = -300;

        /// <summary>
        /// App-type achievements the player has not unlocked yet; rebuilt on each OnAchieves.
        /// </summary>
        public static List<AppBonus> allApps = new List<AppBonus>();
        /// <summary>
        /// Entries of allApps that are neither installed nor in the saved profile.
        /// </summary>
        public static List<AppBonus> appsToInstall = new List<AppBonus>();
        public static List<Achieve> achieves = new List<Achieve>();
        /// <summary>
        /// Catalogue entries whose ids the server listed as unlocked by the player.
        /// </summary>
        public static List<Achieve> userAchieves = new List<Achieve>();
        public static List<Gift> gifts = new List<Gift>();
        /// <summary>
        /// Sorted oldest first by time.
        /// </summary>
        public static List<Gift> userGifts = new List<Gift>();

        /// <summary>
        /// Each Action fires only after its data has been parsed and stored, and only if a handler
        /// is attached.
        /// </summary>
        public static Action onGifts;
        public static Action onUserGifts;
        public static Action onAchieves;
        public static Action onAvailableApps;

        public static bool hasAvailableApps
        {
            get
            {
                return appsToInstall.Count > 0;
            }
        }

        /// <summary>
        /// Swaps in a fresh list, so each pending notification is returned once and the caller owns
        /// the returned list.
        /// </summary>
        public static List<Notify> GetUnread()
        {
            List<Notify> list = unreadNotify;
            unreadNotify = new List<Notify>();
            return list;
        }

        public static string giftsStr
        {
            get
            {
                return _giftsStr;
            }
            private set
            {
                _giftsStr = value;
            }
        }

        /// <summary>
        /// The answer arrives through ClientManager.onUserGifts in OnUserGifts.
        /// </summary>
        public static void UpdateGifts()
        {
            ClientManager.GetUserGifts(CoreManager.profile.id);
        }

        /// <summary>
        /// Sends the request only; OnResponseRemoveGift refetches the list on success.
        /// </summary>
        public static void RemoveGift(Gift gift)
        {
            Logger.Log("AchievmentsManager: RemoveGift: " + gift);
            ClientManager.RemoveGift(CoreManager.profile.id, gift.id);
        }

        /// <summary>
        /// The current player is both buyer and recipient.
        /// </summary>
        public static void BuyGift(Gift gift)
        {
            BuyGift(gift, CoreManager.profile.id);
        }

        /// <summary>
        /// The sender is always the current profile; OnResponseBuyGift refreshes on success.
        /// </summary>
        public static void BuyGift(Gift gift, int toUserId)
        {
            Logger.Log("AchievmentsManager: BuyGift: " + gift + " to id: " + toUserId);
            ClientManager.BuyGift(CoreManager.profile.id, toUserId, gift.id);
        }

        /// <summary>
        /// Runs at most once per 300 seconds, and only with a known app list, a connection, a
        /// logged-in account and no open table.
        /// </summary>
        public static void RefreshOtherApps()
        {
            if (Time.time - lastRefresh > 300
                && !otherAppsRefreshing
                && allApps.Count > 0
                && ClientManager.connected
                && CoreManager.inAccount
                && !CoreManager.inTable)
            {
                otherAppsRefreshing = true;
                bool installed = false;
                bool alreadyHave = false;
                // Size before the rebuild, used only to log when it changes.
                int count = appsToInstall.Count;

                appsToInstall.Clear();
                for (int i = 0; i < allApps.Count; i++)
                {
                    installed = TechExtensions.IsAppInstalled(allApps[i].bundleId);
                    alreadyHave = profile.apps.Contains(allApps[i].id);

                    // Apps not in the profile but installed earn a bonus request; apps in neither
                    // place are offered; apps already in the profile are skipped.
                    if (!alreadyHave && installed)
                    {
                        // The server answer arrives through ClientManager.onBonus in OnBonus.
                        AddBonus(allApps[i].id);
                    }
                    else if (!alreadyHave && !installed)
                    {
                        appsToInstall.Add(allApps[i]);
                    }
                }
                if (appsToInstall.Count != count)
                {
                    Logger.Log("AchievmentManager: scanned apps to install: " + ListToStr(appsToInstall));
                }
                if (appsToInstall.Count > 0 && onAvailableApps != null)
                {
                    onAvailableApps();
                }

                lastRefresh = Time.time;
                otherAppsRefreshing = false;
            }
        }

        public static void AddBonus(int id)
        {
            Logger.Log("AchievmentsManager: requesting bonus " + id);
            ClientManager.GetBonus(CoreManager.profile.id, id);
        }

        /// <summary>
        /// Loads the saved app profile once.
        /// </summary>
        void Start()
        {
            ReadSave();
        }

        /// <summary>
        /// Off iOS, rescans apps one second after the app regains focus; the 300-second throttle
        /// still applies.
        /// </summary>
        void OnFocus(bool focus)
        {
            if (focus && TechManager.platform != Platform.iOS)
            {
                StartCoroutine(Delay(RefreshOtherApps));
            }
        }

        static void ReadSave()
        {
            // The "null" default marks a missing key; in that case the current, empty profile is
            // written.
            string saved = PlayerPrefs.GetString(appsKey, "null");
            if(saved.Equals("null"))
            {
                WriteSave();
            }
            else
            {
                AppProfile newCopy = JsonUtility.FromJson<AppProfile>(saved);
                // If parsing gives null, the in-memory profile is saved over the stored value.
                if(newCopy != null)
                {
                    Logger.Log("AchievmentsManager: readed prefs apps: " + saved + ".");
                    profile = newCopy;
                }
                else
                {
                    WriteSave();
                }
            }
        }

        static void WriteSave()
        {
            string toSave = JsonUtility.ToJson(profile);
            PlayerPrefs.SetString(appsKey, toSave);
        }

        /// <summary>
        /// Needs an active MonoBehaviour to run; a null action is ignored.
        /// </summary>
        IEnumerator Delay(Action action, float delay = 1f)
        {
            yield return new WaitForSeconds(delay);
            if(action != null)action();
        }

        /// <summary>
        /// Every subscription here must be mirrored in OnDisable so a disabled instance gets no
        /// callbacks.
        /// </summary>
        void OnEnable()
        {
            CoreManager.onAccount += OnAccount;
            ClientManager.onAchieves += OnAchieves;
            ClientManager.onBonus += OnBonus;
            ClientManager.onGifts += OnGifts;
            ClientManager.onUserGifts += OnUserGifts;
            ClientManager.onBuyGift += OnResponseBuyGift;
            ClientManager.onRemoveGift += OnResponseRemoveGift;
            TechManager.onFocus += OnFocus;
        }

        void OnDisable()
        {
            CoreManager.onAccount -= OnAccount;
            ClientManager.onAchieves -= OnAchieves;
            ClientManager.onBonus -= OnBonus;
            ClientManager.onGifts -= OnGifts;
            ClientManager.onUserGifts -= OnUserGifts;
            ClientManager.onBuyGift -= OnResponseBuyGift;
            ClientManager.onRemoveGift -= OnResponseRemoveGift;
            TechManager.onFocus -= OnFocus;
        }

        /// <summary>
        /// При входе узнать о наличии новых игр, подарков, достижениях
        /// </summary>
        void OnAccount()
        {
            if (CoreManager.inAccount)
            {
                // These three requests are answered later in OnAchieves, OnGifts and OnUserGifts.
                ClientManager.GetAchieves(CoreManager.profile.id);
                ClientManager.GetGifts(CoreManager.profile.id);
                ClientManager.GetUserGifts(CoreManager.profile.id);
                if (TechManager.platform != Platform.iOS)
                {
                    StartCoroutine(Delay(RefreshOtherApps));
                }
            }
            else
            {
                // Logging out clears the app and achievement lists and resets the throttle, so the
                // next login can rescan at once.
                allApps.Clear();
                appsToInstall.Clear();
                achieves.Clear();
                userAchieves.Clear();
                lastRefresh = -300f;
            }
        }

        void OnResponseBuyGift(int giftId, bool success)
        {
            Logger.Log("AchievmentsManager: received response from server about buy gift " + giftId + ":" + success + ".");
            string by = LanguageManager.GetString(success ? 178 : 179);
            by += success ? "!" : ".";
            if(success)
            {
                // Refetches the player's gifts and profile after a successful purchase.
                ClientManager.GetUserGifts(CoreManager.profile.id);
                CoreManager.UpdateProfile();
            }
        }

        void OnResponseRemoveGift(int giftId, bool success)
        {
            Logger.Log("AchievmentsManager: received response from server about remove gift " + giftId + ":" + success + ".");
            if (success)
            {
                ClientManager.GetUserGifts(CoreManager.profile.id);
            }
        }

        void OnUserGifts(string str)
        {
            List<Gift> tempGifts;
            // On a failed parse, giftsStr and userGifts stay as they were and no event fires.
            if(AziJsonParser.ParseUserGifts(str, out tempGifts))
            {
                giftsStr = str;
                userGifts = tempGifts.OrderBy(o => o.time).ToList();
                Logger.Log("AchievmentsManager: received and parsed " + userGifts.Count + " user gifts.");
                if (onUserGifts != null) onUserGifts();
            }
        }

        void OnGifts(string str)
        {
            List<Gift> tempGifts;
            if (AziJsonParser.ParseGifts(str, out tempGifts))
            {
                // Sorts by category, then aziks price, then price, then time: two gifts in
                // category 1 costing 5 and 3 aziks list the 3-aziks gift first.
                gifts = tempGifts.OrderBy(o => o.categoryId).ThenBy(o => o.priceAziks).ThenBy(o => o.price).ThenBy(o => o.time).ToList();
                Logger.Log("AchievmentsManager: received and parsed " + gifts.Count + " gifts.");
                if (onGifts != null) onGifts();
            }
        }

        /// <summary>
        /// Reuses OnAchieves with a null catalogue so the cached achieves stay, and does nothing
        /// when unread is blank.
        /// </summary>
        void OnBonus(string user, string unread)
        {
            if(!StringExtensions.IsNullOrWhitespace(unread))
            {
                OnAchieves(null, user, unread);
            }
        }

        /// <summary>
        /// При получении с сервера достижений и id унлокнутых юзером, обновить список доступных к установке
        /// И подготовить список новых достижений
        /// </summary>
        void OnAchieves(string all, string user, string unread)
        {
            List<int> tempAchIds;
            // A null catalogue keeps the previously parsed achieves.
            if (all != null)
            {
                AziJsonParser.ParseAchieves(all, out achieves);
            }

            #region allApps
            allApps.Clear();

            AziJsonParser.ParseIntList(user, out tempAchIds);

            for (int i = 0; i < achieves.Count; i++)
            {
                if (achieves[i].type == AchieveType.app)
                {
                    // An app achievement with id 12 missing from the user list becomes an
                    // AppBonus; once unlocked it drops out of allApps.
                    if (tempAchIds == null || !tempAchIds.Contains(achieves[i].id))
                    {
                        AppBonus bonus = new AppBonus();
                        // androidId becomes the bundle id that RefreshOtherApps checks for
                        // installation.
                        bonus.bundleId = achieves[i].androidId;
                        bonus.id = achieves[i].id;
                        // English selects the English description, any other language the Russian one.
                        bonus.name = LanguageManager.currentLanguage == Language.english ? achieves[i].descriptionEng : achieves[i].descriptionRus;
                        bonus.sprite = AssetSystem.AssetManager.GetSpriteLink(achieves[i].appImageLink);
                        bonus.SetUrls(achieves[i].googlePlayLink, achieves[i].appStoreLink);
                        allApps.Add(bonus);
                    }
                }
            }
            #endregion

            #region userApps
            userAchieves.Clear();

            // Removes offered apps whose achievement the player now has.
            appsToInstall.RemoveAll(x => tempAchIds.Contains(x.id));

            Achieve ach;
            // Unlocked ids with no catalogue entry are skipped.
            for (int i = 0; i < tempAchIds.Count; i++)
            {
                ach = achieves.Find(x => x.id == tempAchIds[i]);
                if (ach != null) userAchieves.Add(ach);
            }
            #endregion

            #region unread
            // Earlier notifications not yet fetched through GetUnread are discarded.
            unreadNotify.Clear();
            string text = string.Empty;
            AziJsonParser.ParseIntList(unread, out tempAchIds);

            for (int i = 0; i < tempAchIds.Count; i++)
            {
                ach = achieves.Find(x => x.id == tempAchIds[i]);
                if(ach != null)
                {
                    // Builds string 203, string 204 or 205, then the localized description and a
                    // period, then an optional reward sentence.
                    text = LanguageManager.GetString(203) + " ";
                    // A plain achievement picks string 204, any other type 205.
                    text += LanguageManager.GetString(ach.type == AchieveType.achieve ? 204 : 205);
                    text += (LanguageManager.currentLanguage == Language.english ? ach.descriptionEng : ach.descriptionRus) + ".";
                    // With 1000 chips and 5 aziks, string 206 is appended and its {0} and {1}
                    // become 1000 and 5.
                    if (ach.chips > 0L && ach.aziks > 0L)
                    {
                        text += " " + LanguageManager.GetString(206);
                        text = text.Replace("{0}", ach.chips.ToString());
                        text = text.Replace("{1}", ach.aziks.ToString());
                    }
                    else if (ach.chips > 0L)
                    {
                        text += " " + LanguageManager.GetString(207);
                        text = text.Replace("{0}", ach.chips.ToString());
                    }
                    else if (ach.aziks > 0L)
                    {
                        text += " " + LanguageManager.GetString(208);
                        text = text.Replace("{0}", ach.aziks.ToString());
                    }
                    // Ids 301 to 307 give Premium notifications; 300 or 308 give Common ones.
                    unreadNotify.Add(new Notify(text, ach.id > 300 && ach.id < 308 ? NotifyType.Premium : NotifyType.Common));
                }
            }
            #endregion

            Logger.Log("AchievmentsManager: updated achievments. User: " + user + ", unread: " + unread);

            if (onAchieves != null) onAchieves();

            // Rescans apps five seconds later, once allApps has been rebuilt.
            StartCoroutine(Delay(RefreshOtherApps, 5f));
        }

        /// <summary>
        /// Two bundle ids a and b give "[a,b]"; an empty list gives "[]".
        /// </summary>
        static string ListToStr(List<AppBonus> list)
        {
            string a = "[";
            for (int i = 0; i < list.Count; i++)
            {
                a += list[i].bundleId;
                if (i < list.Count - 1)
                {
                    a += ",";
                }
            }
            a += "]";
            return a;
        }
    }
}
