/*
 * Wraps one Google Analytics v4 component in a single MonoBehaviour so game code can log events,
 * screens, purchases and button clicks through static methods. Each static helper calls
 * CreateIfNotExists on demand, and its AddComponent triggers Awake. Awake either spawns the GAv4
 * prefab and starts a session, or reuses an existing GAv4 instance. Only the spawning path
 * subscribes to Unity's log stream, which reports errors and exceptions with game-state context
 * until the first exception. That first exception is kept and drawn on screen in debug or
 * non-production builds. On quit, the session is stopped and flushed.
 */
using System.Linq;
using UnityEngine;

namespace ZentaRia.Utility
{
    public class Analytics : MonoBehaviour
    {
        /// <summary>
        /// Singleton reference, set in Awake and cleared by StopAnalytics.
        /// </summary>
        public static Analytics Instance;

        private GoogleAnalyticsV4 _googleAnalytics;
        /// <summary>
        /// Set only by a LogType.Exception in HandleLog; once true, HandleLog reports nothing more.
        /// </summary>
        private bool _anyExceptionsOccured;
        private string _firstException;

        public void Awake()
        {
            // A duplicate Analytics destroys its whole GameObject, so Instance keeps pointing at
            // the first one.
            if (Instance != null)
            {
                Debug.LogError("Analytics already exists");
                GameObject.Destroy(gameObject);
                return;
            }

            Instance = this;

            // Checking GoogleAnalyticsV4.instance avoids spawning a second prefab when a GAv4
            // object survives, for example after StopAnalytics destroyed only this component.
            if (_googleAnalytics == null && GoogleAnalyticsV4.instance == null) // second-level check for GAv4 instance
            {
                GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/GAv4"));
                DontDestroyOnLoad(go);
                _googleAnalytics = go.GetComponent<GoogleAnalyticsV4>();
                // dryRun is on inside the editor and off in player builds.
                _googleAnalytics.dryRun = Application.isEditor;
                _googleAnalytics.StartSession();

                // The log handler is attached only on this branch, so reusing an existing GAv4
                // instance leaves exception reporting off.
                Application.logMessageReceived += HandleLog;
            }
            else if (_googleAnalytics == null)
            {
                _googleAnalytics = GoogleAnalyticsV4.instance;
            }


            // Crashlytics debug mode is on for every server type except Production.
            bool debugMode = !(BuildSettings.AppVersionProfile.Profile.ServerType == ServerController.ServerType.Production);
            Fabric.Crashlytics.Crashlytics.SetDebugMode(debugMode);
        }

        private void StopAnalytics()
        {
            if (Instance != null)
            {
                _googleAnalytics.StopSession();
                _googleAnalytics.DispatchHits(); // if you would destroy GAv4 instance just after StopSession(); , data will not be sent.
                _googleAnalytics = null;

                Instance = null;
                // Destroys only this component; its GameObject and the GAv4 object remain.
                Destroy(this);
            }
        }


        public static void CreateIfNotExists()
        {
            if (Instance == null)
            {
                GameObject analyticsObject = new GameObject("GoogleAnalytics");
                GameObject.DontDestroyOnLoad(analyticsObject);
                // AddComponent runs Awake immediately, so Instance is set by the time this
                // returns.
                analyticsObject.AddComponent<Analytics>();
            }
        }

