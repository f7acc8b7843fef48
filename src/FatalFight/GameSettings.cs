/*
 * Keeps the player's display and sound settings in one static SettingsData, stored encrypted in
 * player prefs, and applies them to Unity's Screen, QualitySettings and the SoundController. A
 * single instance, kept across scene loads, loads and applies the data in Awake and hosts the
 * confirmation coroutine. Static setters only change the in-memory data; ApplySettings pushes it
 * to the engine and, for graphics changes, can ask the player to keep them, reverting by reloading
 * the saved data when the player declines or the countdown runs out.
 */
using System;
using System.Collections;
using Rewired.Utils.Classes.Utility;
using UnityEngine;
using System.Linq;
using MoreLinq;
using ZentaRia.Utility;
using Object = UnityEngine.Object;

namespace FatalFight
{
    public class GameSettings : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; ApplySettings needs it to start the confirmation coroutine.
        /// </summary>
        private static GameSettings _instance;

        /// <summary>
        /// Null until Load runs in Awake; every property reads it, so touching them earlier throws.
        /// </summary>
        private static SettingsData _data;

        private const string _saveKey = "GameSettingsData";

        /// <summary>
        /// Seconds the player has to confirm new graphics settings before they are reverted.
        /// </summary>
        private const float _revertTime = 15.0f;

        /// <summary>
        /// Set once in Awake; true only outside the editor when system memory is under 700 MB.
        /// </summary>
        public static bool DisablePooling { get; private set; }

        public static int ScreenWidth
        {
            get { return _data.ScreenWidth; }
            set { _data.ScreenWidth = value; }
        }

        public static int ScreenHeight
        {
            get { return _data.ScreenHeight; }
            set { _data.ScreenHeight = value; }
        }

        public static bool VSync
        {
            get { return _data.VSync; }
            set { _data.VSync = value; }
        }

        public static bool Fullscreen
        {
            get { return _data.Fullscreen; }
            set { _data.Fullscreen = value; }
        }

        public static int Antialiasing
        {
            get { return _data.Antialiasing; }
            set { _data.Antialiasing = value; }
        }

        public static float MusicVolume
        {
            // Effective volume: 0 when music is disabled, else the stored level, which survives
            // disabling; e.g. 0.8 with EnableMusic false reads 0 and reads 0.8 again once
            // re-enabled.
            get { return EnableMusic ? _data.MusicVolume : 0.0f; }
            set { _data.MusicVolume = value; }
        }

        public static float EffectsVolume
        {
            get { return EnableEffects ? _data.EffectsVolume : 0.0f; }
            set { _data.EffectsVolume = value; }
        }

        public static bool EnableEffects
        {
            get { return _data.EnableEffects; }
            set
            {
                _data.EnableEffects = value;
            }
        }

        public static bool EnableMusic
        {
            get { return _data.EnableMusic; }
            set
            {
                _data.EnableMusic = value;
            }
        }

        /// <summary>
        /// Stored level ignoring the enable flag; ApplySound passes these raw values to the
        /// SoundController.
        /// </summary>
        public static float MusicVolumeRaw
        {
            get { return _data.MusicVolume; }
            set { _data.MusicVolume = value; }
        }

        public static float EffectsVolumeRaw
        {
            get { return _data.EffectsVolume; }
            set { _data.EffectsVolume = value; }
        }

        void Awake()
        {
            // A second instance destroys itself, so only one object owns the static data.
            if(_instance != null)
            {
                Debug.LogError("GameSettings already exists");
                Destroy(gameObject);
                return;
            }
            // Keeps the whole root hierarchy, not just this object, across scene loads.
            DontDestroyOnLoad(transform.root.gameObject);
            _instance = this;

            if (!Application.isEditor)
            {
                // Weak hardware, under 1100 MB of memory or a single core, is set to quality level
                // 3 with expensive changes applied.
                if(SystemInfo.systemMemorySize < 1100 || SystemInfo.processorCount < 2)
                {
                    QualitySettings.SetQualityLevel(3, true);
                    if (SystemInfo.systemMemorySize < 700)
                    {
                        DisablePooling = true;
                    }
                }
            }

            Load();
            // Applies the stored settings at startup without asking for confirmation or saving.
            ApplySettings(false, false);
        }

        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Shows a keep-or-revert popup with a countdown; accepting saves, while declining or
        /// letting the time run out reloads the saved data and reapplies it. The callback gets true
        /// only when the player accepts.
        /// </summary>
        private IEnumerator ConfirmationCoroutine(Action<bool> callback)
        {
            string text = Localization.Get("keep_settings").Replace("{0}", _revertTime.ToString("0"));
            PopupController popup = DialogUtility.ShowPopup(
                text,
                delegate
                {
                    Save();
                    callback.SafeInvoke(true);
                },
                delegate
                {
                    DiscardSettings();
                    callback.SafeInvoke(false);
                }).GetComponent<PopupController>();
            float revertTimeLeft = _revertTime;
            // Unity reports a destroyed object as null, so the loop ends once the popup is gone.
            while (popup != null)
            {
                revertTimeLeft -= Time.deltaTime;
                if (revertTimeLeft <= 0.0f)
                {
                    Destroy(popup.gameObject);
                    DiscardSettings();
                    callback.SafeInvoke(false);
                    yield break;
                }
                yield return null;
            }
        }

