/*
 * Keeps one achievement handler per design profile, passes gameplay events to them, stores their
 * state in an encrypted XML file under the persistent data path, and reports arrived achievements
 * through the platform social controller. On Awake it loads profiles from Resources and builds
 * handlers keyed by name. It then reads the saved file and, while Google Play is logged in,
 * reports arrived but unreported achievements one at a time before saving again. Most event
 * methods bump a Steam stat and then pass the event to the handlers, and the end of a level runs
 * CheckAchievements, which syncs again and schedules a save. AchievementHandlerBase holds the
 * arrival, sync-flag and XML logic that concrete handlers share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using BuildSettings;
using FatalFight.Achievement;
using BuffProfiles;
using MoreLinq;
using Steamworks;
using UnityEngine;
using UniversalLib;
using Application = UnityEngine.Application;
using Random = System.Random;


namespace FatalFight.Achievement
{
    /// <summary>
    /// Singleton that lives across scene loads. Of the interactive-object callbacks, Killed, Hurt
    /// and Started have empty bodies here.
    /// </summary>
    internal class AchievementController : MonoBehaviour, IInteractiveObjectListener, ILoginStateListener
    {
        /// <summary>
        /// When false, Call skips every handler and the Steam stat setters write nothing;
        /// GetSteamStat does not check it.
        /// </summary>
        public static bool CallActive = true;

        /// <summary>
        /// Assigned in Awake and cleared in OnDestroy, but only by the component it points to.
        /// </summary>
        public static AchievementController Instance { get; private set; }

        /// <summary>
        /// Keyed by each handler's Name. The key "Steam" is taken by the entry that
        /// InitHandlersCoroutine adds after the profile handlers.
        /// </summary>
        private readonly
            Dictionary<string, IAchievementHandler>
            _achievementHandlers = new Dictionary<string, IAchievementHandler>();

        private const string ICloudKey = "FatalFightAchievementData";

        /// <summary>
        /// Recomputed on each access; both the load and the save paths use it.
        /// </summary>
        public string AchievementDataFile
        {
            get { return Path.Combine(Application.persistentDataPath, "ADF.dat"); }
        }

        public string CurrentLevelName;

        /// <summary>
        /// Event dispatch and IterateHandlers read handlers through this. Off Steam, handlers that
        /// have already arrived are filtered out, so they stop getting events; on Steam every
        /// handler keeps getting them.
        /// </summary>
        private IEnumerable<IAchievementHandler> AchievementHandlersValues
        {
            get
            {
                if (AppVersionProfile.IsSteam)
                {
                    return _achievementHandlers.Values;
                }
                else
                {
                    return _achievementHandlers.Values.Where(x => !x.IsArrived);
                }
            }
        }

        /// <summary>
        /// Does nothing when an instance exists. AddComponent runs Awake before it returns, and
        /// Awake already assigns Instance and starts building handlers.
        /// </summary>
        public static void Init()
        {
            if (Instance != null)
            {
                return;
            }

            var newObject = new GameObject("AchievementController");
            Instance = newObject.AddComponent<AchievementController>();
        }

        /// <summary>
        /// A second controller logs an error and destroys its own GameObject, leaving the first one
        /// as Instance.
        /// </summary>
        private void Awake()
        {
            if (Instance != null)
            {
                Debug.LogError("AchievementController already exists");
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
            Instance = this;

            InitHandlers();
        }

        private void Start()
        {
            // Login changes then reach OnNetworkStateChanged, which syncs and saves after a Google
            // Play login.
            SocialNetworkManager.Instance.AddLoginStateListener(this);
        }

        public void AsyncSaveState(Action<bool> result)
        {
            // The save runs in a coroutine on this component, so it needs the controller's
            // GameObject to stay active until the delay ends.
            StartCoroutine(SaveData(result));
        }

        /// <summary>
        /// Every handler with unsaved changes is marked as not server-synchronized. IsDirty itself
        /// is left set here.
        /// </summary>
        public void CheckAchievements()
        {
            LinkedList<IAchievementHandler> achievements = _achievementHandlers.Values.Where(x => x.IsDirty).ToLinkedList();
            foreach (IAchievementHandler achievement in achievements)
            {
                achievement.IsServerSynchronized = false;
            }

            // Saves whatever the sync result is, so the cleared server flags reach the file.
            SyncWithGoogle(r => AsyncSaveState(null));
        }

        public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
        {
        }

        public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
        {
        }

        public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
        {
        }

        /// <summary>
        /// Waits 0.4 seconds of scaled game time before writing. If the GameObject is deactivated
        /// or destroyed during the wait, the coroutine stops and no save happens.
        /// </summary>
        private IEnumerator SaveData(Action<bool> result)
        {
            yield return new WaitForSeconds(0.4f);
            SaveDataFile(result);
        }

        /// <summary>
        /// Every copy, the duplicates too, unregisters its login listener, but only the live
        /// singleton clears Instance.
        /// </summary>
        private void OnDestroy()
        {
            if (SocialNetworkManager.Instance != null) SocialNetworkManager.Instance.RemoveLoginStateListener(this);
            if (this != Instance)
            {
                return;
            }

            Instance = null;
        }

        private void InitHandlers()
        {
            StartCoroutine(InitHandlersCoroutine());
        }

        /// <summary>
        /// Clears the map, then waits one frame, so code that reads handlers during that frame sees
        /// none.
        /// </summary>
        private IEnumerator InitHandlersCoroutine()
        {
            _achievementHandlers.Clear();
            yield return null;

            // Each AchievementProfileBase asset under this Resources path yields at most one
            // handler.
            var achievementProfiles = Resources.LoadAll<AchievementProfileBase>("DesignData/Achievements");
            foreach (AchievementProfileBase achievementProfile in achievementProfiles)
            {
                IAchievementHandler handler = achievementProfile.CreateAndInitHandler();
                if (handler != null)
                {
                    // Null handlers are skipped. A later profile whose handler has the same Name
                    // replaces the earlier one.
                    _achievementHandlers[handler.Name] = handler;
                }
            }

            // This uses Add, so if any profile handler is already named "Steam" it throws, and the
            // rest of the coroutine, loading included, never runs.
            _achievementHandlers.Add("Steam", new SteamOnly());

            // Loading fills the handlers from the file. A sync and a save follow only when loading
            // reported success and the sync then reported true.
            LoadDataFile(result =>
                         {
                             if (!result)
                             {
                                 return;
                             }

                             SyncWithGoogle(res =>
                                            {
                                                if (res)
                                                {
                                                    AsyncSaveState(null);
                                                }
                                            });
                         }
            );
        }

        /// <summary>
        /// Reports true once the report chain ends. It reports false when Google Play is not logged
        /// in or when nothing is waiting to be reported.
        /// </summary>
        public void SyncWithGoogle(Action<bool> callback)
        {
            if (!SocialNetworkManager.GooglePlayController.IsLoggedIn)
            {
                callback.SafeInvoke(false);
                return;
            }

            // Picks handlers that have arrived but are not yet marked as synchronized with the
            // social platform, in dictionary order.
            LinkedList<IAchievementHandler> achievements = _achievementHandlers.Where(x => x.Value.IsArrived &&
                                                                                           !x.Value.IsSocialPlatformSynchronized).Select(x => x.Value).ToLinkedList();

            if (!achievements.Any())
            {
                callback.SafeInvoke(false);
                return;
            }

            // The chain's own result is ignored, so callers get true even if a report failed part
            // way.
            SyncNextAchievements(achievements, res => { callback.SafeInvoke(true); });
        }

        /// <summary>
        /// Takes items off the head of the list and reports them one by one, each only after the
        /// previous callback. It stops at the first false. Example: for [A, B, C], where B has an
        /// empty GoogleId, A is reported, B's call returns false and C is never tried.
        /// </summary>
        private void SyncNextAchievements(LinkedList<IAchievementHandler> achievements, Action<bool> callback)
        {
            if (!achievements.Any())
            {
                callback.SafeInvoke(true);
                return;
            }

            LinkedListNode<IAchievementHandler> achievement = achievements.First;
            achievements.RemoveFirst();
            achievement.Value.SynchronizeWithSocialPlatform(res =>
                                                            {
                                                                if (!res)
                                                                {
                                                                    callback.SafeInvoke(false);
                                                                    return;
                                                                }

                                                                SyncNextAchievements(achievements, callback);
                                                            });
        }

        /// <summary>
        /// Returns the decrypted document text, or null when the file is missing or empty, or when
        /// reading or decrypting throws.
        /// </summary>
        public string LoadDataFile()
        {
            try
            {
                if (!File.Exists(AchievementDataFile))
                {
                    return null;
                }

                string filename = AchievementDataFile;

                Byte[] data;
                // Reads the whole file into a buffer sized to its length with a single Read call.
                using(var fs = File.Open(filename, FileMode.Open))
                {
                    var len = (int) fs.Length;
                    data = new Byte[len];
                    fs.Read(data, 0, len);
                }

                string textDocument = Encoding.UTF8.GetString(data, 0, data.Length);

                // The same passphrase string is used to encrypt in SaveDataFile, so the two must
                // stay the same.
                textDocument = string.IsNullOrEmpty(textDocument) ?
                                null :
                                AesEncryptor.Decrypt(textDocument, "AchievementData");

                return textDocument;
            }
            catch (Exception exception)
            {
                Debug.LogError("Exception at AchievementController.LoadDataFile\n" + exception);
                return null;
            }
        }

        /// <summary>
        /// Applies the saved state to the matching handlers. When there is no saved text it returns
        /// without calling result, so the startup sync and save in InitHandlersCoroutine don't
        /// happen.
        /// </summary>
        private void LoadDataFile(Action<bool> result)
        {
            try
            {
                string textDocument = LoadDataFile();
                if (textDocument == null)
                {
                    return;
                }

                var doc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities that the text
                // refers to.
                doc.XmlResolver = null;
                try
                {
                    doc.LoadXml(textDocument);
                }
                catch (Exception e)
                {
                    Debug.LogError("error in LoadDataFile in xmlDocument.LoadXml(textDocument)\n" + e);
                    result.SafeInvoke(false);
                    return;
                }

                // Only top-level Achievements elements are read; other top-level nodes, such as an
                // XML declaration, are skipped.
                for (int i = 0; i < doc.ChildNodes.Count; i++)
                {
                    XmlNode achievementsNode = doc.ChildNodes[i];

                    if (achievementsNode.Name != "Achievements")
                    {
                        continue;
                    }

                    for (int achievementNodeIndex = 0;
                        achievementNodeIndex < achievementsNode.ChildNodes.Count;
                        achievementNodeIndex++)
                    {
                        XmlNode achievementNode = achievementsNode.ChildNodes[achievementNodeIndex];

                        // Skips a child that is not an Achievement element, or has no Name
                        // attribute, or names no loaded handler. Saved data for a removed
                        // achievement is therefore dropped on the next save.
                        if (achievementNode.Name != "Achievement" || achievementNode.Attributes == null)
                        {
                            continue;
                        }

                        XmlAttribute nameAttribute = achievementNode.Attributes["Name"];

                        if (nameAttribute == null)
                        {
                            continue;
                        }

                        string achievementName = nameAttribute.Value;
                        if (!_achievementHandlers.ContainsKey(achievementName))
                        {
                            continue;
                        }

                        // If a handler throws here, the outer catch reports false. Handlers read
                        // before it keep their loaded state and the ones after it are not read.
                        _achievementHandlers[achievementName].ReadNode(achievementNode);
                    }
                }

                result.SafeInvoke(true);
            }
            catch (Exception exception)
            {
                Debug.LogError("Exception at AchievementController.LoadDataFile\n" + exception);
                result.SafeInvoke(false);
            }
        }

        /// <summary>
        /// Encrypts the text, writes it as UTF-8, then reports true; any exception is logged and
        /// reported as false.
        /// </summary>
        public void SaveDataFile(string docText, Action<bool> result)
        {
            try
            {
                docText = AesEncryptor.Encrypt(docText, "AchievementData");

                Byte[] bytes = Encoding.UTF8.GetBytes(docText);
                // FileMode.Create truncates an existing file, so each save replaces the whole
                // previous content.
                using(var fs = File.Open(AchievementDataFile, FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                }

                result.SafeInvoke(true);
            }
            catch (Exception exception)
            {
                Debug.LogError("Exception at AchievementController.SaveDataFile\n" + exception);
                result.SafeInvoke(false);
            }
        }

        /// <summary>
        /// Builds an Achievements root with one child per handler, serializes it to text, and
        /// passes it to the public overload to encrypt and write.
        /// </summary>
        private void SaveDataFile(Action<bool> result)
        {
            try
            {
                var doc = new XmlDocument();

                var achievementsNode = doc.CreateElement("Achievements");
                doc.AppendChild(achievementsNode);

                foreach (IAchievementHandler achievementHandler in _achievementHandlers.Values)
                {
                    // A handler whose CreateNode returns null is left out of the file.
                    XmlNode node = achievementHandler.CreateNode(doc);
                    if (node == null)
                    {
                        continue;
                    }
                    achievementsNode.AppendChild(node);
                }

                var textDocument = new StringBuilder();

                // Four-space indentation and CRLF line endings; LoadXml accepts this whitespace
                // when it reads the file back.
                var settings = new XmlWriterSettings
                               {
                                   Indent = true,
                                   IndentChars = ("    "),
                                   NewLineChars = "\r\n",
                                   NewLineHandling = NewLineHandling.Replace
                               };
                using(XmlWriter writer = XmlWriter.Create(textDocument, settings))
                {
                    doc.Save(writer);
                }

                SaveDataFile(textDocument.ToString(), result);
            }
            catch (Exception exception)
            {
                Debug.LogError("Exception at AchievementController.SaveDataFile\n" + exception);
                result.SafeInvoke(false);
            }
        }

        /// <summary>
        /// Lets each handler in AchievementHandlersValues re-check its arrival condition, so off
        /// Steam the arrived ones are skipped.
        /// </summary>
        public void IterateHandlers()
        {
            AchievementHandlersValues.ForEach(x =>
                                              {
                                                  x.CheckArrive();
                                              });
        }

        /// <summary>
        /// The Steam stat name is the enum member's name. In the editor it also reads the stat
        /// back, which logs a warning when Steam can't return it, and throws the value away.
        /// </summary>
        public static void SetSteamStat(StatType type, int stat)
        {
            if (AppVersionProfile.IsSteam && CallActive)
            {
                SteamUserStats.SetStat(type.ToString(), stat);
                SteamUserStats.StoreStats();
            }

            if (Application.isEditor)
            {
                GetSteamStat(type);
            }
        }

        /// <summary>
        /// Read-modify-write: a stored 4 becomes 5. Off Steam, or when CallActive is false, nothing
        /// happens.
        /// </summary>
        public static void IncSteamStat(StatType type)
        {
            if (AppVersionProfile.IsSteam && CallActive)
            {
                SteamUserStats.SetStat(type.ToString(), 1 + GetSteamStat(type));
                SteamUserStats.StoreStats();
            }
        }

        /// <summary>
        /// Returns -1 when the build is not Steam. When GetStat fails, it logs a warning and still
        /// returns whatever GetStat put in the out value.
        /// </summary>
        private static int GetSteamStat(StatType type)
        {
            if (AppVersionProfile.IsSteam)
            {
                int stat;
                bool res = SteamUserStats.GetStat(type.ToString(), out stat);
                if (!res)
                {
                    Debug.LogWarning("SteamUserStats.GetStat return false for type: " + type);
                }
                return stat;
            }

            return -1;
        }

        /// <summary>
        /// Starts listening for interactive-object events for the length of the level; each of the
        /// three level-ending methods below stops listening.
        /// </summary>
        public void OnLevelStarted()
        {
            InteractiveObjectListener.AddInteractiveObjectListener(this);
            Call(x => x.OnLevelStarted());
        }

        public void OnLevelComplete()
        {
            InteractiveObjectListener.RemoveInteractiveObjectListener(this);
            // Handlers decide arrival in their own OnLevelComplete before CheckAchievements marks
            // the dirty ones for sync and saving.
            Call(x => x.OnLevelComplete());

            CheckAchievements();
        }

        /// <summary>
        /// Unlike OnLevelComplete, this does not pass the event to the handlers.
        /// </summary>
        public void OnLevelLosed()
        {
            InteractiveObjectListener.RemoveInteractiveObjectListener(this);

            CheckAchievements();
        }

        /// <summary>
        /// Like OnLevelLosed, this only stops listening and checks achievements; handlers get no
        /// callback.
        /// </summary>
        public void OnBreakLevel()
        {
            InteractiveObjectListener.RemoveInteractiveObjectListener(this);

            CheckAchievements();
        }

        public void OnCriticalDeath()
        {
            IncSteamStat(StatType.Crit);
            Call(x => x.OnCriticalDeath());
        }

        public void OnEnemyKilled(Unit killer, Unit victim, Projectile projectile)
        {
            IncSteamStat(StatType.Kill);
            Call(x => x.OnEnemyKilled(killer, victim, projectile));
        }

        public void OnSkillOppened()
        {
            IncSteamStat(StatType.SkillOpen);
            Call(x => x.OnSkillOppened());
        }

        public void OnTutorialComplete()
        {
            IncSteamStat(StatType.TutorialComplete);
            Call(x => x.OnTutorialComplete());
        }

        public void OnCharacterMissed()
        {
            IncSteamStat(StatType.Miss);
            Call(x => x.OnCharacterMissed());
        }

        public void OnCharacterKilled()
        {
            IncSteamStat(StatType.Death);
            Call(x => x.OnCharacterKilled());
        }

        public void OnBreakLevelAndRestart()
        {
            IncSteamStat(StatType.RestartLevel);
            Call(x => x.OnBreakLevelAndRestart());
        }

        public void OnBuffStarted(AbstractBuff buff)
        {
            IncSteamStat(StatType.UseSkillStart);
            Call(x => x.OnBuffStarted(buff));
        }

        public void OnBuffStopped(AbstractBuff buff)
        {
            IncSteamStat(StatType.UseSkillEnd);
             Call(x => x.OnBuffStopped(buff));
        }

        public void OnInstantKill(Unit victim)
        {
            IncSteamStat(StatType.InstantKill);
            Call(x => x.OnInstantKill(victim));
        }

        public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
        {
            IncSteamStat(StatType.InteractiveObjectDestroyed);
            Call(x => x.OnInteractiveObjectDestroyed(interactiveObject));
        }

        public void OnItemEffect(AbstractItemBuff itembuff)
        {
            // OnItemEffect, OnBoosterChanged and OnWeaponUp all increment the same OnItemEffectOn
            // stat.
            IncSteamStat(StatType.OnItemEffectOn);
            Call(x => x.OnItemEffect(itembuff));
        }

        public void OnBoosterChanged()
        {
            IncSteamStat(StatType.OnItemEffectOn);
            Call(x => x.OnBoosterChanged());
        }

        public void OnWeaponUp(Weapon weapon)
        {
            IncSteamStat(StatType.OnItemEffectOn);
            Call(x => x.OnWeaponUp(weapon));
        }

        /// <summary>
        /// Every event method passes through here, so CallActive turns all handler dispatch on or
        /// off in one place.
        /// </summary>
        private void Call(Action<IAchievementHandler> action)
        {
            if (CallActive)
            {
                AchievementHandlersValues.ForEach(action);
            }
        }

        public void OnNetworkStateChanged(SocialNetworkManager.NetworkType networkType,
                                          SocialNetworkManager.NetworkState networkState)
        {
            // Any change of any network counts toward this stat, whether or not it leads to a
            // sync.
            IncSteamStat(StatType.NetworkStateChanged);

            if (networkType == SocialNetworkManager.NetworkType.GooglePlay &&
                networkState == SocialNetworkManager.NetworkState.LoggedIn)
            {
                // Saves only when the sync reports true, which means at least one handler was
                // waiting to be reported.
                SyncWithGoogle(res =>
                               {
                                   if (res)
                                   {
                                       AsyncSaveState(null);
                                   }
                               }
                );
            }
        }
    }

    /// <summary>
    /// Common state for a handler built from a profile of type T: arrival, two sync flags, a dirty
    /// flag for saving, an XML round trip of these flags, and empty event hooks for subclasses to
    /// override.
    /// </summary>
    public abstract class AchievementHandlerBase<T> : IAchievementHandler where T : AchievementProfileBase
    {
        public T Profile { get; private set; }

        public int Id
        {
            get { return Profile.Id; }
        }

        private bool _isArrived;
        public bool IsArrived
        {
            get { return _isArrived; }
            // Only a change from false to true marks the handler as unsynchronized and dirty.
            // Setting false clears arrival without marking it dirty, so that change is saved only
            // when something else sets IsDirty.
            set
            {
                bool changed = value && _isArrived != value;
                _isArrived = value;
                if (changed)
                {
                    IsServerSynchronized = false;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// CheckAchievements clears this and MergeCounter sets it; it is saved and loaded with the
        /// other flags.
        /// </summary>
        public bool IsServerSynchronized { get; set; }

        public bool IsSocialPlatformSynchronized { get; protected set; }

        /// <summary>
        /// Set when something needs saving and cleared by ReadNode; CheckAchievements selects
        /// handlers by it.
        /// </summary>
        public bool IsDirty { get; set; }

        public abstract string ServerProgress { get; }

        public abstract bool HasContent { get; }

        public virtual string ProgressName
        {
            get { return null; }
        }

        public virtual string Name
        {
            get { return Profile.name; }
        }

        /// <summary>
        /// The cast with as leaves Profile null when the profile is not a T, and then Id, Name and
        /// any later use of Profile throw.
        /// </summary>
        public void Init(AchievementProfileBase profile)
        {
            Profile = profile as T;
        }

        /// <summary>
        /// Reports false without calling the network when the handler is already synchronized, has
        /// not arrived, or has an empty GoogleId. It also reports false when there is no platform
        /// social controller or the PlatformId is empty.
        /// </summary>
        public void SynchronizeWithSocialPlatform(Action<bool> callback)
        {
            if (IsSocialPlatformSynchronized ||
                !IsArrived ||
                string.IsNullOrEmpty(Profile.GoogleId))
            {
                callback.SafeInvoke(false);
                return;
            }

            ISocialNetwork network = SocialNetworkManager.PlatformSocialController;
            string platformId = Profile.PlatformId;
            if (network == null || string.IsNullOrEmpty(platformId))
            {
                callback.SafeInvoke(false);
                return;
            }

            network.ReportProgress(platformId, (SocilaNetworkCallbackParams cbParam) =>
                                        {
                                            // A null callback parameter means success; any
                                            // non-null value is treated as failure and leaves the
                                            // flags unchanged.
                                            if (cbParam != null)
                                            {
                                                callback.SafeInvoke(false);
                                                return;
                                            }

                                            IsSocialPlatformSynchronized = true;
                                            // Marks the handler dirty so that the next save writes
                                            // the new synchronized flag.
                                            IsDirty = true;
                                            callback.SafeInvoke(true);
                                        }
            );
        }

        public virtual void CheckArrive()
        {
        }

        public virtual void OnLevelComplete() { }

        public abstract void MergeServerProgress(string progress);

        /// <summary>
        /// Writes Name and the three flags as attributes. bool.ToString gives "True" or "False",
        /// which ParseBool reads back.
        /// </summary>
        public virtual System.Xml.XmlNode CreateNode(XmlDocument document)
        {
            var achievementNode = document.CreateElement("Achievement");

            var name = document.CreateAttribute("Name");
            name.Value = this.Name;
            achievementNode.Attributes.Append(name);

            var isArrived = document.CreateAttribute("IsArrived");
            isArrived.Value = this.IsArrived.ToString();
            achievementNode.Attributes.Append(isArrived);

            var isSocialPlatformSynchronized = document.CreateAttribute("IsSocialPlatformSynchronized");
            isSocialPlatformSynchronized.Value = IsSocialPlatformSynchronized.ToString();
            achievementNode.Attributes.Append(isSocialPlatformSynchronized);

            var isServerSynhronized = document.CreateAttribute("IsServerSynchronized");
            isServerSynhronized.Value = IsServerSynchronized.ToString();
            achievementNode.Attributes.Append(isServerSynhronized);
            return achievementNode;
        }

        /// <summary>
        /// Assigns _isArrived directly, not through IsArrived, so that loading does not mark the
        /// handler dirty or unsynchronized. It then clears IsDirty.
        /// </summary>
        public virtual void ReadNode(XmlNode node)
        {
            if (node == null || node.Attributes == null)
            {
                return;
            }

            _isArrived = ParseBool(node, "IsArrived");

            // A node counts as synchronized with the social platform if either its
            // IsGoogleSynchronized attribute or its IsSocialPlatformSynchronized attribute is
            // true.
            IsSocialPlatformSynchronized = ParseBool(node, "IsGoogleSynchronized");
            IsSocialPlatformSynchronized |= ParseBool(node, "IsSocialPlatformSynchronized");
            IsServerSynchronized = ParseBool(node, "IsServerSynchronized");

            IsDirty = false;
        }

        /// <summary>
        /// A missing node, a missing attribute or text that doesn't parse all give false.
        /// </summary>
        public static bool ParseBool(XmlNode node, string attributeName)
        {
            if (node == null || node.Attributes == null)
            {
                return false;
            }

            XmlAttribute attribute = node.Attributes[attributeName];
            if (attribute == null)
            {
                return false;
            }

            bool result = false;
            return bool.TryParse(attribute.Value, out result) && result;
        }

        public virtual void OnCriticalDeath() {}

        public virtual void OnEnemyKilled(Unit killer, Unit opponent, Projectile projectile) {}

        public virtual void OnLevelStarted() {}

        public virtual void OnSkillOppened() {}

        public virtual void OnTutorialComplete() {}

        public virtual void OnCharacterMissed() {}

        public virtual void OnCharacterKilled() {}

        public virtual void OnBreakLevelAndRestart() {}

        public virtual void OnBuffStarted(AbstractBuff buff) {}

        public virtual void OnBuffStopped(AbstractBuff buff) {}

        public virtual void OnInstantKill(Unit victim) {}

        public virtual void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject) {}

        public virtual void OnItemEffect(AbstractItemBuff itembuff) {}

        public virtual void OnBoosterChanged() {}

        public virtual void OnWeaponUp(Weapon weapon) {}

        /// <summary>
        /// Splits on ';' and keeps the parts that parse as integers: "3;;7;x" gives [3, 7]. A null
        /// input throws when Split is called.
        /// </summary>
        public static List<int> ParseIntSequence(string data)
        {
            var res = new List<int>(3);

            var sequences = data.Split(';').Where(x => !string.IsNullOrEmpty(x));
            foreach (string sequence in sequences)
            {
                int num = 0;
                if (int.TryParse(sequence, out num))
                {
                    res.Add(num);
                }
            }

            return res;
        }
        
        /// <summary>
        /// Joins the values with ';': [3, 7] gives "3;7", and an empty sequence gives an empty
        /// string.
        /// </summary>
        public static string CreateSequencedData<T>(IEnumerable<T> data)
        {
            string res = string.Empty;
            foreach (T d in data)
            {
                if (res != string.Empty)
                {
                    res += ";";
                }

                res += d.ToString();
            }
            return res;
        }

        /// <summary>
        /// Keeps the larger of local and server counts; stays synchronized only when server was
        /// ahead, e.g. local 5 vs server 8 gives 8 and synchronized. Unparsable server data
        /// leaves everything unchanged.
        /// </summary>
        protected void MergeCounter(string mergeData, ref int counter)
        {
            int serverCounter = 0;
            if (!int.TryParse(mergeData, out serverCounter))
            {
                return;
            }

            // Equal counts change nothing, not even the server-synchronized flag.
            if (counter != serverCounter)
            {
                IsServerSynchronized = counter < serverCounter;
                counter = Mathf.Max(counter, serverCounter);
                CheckArrive();
            }
        }

        /// <summary>
        /// The attribute must exist: if it is missing this throws a NullReferenceException, and
        /// inside LoadDataFile that ends the load and reports false.
        /// </summary>
        protected string LoadProgressData(string uniqueName, XmlNode node)
        {
            var attribute = node.Attributes[uniqueName];

            return attribute.Value;
        }

        /// <summary>
        /// Returns a new attribute with an empty value; the caller sets the value and appends it to
        /// the node.
        /// </summary>
        protected XmlAttribute SaveProgressData(string uniqueName, XmlDocument document)
        {
            return document.CreateAttribute(uniqueName);
        }
    }
}
