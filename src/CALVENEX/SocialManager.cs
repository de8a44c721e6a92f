/*
 * Tracks the player's identity for the session: a random placeholder name and the device id until
 * sign-in, then the Google Play Games id, name and email. Start configures and activates the Play
 * Games platform, sets the placeholders in PreAuth, then calls Authenticate. Authenticate runs at
 * most one attempt at a time, behind the authOnProcess flag, and signs in only on mobile. It
 * corrects inconsistent results from the platform. If the signed-in id differs from the one stored
 * in PlayerPrefs, it requests the email again; otherwise it reloads the stored email. Each attempt
 * that completes clears the busy flag, raises onAuth on success and reports to the optional
 * onFinish callback. Sharing the app link and the avatar URL build on the same state.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using NLExtensions;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Sharing;
using SimpleLocalizator;
using System.Text;

namespace CALVENEX
{
    public class SocialManager : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key holding the userId recorded at the end of each completed attempt,
        /// whether it succeeded or failed.
        /// </summary>
        const string oldUserIdKey = "old_user_id";
        const string emailKey = "email";

        /// <summary>
        /// True while an attempt waits for platform callbacks. A second Authenticate call during
        /// that time gets onFinish(false) at once.
        /// </summary>
        private static bool _authOnProcess = false;
        public static bool authOnProcess
        {
            get
            {
                return _authOnProcess;
            }
            private set
            {
                _authOnProcess = value;
            }
        }

        private static bool _hasEmail = false;
        public static bool hasEmail
        {
            get
            {
                return _hasEmail;
            }
            private set
            {
                _hasEmail = value;
            }
        }

        static string _username = string.Empty;
        public static string username
        {
            get
            {
                return _username;
            }
            private set
            {
                _username = value;
            }
        }

        static string _userId = string.Empty;
        public static string userId
        {
            get
            {
                return _userId;
            }
            private set
            {
                _userId = value;
            }
        }

        static bool _authenticated = false;
        public static bool authenticated
        {
            get
            {
                return _authenticated;
            }
            private set
            {
                _authenticated = value;
            }
        }

        /// <summary>
        /// Backing value for userEmail, whose setter also stores it in PlayerPrefs.
        /// </summary>
        static string _email = string.Empty;

        /// <summary>
        /// Raised after a successful attempt has updated the state, before that call's onFinish.
        /// </summary>
        public static Action onAuth;

        /// <summary>
        /// Evaluated on every read, so the value changes once authentication succeeds.
        /// </summary>
        public static int loadTip
        {
            get
            {
                if (!authenticated && TechManager.platformType == PlatformType.mobile)
                {
                    return 148;
                }
                return 44;
            }
        }

        /// <summary>
        /// InitializeInstance has to run before Activate, which makes PlayGamesPlatform the active
        /// Social platform that Authenticate uses. PreAuth runs first so the log line and any
        /// failure path have an id and a name.
        /// </summary>
        public void Start()
        {
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
            GooglePlayGames.PlayGamesPlatform.Activate();

            Logger.Log("SocialManager: initialized PlayGamesPlatform.");

            PreAuth();

            Logger.Log("SocialManager: initialized. Default name: " + username + ". ID: " + userId + ". Authenticating.");

            Authenticate();
        }

        /// <summary>
        /// Whole seconds since 1970-01-01 UTC, truncated to int. Any result from -9 to 9 is moved
        /// up by 20, so 5 becomes 25.
        /// </summary>
        private static int UnixTimeNow()
        {
            var timeSpan = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
            int seconds = (int)timeSpan.TotalSeconds;
            if (Mathf.Abs(seconds) < 10)
            {
                seconds += 20;
            }
            return seconds;
        }

        private static void PreAuth()
        {
            // Random.Range with ints excludes the upper bound, so names run from User100000 to
            // User999998. The name is replaced even when already authenticated.
            username = "User" + UnityEngine.Random.Range(100000, 999999);
            if (!authenticated)
            {
                userId = SystemInfo.deviceUniqueIdentifier;
            }
        }

        /// <summary>
        /// When already authenticated, it reports true without contacting the platform.
        /// </summary>
        public static void Authenticate(Action<bool> onFinish = null)
        {
            if (authenticated)
            {
                if(onFinish != null)
                {
                    onFinish(true);
                }
                return;
            }

            if (!authOnProcess)
            {
                authOnProcess = true;

                // Off mobile no sign-in is attempted: the busy flag is released and false is
                // reported.
                if (TechManager.platformType != PlatformType.mobile)
                {
                    Logger.Log("SocialManager: authenticating, not mobile platform.");

                    authOnProcess = false;
                    if (onFinish != null)
                    {
                        onFinish(false);
                    }
                }
                else
                {
                    Logger.Log("SocialManager: authenticating.");

                    try
                    {
                        Social.localUser.Authenticate((bool success) =>
                        {
                            // Treats the local user's own authenticated flag as success even when
                            // the callback reports failure.
                            if (!success && Social.localUser.authenticated)
                            {
                                Logger.Log("SocialManager: auth result is false, but local user authenticated. Set aut result to true.");
                                success = true;
                            }

                            // A success without a usable id is downgraded to failure, so userId is
                            // never set to an empty platform id.
                            if (success && (Social.localUser.id == null || Social.localUser.id.Length <= 0))
                            {
                                Logger.Log("SocialManager: auth result is true, but local user id is null or empty. Set aut result to false.");
                                success = false;
                            }

                            Logger.Log("SocialManager: auth result: " + success + ".");
                            if (success)
                            {
                                userId = Social.localUser.id;
                                username = Social.localUser.userName;

                                // A missing key reads as an empty string, so the first sign-in on
                                // a device also counts as a new account and requests the email.
                                if (!oldUserId.Equals(userId))
                                {
                                    // The email arrives in a second callback, so the busy flag and
                                    // onFinish wait for it. Until then, another Authenticate call
                                    // is refused.
                                    PlayGamesPlatform.Instance.GetUserEmail((status, email) =>
                                    {
                                        if (status == CommonStatusCodes.Success && email != null && email.Length > 0)
                                        {
                                            userEmail = email;
                                            hasEmail = true;
                                        }
                                        else
                                        {
                                            // The stored email belongs to the previous account.
                                            userEmail = string.Empty;
                                            hasEmail = false;
                                        }

                                        // The state is set before onAuth and onFinish, so handlers
                                        // already see authenticated true and the new id.
                                        authOnProcess = false;
                                        authenticated = success;
                                        oldUserId = userId;

                                        if (success && onAuth != null)
                                        {
                                            onAuth();
                                        }
                                        if (onFinish != null)
                                        {
                                            onFinish(success);
                                        }
                                    });
                                }
                                else
                                {
                                    authOnProcess = false;
                                    authenticated = success;
                                    oldUserId = userId;

                                    // The account is the same as last time, so the stored email is
                                    // reused instead of requested.
                                    LoadEmail();

                                    if (success && onAuth != null)
                                    {
                                        onAuth();
                                    }
                                    if (onFinish != null)
                                    {
                                        onFinish(success);
                                    }
                                }
                            }

                            // A success has already finished in the branches above, on every
                            // platform; this path handles failures.
                            if (!success)
                            {
                                string log = (success ? "platform isn't Android" : "false auth");
                                Logger.Log("SocialManager: " + log + ". Local user authenticated: " + Social.localUser.authenticated + ", local user id: " + Social.localUser.id + ", local username: " + Social.localUser.userName
                                    + ". Current id:" + userId + ", name:" + username + ".");
                                // On failure, userId and username keep their PreAuth placeholders,
                                // and the device id is stored as oldUserId. The next successful
                                // sign-in therefore always requests the email.
                                authenticated = success;
                                authOnProcess = false;
                                oldUserId = userId;
                                if (success && onAuth != null)
                                {
                                    onAuth();
                                }
                                if (onFinish != null)
                                {
                                    onFinish(success);
                                }
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        Logger.Log("SocialManager: auth exception: " + e);
                        // An exception from the Authenticate call ends the attempt as a failure
                        // and frees the busy flag so a later call can retry.
                        authenticated = false;
                        authOnProcess = false;
                        if (onFinish != null)
                        {
                            onFinish(false);
                        }
                    }
                }
            }
            else
            {
                Logger.Log("SocialManager: request to auth, but auth already on process.");
                if (onFinish != null)
                {
                    onFinish(false);
                }
            }
        }

        /// <summary>
        /// Returns an empty string unless authenticated through a PlayGamesLocalUser.
        /// </summary>
        public static string avatarUrl
        {
            get
            {
                string url = string.Empty;
                if (authenticated)
                {
                    var googlePlayGamesLocalUser = Social.localUser as PlayGamesLocalUser;
                    if (googlePlayGamesLocalUser != null)
                    {
                        url = googlePlayGamesLocalUser.AvatarURL;
                    }
                }
                return url;
            }
        }

        #region Share

        /// <summary>
        /// Off mobile this only writes the log line. The share text comes from the localization
        /// table.
        /// </summary>
        public static void Share(ShareApp app)
        {
            Logger.Log("SocialManager: sharing app via " + app + ".");

            if (TechManager.platformType == PlatformType.mobile)
            {
                SharingManager.ShareVia(app, LanguageManager.GetString(192), GetAppUrl(), string.Empty);
            }
        }

        /// <summary>
        /// iOS gets the App Store link; Android and every other platform get the Play Store link.
        /// </summary>
        private static string GetAppUrl()
        {
            switch (TechManager.platform)
            {
                case Platform.Android:
                    {
                        return "https://play.google.com/store/apps/details?id=com.example.cardgame";
                    }
                case Platform.iOS:
                    {
                        return "https://itunes.apple.com/us/app/card-game/id0000000000";
                    }
                default:
                    {
                        return "https://play.google.com/store/apps/details?id=com.example.cardgame";
                    }
            }
        }

        #endregion

        #region User

        /// <summary>
        /// A missing key reads as an empty string. Each set writes to disk at once through
        /// PlayerPrefs.Save.
        /// </summary>
        static string oldUserId
        {
            get
            {
                return PlayerPrefs.GetString(oldUserIdKey);
            }
            set
            {
                PlayerPrefs.SetString(oldUserIdKey, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// The setter persists the value and logs it, including when it is cleared to an empty
        /// string.
        /// </summary>
        public static string userEmail
        {
            get
            {
                return _email;
            }
            private set
            {
                _email = value;
                PlayerPrefs.SetString(emailKey, _email);
                PlayerPrefs.Save();
                Logger.Log("SocialManager: user email: " + userEmail + ".");
            }
        }

        /// <summary>
        /// An empty or missing stored email changes nothing, so userEmail and hasEmail keep their
        /// earlier values.
        /// </summary>
        static void LoadEmail()
        {
            string email = PlayerPrefs.GetString(emailKey);
            if (email != null && email.Length > 0)
            {
                userEmail = email;
                hasEmail = true;
            }
        }

        #endregion
    }
}