        private void HandleLog(string logString, string stackTrace, LogType type)
        {
            // && binds tighter than ||, so this returns when GA is missing or the type is anything
            // but Exception or Error.
            if (_googleAnalytics == null || type != LogType.Exception && type != LogType.Error)
            {
                return;
            }

            var exceptionTrace = logString + "\n" + stackTrace;

            if (_anyExceptionsOccured == false)
            {
                // A null buff adds an empty name, which leaves an extra space in the list.
                var activeBuffs = "[ buffs: " + AbstractBuff.AllBuffs.Aggregate(string.Empty, (s, b) => s + " " + (b == null ? string.Empty : b.name)) + " ]";
                var levelName = (object)Global.Instance == null || (object)Global.Instance.CurrentLevel == null ? string.Empty : "[ level :" + Global.Instance.CurrentLevel.name + " ]";
                // Spawn events minus spawned enemies, e.g. 20 events with 14 spawned gives 6; the
                // (object) casts compare plain references instead of using Unity's null check.
                var enemiesRemaining = "[ enemies remaining: " + ((object)EnemySpawner.Instance == null ? string.Empty : (EnemySpawner.Instance.CurrentLevelScenario.SpawnEvents.Count - EnemySpawner.Instance.SpawnedEnemiesCount).ToString()) + " ]";
                var skills = "[ skills: " + ((object)SkillsController.Instance == null || (object)SkillsController.Instance.CurrentSkills == null ? string.Empty : SkillsController.Instance.CurrentSkills.Aggregate(string.Empty, (str, skill) => str + " " + skill.SkillName)) + " ]";

                _googleAnalytics.LogScreen("Exception: " + activeBuffs + " \n" + levelName + " \n" + skills + " \n" + enemiesRemaining);
                exceptionTrace = "### first exception ### " + exceptionTrace;
                _googleAnalytics.LogException(exceptionTrace, false);

                // Assert is already filtered out above, so only Error is recorded here.
                if (type == LogType.Error || type == LogType.Assert)
                {
                    Fabric.Crashlytics.Crashlytics.RecordCustomException(type.ToString(), logString, stackTrace);
                }

                // Only an exception latches the flag, so each error before it is reported
                // separately.
                if (type == LogType.Exception)
                {
                    _firstException = logString + "\n" + stackTrace;
                    _anyExceptionsOccured = true;
                }
            }
        }

        #region display after debug build

        private void OnGUI()
        {
            var serverType = BuildSettings.AppVersionProfile.Profile.ServerType;
            // Shown in debug builds or on any server type other than Production.
            if (Debug.isDebugBuild || serverType != ServerController.ServerType.Production)
            {
                if (_firstException != null)
                {
                    GUI.Label(new Rect(10, 10, 300, 500), _firstException);
                }
            }
        }

        #endregion

        private void OnApplicationQuit()
        {
            StopAnalytics();
        }

        public static void LogEvent(string eventCategory, string eventAction, string eventLabel = null, long value = 0)
        {
            if (Instance == null)
            {
                CreateIfNotExists();
            }

            // Relies on CreateIfNotExists having set Instance synchronously through Awake.
            Instance._googleAnalytics.LogEvent(eventCategory, eventAction, eventLabel, value);
        }

        public static void LogItem(string transId, string name, string sku, string category, double price, long quantity, string currency)
        {
            if (Instance == null)
            {
                CreateIfNotExists();
            }
            Debug.Log("Logging item. transId " + transId + ", name " + name + ", sku " + sku + ", category " + category + ", price " + price + ", quantity " + quantity + ", currency " + currency);
            // The transaction that follows passes the item price, not price times quantity, with
            // two zero amounts.
            Instance._googleAnalytics.LogItem(transId, name, sku, category, price, quantity, currency);
            //automatically log transaction...
            Instance._googleAnalytics.LogTransaction(transId, "Purchase", price, 0, 0, currency);
        }

        public static void LogScreen(string title)
        {
            if (Instance == null)
            {
                CreateIfNotExists();
            }

            Instance._googleAnalytics.LogScreen(title);
        }

        public static void LogButton(string dialogName, string buttonName)
        {
            if (Instance == null)
            {
                CreateIfNotExists();
            }

            // Null or empty names become placeholders, giving labels such as "Unknown dialog ->
            // Play".
            if (string.IsNullOrEmpty(dialogName))
            {
                dialogName = "Unknown dialog";
            }
            if (string.IsNullOrEmpty(buttonName))
            {
                buttonName = "Unknown button";
            }

            // Goes through LogEvent, which repeats the instance check.
            Analytics.LogEvent("GUI interaction", "Button click", dialogName + " -> " + buttonName, 0);
        }
    }
}
