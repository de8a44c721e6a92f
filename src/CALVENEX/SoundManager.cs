/*
 * Plays sound effects and table music in response to game, core and chat events, and applies the
 * sound and music switches stored in PlayerPrefs. A switch is off only when its key holds -1; a
 * missing key reads as 0 and counts as on. Muting enables or disables the AudioSource components,
 * and every handler plays only through an enabled source. Music runs only while the player is at a
 * table; the playback position is saved on mute and restored on unmute. The first enabled instance
 * subscribes to the events and serves the static accessors, and later duplicates destroy their
 * GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CALVENEX.Chat;

/*
 * Этот класс считывает настройки отключения звука и музыки.
 * Есть разделенные отдельные компоненты звука для разных действий и другие дополнительные звуки.
 * Есть один оригинальный звук - это фоновая музыка.
 * Есть дополнительный звук - это звук для чата который крутится в меню аккаунта
 */
namespace CALVENEX
{
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// The active SoundManager. Without it, the static switches do nothing and the two getters
        /// return false.
        /// </summary>
        static SoundManager instance;

        /// <summary>
        /// The keys are per object. The static getters read them through instance, so they must
        /// match the keys the settings screen expects.
        /// </summary>
        [SerializeField]
        string soundPrefsKey = "sound";
        [SerializeField]
        string musicPrefsKey = "music";

        [SerializeField]
        [Header("References")]
        AudioSource playAmbientMusic;
        [SerializeField]
        AudioSource tableDeckRefreshSound;
        [SerializeField]
        AudioSource onBribeWinSound;
        [SerializeField]
        AudioSource onPotRefreshSound;
        [SerializeField]
        AudioSource onPlayWinSound;
        [SerializeField]
        AudioSource onChatMessageReceivedSound;

        [SerializeField]
        [Header("Settings")]
        float winDelay = 3f;

        /// <summary>
        /// ambientOnPlay follows whether the player is at a table, and unmuting resumes music only
        /// when it is true. ambientTime holds the position saved when music was muted mid-play.
        /// </summary>
        bool ambientOnPlay = false;
        float ambientTime = 0f;

        public static bool audioEnabled
        {
            get
            {
                if (instance != null)
                {
                    return PlayerPrefs.GetInt(instance.soundPrefsKey) != -1;
                }
                return false;
            }
        }

        public static bool musicEnabled
        {
            get
            {
                if (instance != null)
                {
                    return PlayerPrefs.GetInt(instance.musicPrefsKey) != -1;
                }
                return false;
            }
        }

        /// <summary>
        /// On any audio setting change
        /// </summary>
        public static void SwitchAudio(bool value)
        {
            if (instance != null)
            {
                PlayerPrefs.SetInt(instance.soundPrefsKey, (value ? 1 : -1));
                PlayerPrefs.Save();
                instance.RefreshSoundSettings();
            }
        }

        public static void SwitchMusic(bool value)
        {
            if (instance != null)
            {
                PlayerPrefs.SetInt(instance.musicPrefsKey, (value ? 1 : -1));
                PlayerPrefs.Save();
                instance.RefreshSoundSettings();
            }
        }

        /// <summary>
        /// Rewrites each key as 1 or -1, so a missing key (read as 0) becomes 1 on the first run.
        /// It then applies both switches.
        /// </summary>
        private void RefreshSoundSettings()
        {
            bool music = PlayerPrefs.GetInt(musicPrefsKey) != -1; 
            bool sound = PlayerPrefs.GetInt(soundPrefsKey) != -1;
            
            PlayerPrefs.SetInt(musicPrefsKey, music ? 1 : -1);
            PlayerPrefs.SetInt(soundPrefsKey, sound ? 1 : -1);
            PlayerPrefs.Save();

            SwitchMusicObjects(music);
            SwitchAudioObjects(sound);
        }

        void OnEnable()
        {
            // If OnDisable cleared instance, the same component re-enabled later takes this branch
            // again and subscribes anew.
            if (instance == null)
            {
                instance = this;

                PlayEventManager.onTableDeckRefresh += OnTableDeckRefresh;
                PlayEventManager.onPotRefresh += this.onPotRefresh;
                PlayEventManager.onBribeWin += this.onBribeWin;
                PlayEventManager.onPlayWin += this.onPlayWin;
                PlayEventManager.onCardSelectedByPlayer += OnCardSelectedByPlayer;
                CoreManager.onTable += OnTable;
                CoreManager.onAccount += OnAccount;
                ChatManager.onCommonMessage += OnGlobalChatMessageReceived;
                ChatManager.onTableMessage += OnTableChatMessageReceived;

                // Applies the stored switches as soon as the handlers are in place.
                RefreshSoundSettings();

                Logger.Log("SoundManager: initialized");
            }
            else if(instance != this)
            {
                Destroy(gameObject);
            }
        }

