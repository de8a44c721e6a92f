/*
 * Holds device and app facts as static properties, filled in once by the first TechManager's
 * Awake. These are the platform fields, the memory tier flags and quality level, and the
 * first-launch flags derived from the stored version. It also forwards Unity's focus, pause and
 * quit callbacks to static events, skipping the first focus and the first pause callback.
 * GetTimeData supplies the timestamps that Logger writes and builds file names from. Values read
 * before Awake are the field defaults.
 */
using UnityEngine;
using System;
using SimpleLocalizator;

namespace CALVENEX
{
    public class TechManager : MonoBehaviour
    {
        /// <summary>
        /// The target frame rate is applied in Awake only when setFps is true.
        /// </summary>
        [SerializeField]
        bool setFps;

        [SerializeField]
        int fps = 30;

        private static string _platformStr = "UNKNOWN";

        private static Platform _platform = Platform.Windows;
        private static RuntimePlatform _device = RuntimePlatform.WindowsEditor;

        private static bool _onPlay;
        private static bool _isEditor;
        private static bool _firstLaunchAfterUpdate;
        private static bool _firstLaunch;
        private static bool firstFocus = false;
        private static bool firstPause = false;

        private static PlatformType _platformType;

        private static bool _lowMemory;
        private static bool _midMemory;
        /// <summary>
        /// When setMemory is true, systemMemory reports newMemory instead of the device figure.
        /// With 500, ApplyQuality sets quality 1, lowMemory and midMemory.
        /// </summary>
        private static bool setMemory = false;
        private static int newMemory = 500;

        public static bool midMemory
        {
            get
            {
                return _midMemory;
            }
            private set
            {
                _midMemory = value;
            }
        }

        public static bool lowMemory
        {
            get
            {
                return _lowMemory;
            }
            private set
            {
                _lowMemory = value;
            }
        }

        /// <summary>
        /// Megabytes, as reported by SystemInfo.systemMemorySize.
        /// </summary>
        public static int systemMemory
        {
            get
            {
                return (setMemory ? newMemory : SystemInfo.systemMemorySize);
            }
        }

        public static bool firstLaunchAfterUpdate
        {
            get
            {
                return _firstLaunchAfterUpdate;
            }
            private set
            {
                _firstLaunchAfterUpdate = value;
            }
        }

        public static bool firstLaunch
        {
            get
            {
                return _firstLaunch;
            }
            private set
            {
                _firstLaunch = value;
            }
        }

        public static bool onPlay
        {
            get
            {
                return _onPlay;
            }

            private set
            {
                _onPlay = value;
            }
        }

        public static bool isEditor
        {
            get
            {
                return _isEditor;
            }

            private set
            {
                _isEditor = value;
            }
        }

        static TechManager instance;

        /// <summary>
        /// Local time. In a .NET custom format, '/' and ':' are the culture's date and time
        /// separators, so the exact characters depend on the device locale.
        /// </summary>
        public static string GetTimeData()
        {
            return DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
        }

        public static Platform platform
        {
            get
            {
                return _platform;
            }
            private set
            {
                _platform = value;
            }
        }

        public static string platformStr
        {
            get
            {
                return _platformStr;
            }
            private set
            {
                _platformStr = value;
            }
        }

        public static PlatformType platformType
        {
            get
            {
                return _platformType;
            }
            private set
            {
                _platformType = value;
            }
        }

        public static RuntimePlatform device
        {
            get
            {
                return _device;
            }
            private set
            {
                _device = value;
            }
        }

        public static Action<bool> onPause;
        public static Action<bool> onFocus;
        public static Action onAppQuit;

        /// <summary>
        /// The flag is static and starts false, so the first focus callback after startup is
        /// swallowed and every later one is forwarded.
        /// </summary>
        void OnApplicationFocus(bool hasFocus)
        {
            if (firstFocus && onFocus != null)
            {
                onFocus(hasFocus);
            }

            firstFocus = true;
        }

        /// <summary>
        /// The first pause callback is swallowed the same way.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (firstPause && onPause != null)
            {
                onPause(pause);
            }
            firstPause = true;
        }

        void Awake()
        {
            // The value -1 is Unity's SleepTimeout.NeverSleep. It is applied for every instance,
            // duplicates included.
            Screen.sleepTimeout = -1;

            if (instance == null)
            {
                instance = this;

                if (setFps)
                {
                    Application.targetFrameRate = fps;
                }

                ApplyQuality();

                // The platform fields are set to Android on every device. Only platformType comes
                // from Unity's isMobilePlatform.
                platformStr = "ANDROID";
                platform = Platform.Android;
                platformType = (Application.isMobilePlatform ? PlatformType.mobile : PlatformType.pc);
                device = Application.platform;
                onPlay = true;
                // "0.0" marks that no version was recorded. Missing gives firstLaunch true and
                // firstLaunchAfterUpdate false. A stored older version gives
                // firstLaunchAfterUpdate true. A stored equal version leaves both false.
                string launchVersion = PlayerPrefs.GetString("last_launch_version", "0.0");
                firstLaunchAfterUpdate = !launchVersion.Equals(ServiceParameters.version) && !launchVersion.Equals("0.0");
                firstLaunch = launchVersion.Equals("0.0");
                PlayerPrefs.SetString("last_launch_version", ServiceParameters.version);

                Logger.Log(
                string.Format("TechManager: initialized. Time: {0}, platform: {1}, version: {2}, frm:{3}, lang:{4}, system memory:{5}, graphics memory:{6}. quality:{7}, deviceId:{8}, firstLaunch:{9}, firstLaunchAfterUpdate:{10}, isEditor: {11}",
                    GetTimeData(),
                    Application.platform + " " + platformType + " " + platform + " " + platformStr,
                    ServiceParameters.version,
                    Application.targetFrameRate,
                    LanguageManager.currentLanguage,
                    SystemInfo.systemMemorySize,
                    SystemInfo.graphicsMemorySize,
                    QualitySettings.GetQualityLevel(),
                    SystemInfo.deviceUniqueIdentifier,
                    firstLaunch,
                    firstLaunchAfterUpdate,
                    isEditor

                    ));
                Logger.Log("TechManager: resolution: " + Screen.width + " x " + Screen.height);
            }
            else if (instance != this)
            {
                // This removes only the duplicate component, not its GameObject.
                Destroy(this);
            }
        }

        /// <summary>
        /// The three thresholds are checked separately, so lowMemory implies midMemory and quality
        /// 1. At 800 MB: quality 1, lowMemory false, midMemory true. At 1000 MB: only midMemory. At
        /// 1500 MB: neither flag, and the quality level is left unchanged.
        /// </summary>
        private void ApplyQuality()
        {
            if(systemMemory < 900)
            {
                Logger.Log("TechManager: set quality level to 1.");
                QualitySettings.SetQualityLevel(1);
            }

            if (systemMemory < 600)
            {
                Logger.Log("TechManager: set lowMemory to true, system memory: " + systemMemory + ".");
                lowMemory = true;
            }
            else
            {
                lowMemory = false;
            }

            if (systemMemory < 1200)
            {
                Logger.Log("TechManager: set midMemory to true, system memory: " + systemMemory + ".");
                midMemory = true;
            }
            else
            {
                midMemory = false;
            }
        }

        void OnApplicationQuit()
        {
            Logger.Log("TechManager: app quit.");
            // Quit subscribers run after the quit is logged.
            if (onAppQuit != null)
            {
                onAppQuit();
            }
        }
    }
}