        public static void ApplySettings(bool requireConfirmation, bool save, Action<bool> callback = null, Action onGraphicsReloaded = null)
        {
            // Compares engine state with the data so unchanged graphics are not reset; only
            // resolution, fullscreen, antialiasing and vsync are checked.
            bool modified = Screen.width != ScreenWidth ||
                            Screen.height != ScreenHeight ||
                            Screen.fullScreen != Fullscreen ||
                            QualitySettings.antiAliasing != Antialiasing ||
                            QualitySettings.vSyncCount != (VSync ? 1 : 0);
            if (modified)
            {
                Screen.SetResolution(ScreenWidth, ScreenHeight, Fullscreen);
                QualitySettings.antiAliasing = Antialiasing;
                QualitySettings.vSyncCount = VSync ? 1 : 0;
                // Runs after each engine change, including the revert when the player declines.
                onGraphicsReloaded.SafeInvoke();
            }
            ApplySound();
            // Confirmation is asked only when graphics changed; in that path saving is left to the
            // popup's accept action and the save flag is not used.
            if (requireConfirmation && modified)
            {
                _instance.StartCoroutine(_instance.ConfirmationCoroutine((confirm) =>
                    {
                        if (!confirm)
                        {
                            onGraphicsReloaded.SafeInvoke();
                        }
                        callback.SafeInvoke(confirm);
                    }));
            }
            else
            {
                if (save)
                {
                    Save();
                }
                callback.SafeInvoke(true);
            }
        }

        /// <summary>
        /// Drops unsaved in-memory changes by reloading the stored data and reapplying it without
        /// saving.
        /// </summary>
        public static void DiscardSettings()
        {
            Load();
            ApplySettings(false, false);
        }

        public static void Save()
        {
            EncryptedPlayerPrefs.SetObject(_saveKey, _data);
        }

        private static void Load()
        {
            // Falls back to defaults when nothing is stored; the defaults are written only when
            // Save is called.
            _data = EncryptedPlayerPrefs.GetObject<SettingsData>(_saveKey) ?? SettingsData.CreateDefault();
            ApplySound();
        }

        public static void ApplySound()
        {
            // Nothing happens when no SoundController exists yet; Load calls this so volumes
            // follow the data as soon as it is read.
            if (SoundController.Instance != null)
            {
                SoundController.Instance.MusicVolume = MusicVolumeRaw;
                SoundController.Instance.EffectsVolume = EffectsVolumeRaw;
            }
        }

        private class SettingsData
        {
            public float MusicVolume = 1f;
            public float EffectsVolume = 1f;
            public int ScreenWidth;
            public int ScreenHeight;
            public bool VSync = true;
            public bool Fullscreen = true;
            public int Antialiasing;
            public bool EnableEffects = true;
            public bool EnableMusic = true;

            public static SettingsData CreateDefault()
            {
                SettingsData data = new SettingsData();
                if (Screen.resolutions.Length > 0)
                {
                    // Takes the widest width, then the highest refresh rate among resolutions of
                    // that width; e.g. 1920x1080 at 60 and 144 Hz picks 144 Hz.
                    Resolution bestRes = Screen.resolutions.GroupBy(r => r.width).MaxBy(g => g.Key).MaxBy(g => g.refreshRate);
                    data.ScreenWidth = bestRes.width;
                    data.ScreenHeight = bestRes.height;
                }
                else
                {
                    data.ScreenWidth = Screen.width;
                    data.ScreenHeight = Screen.height;
                }
                data.Antialiasing = 1;
                return data;
            }
        }
    }
}