        void SwitchMusicObjects(bool value)
        {
            // Does nothing unless the enabled state actually changes.
            if (playAmbientMusic.enabled != value)
            {
                if(!value && playAmbientMusic.isPlaying)
                {
                    // The position is saved before disabling, because disabling an AudioSource
                    // stops it. For example, muting at 42.5 s saves 42.5, and unmuting while still
                    // at the table resumes from 42.5.
                    ambientTime = playAmbientMusic.time;
                }

                playAmbientMusic.enabled = value;

                if (ambientOnPlay && value && playAmbientMusic.enabled)
                {
                    playAmbientMusic.time = ambientTime;
                    playAmbientMusic.Play();
                }
            }
        }

        void SwitchAudioObjects(bool value)
        {
            // The deck-refresh source stands for the whole group. All five are switched together,
            // so they stay in step as long as nothing else changes them.
            if (instance.tableDeckRefreshSound.enabled != value)
            {
                instance.tableDeckRefreshSound.enabled = value;
                instance.onBribeWinSound.enabled = value;
                instance.onPotRefreshSound.enabled = value;
                instance.onPlayWinSound.enabled = value;
                instance.onChatMessageReceivedSound.enabled = value;
            }
        }

        /// <summary>
        /// Runs for duplicate instances too. Removing a handler that was never added does nothing.
        /// The first instance gives up its place, so enabling it again subscribes it again.
        /// </summary>
        void OnDisable()
        {
            PlayEventManager.onTableDeckRefresh -= OnTableDeckRefresh;
            PlayEventManager.onPotRefresh -= this.onPotRefresh;
            PlayEventManager.onBribeWin -= this.onBribeWin;
            PlayEventManager.onPlayWin -= this.onPlayWin;
            PlayEventManager.onCardSelectedByPlayer -= OnCardSelectedByPlayer;
            CoreManager.onTable -= OnTable;
            CoreManager.onAccount -= OnAccount;
            ChatManager.onCommonMessage -= OnGlobalChatMessageReceived;
            ChatManager.onTableMessage -= OnTableChatMessageReceived;
            if (instance == this)
            {
                instance = null;
            }
        }

        void OnGlobalChatMessageReceived(int sender, string msg)
        {
            // Global chat sounds only in the account screen away from a table, and never for the
            // player's own messages.
            if (CoreManager.inAccount && !CoreManager.inTable)
            {
                if (sender != CoreManager.profile.id)
                {
                    if (onChatMessageReceivedSound.enabled)
                    {
                        onChatMessageReceivedSound.Play();
                    }
                }
            }
        }

        void OnTableChatMessageReceived(int sender, string msg)
        {
            // Table chat sounds only while at a table, again skipping the player's own messages.
            if (CoreManager.inAccount && CoreManager.inTable)
            {
                if (sender != CoreManager.profile.id)
                {
                    if (onChatMessageReceivedSound.enabled)
                    {
                        onChatMessageReceivedSound.Play();
                    }
                }
            }
        }

        void OnAccount()
        {
            // Stops the music when leaving the account state.
            if (!CoreManager.inAccount && playAmbientMusic.enabled)
            {
                playAmbientMusic.Stop();
            }
        }

        void OnTable()
        {
            if (CoreManager.inTable)
            {
                if (playAmbientMusic.enabled)
                {
                    // Entering a table restarts the music from the beginning.
                    playAmbientMusic.time = 0f;
                    playAmbientMusic.Play();
                }
            }
            else
            {
                if (playAmbientMusic.enabled)
                {
                    playAmbientMusic.Stop();
                }
            }
            // Updated even while music is muted, so unmuting later knows whether to resume.
            ambientOnPlay = CoreManager.inTable;
        }

        void OnTableDeckRefresh(List<Card> deck)
        {
            // A refresh with an empty deck stays silent.
            if(deck.Count > 0)
            {
                if (tableDeckRefreshSound.enabled)
                {
                    tableDeckRefreshSound.Play();
                }
            }
        }

        void OnCardSelectedByPlayer(Card card, int index)
        {
            // Selecting a card reuses the deck-refresh sound.
            if (tableDeckRefreshSound.enabled)
            {
                tableDeckRefreshSound.Play();
            }
        }

        void onPotRefresh(long Chips)
        {
            if (onPotRefreshSound.enabled)
            {
                onPotRefreshSound.Play();
            }
        }

        void onBribeWin(string Name)
        {
            if (onBribeWinSound.enabled)
            {
                onBribeWinSound.Play();
            }
        }

        void onPlayWin(int id, string Name)
        {
            if (onPlayWinSound.enabled)
            {
                onPlayWinSound.Play();
            }

            // The win sound plays first, then the pot sound follows winDelay seconds later (3 s by
            // default).
            StartCoroutine(WaitSecond());
        }

        System.Collections.IEnumerator WaitSecond()
        {
            yield return new WaitForSeconds(winDelay);
            // The check runs after the delay, so muting during the wait suppresses the pot sound.
            if (onPotRefreshSound.enabled)
            {
                onPotRefreshSound.Play();
            }
        }
    }
}
