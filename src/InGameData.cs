/*
 * Keeps one game-wide object that becomes the static Instance on Awake and survives scene loads.
 * On Awake it sets up localization, billing, lives, stamina, sound, ads and other controllers
 * around loading saved progress into a GameProgress. Progress reads and writes go through
 * GameProgress, keyed by level name, and writes also need a current social player. Server sync is
 * requested through ScheduleSync or SyncProgress. When the main menu is missing or a sync is
 * already running, the request is parked in _syncPlanned, and Update retries it while the map GUI
 * is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Facebook.MiniJSON;
using ZentaRia.Utility;
using UniversalLib;
using FatalFight;

public class InGameData : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake and cleared by that object's OnDestroy; a later InGameData destroys
	/// its own game object instead of replacing it.
	/// </summary>
	public static InGameData Instance { get; private set; }

	private readonly GameProgress _gameProgress = new GameProgress();
	
	public GameProgress Progress {
		get {
			return _gameProgress;
		}
	}

	public string CurrentLevelName;
	
	public HashSet<AbstractBoosterProfile> SelectedBoostersProfiles = new HashSet<AbstractBoosterProfile>();
	public bool ShowMapByDefault;
	
	/// <summary>
	/// Если true, при переходе в сцену Map будет вызыван метод 
	/// KarateCombatMapManager.OpenNextLevelDialog.
	/// Это свойство показывает, что КБГ может себя убить после
	/// столкновения с врагом, и при возвращении в сцену Map
	/// будет автоматически вызван диалог совершения действия по прогрессу.
	/// </summary>
	public bool OpenNextLevelDialog;
	
	[HideInInspector]
	public CommonCombatSceneProfile CommonCombatSceneProfile;

	public Action<bool> SyncCompleteAction { get; set; }
	
	public bool ProgressLoaded { get; private set; }
	
	/// <summary>
	/// Set only by CheckTablet; true when the screen diagonal is at least 6 inches.
	/// </summary>
	public static bool IsTabled { get; private set; }

	public bool IsLastLevelHasBeenComplete {
		get;
		set;
	}
	
	static FontProfile _fontProfile = null;
	private static bool _localizationInitialized = false;
	
	public class CurrentLevelProgressData
	{
		public IPlayerProfile Player;
		/// <summary>
		/// Количество потраченной энергии.
		/// </summary>
		public int Score;
	}
	

	/// <summary>
	/// Reading goes through the loaded progress. Setting also stores a 0/1 flag in encrypted prefs,
	/// saves progress and queues a server sync, so both directions need Instance to be set.
	/// </summary>
	public static bool IsRated {
		get { 
			return Instance.Progress.PlayerProgress.GameRated;
		} 
		set{
			EncryptedPlayerPrefs.SetObject("RateState", value ? 1 : 0);
			Instance.Progress.PlayerProgress.GameRated = value;
			Instance.SaveProgress();
			Instance.ScheduleSync();
		}
	}
	
	private void Awake()
	{
		if (Instance != null) {
			Debug.LogError("InGameData already exists");
			Destroy(gameObject);
			return;
		}
		Instance = this;
		
		ZentaRia.Utility.Analytics.CreateIfNotExists();
		
		var productTypes = new Newtonsoft2.Json.Utilities.CollectionWrapper<ProductType>(new HashSet<ProductType>());
		productTypes.Add(ProductType.BoughtWinrarProduct);

		JitPrecompiler.ForceJit(this.GetType().Assembly);
		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		
		this.CommonCombatSceneProfile = Resources.Load<CommonCombatSceneProfile>("DesignData/Common/CommonCombatSceneProfile");
		Application.targetFrameRate = 60;
		// Keeps the whole root object alive across scene loads, so the components added below
		// travel with it.
		DontDestroyOnLoad(this.transform.root.gameObject);
		
		// Background running is on only in the editor.
		Application.runInBackground = Application.isEditor;
		
		InitLocalization();
     	
		gameObject.AddComponent<WeakReferenceManager>();
    	gameObject.AddComponent<ServerController>();
    	gameObject.AddComponent<SpecialOfferController>();
    	
		FatalFight.LocalNotificationController localNotifications = gameObject.AddComponent<FatalFight.LocalNotificationController>();
		localNotifications.RefreshNotifications();
		
		BillingController.Init(gameObject);
		
		_gameProgress.InitLevelIdxNameMatching();
		LoadProgress();
		LiveController.Init(gameObject);
		StaminaController.Init(gameObject);
		
		// The callback defers the main menu refresh by one frame through
		// DelayedMainMenuControllerRefresh.
		SocialNetworkManager.Instance.Init((_) => {
			StartCoroutine(DelayedMainMenuControllerRefresh());
		});
		
		if (BuildSettings.PlatformInfo.PushSupported) {
			LoadOneSignal();
		}
		
		FixTutorial();
		// Set only after loading and the tutorial repair, so code checking this flag sees repaired
		// progress.
		this.ProgressLoaded = true;
		
		SoundController.Init();
		FatalFight.Achievement.AchievementController.Init();
		AdController.Init();
		
		InputHelper.Init();
		SteamManager.Init();

		StartCoroutine(CyclicGC());
	}
	
	
	void LoadOneSignal()
	{
		OneSignal.Init("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", (string message, Dictionary<string, object> data, bool active) => {
			Debug.Log("OSPM: " + message);
		}, true);
		// Once the push ids arrive, the id is handed to the server controller.
		OneSignal.GetIdsAvailable((string id, string token) => {
			ServerController.Instance.SetOneSignalID(id);
		});

	}
	
	/// <summary> Циклическая <see cref="GC.Collect()"/></summary>
	IEnumerator CyclicGC()
	{
		while (true) {
			// Outside the editor, devices reporting under 600 MB of system memory collect every 8
			// seconds; all others collect every 60.
			if (!Application.isEditor && SystemInfo.systemMemorySize < 600) {
				yield return new WaitForSeconds(8);
			} else {
				yield return new WaitForSeconds(60);
			}
			// Collection and asset unloading are skipped while Global.Instance exists.
			if (Global.Instance == null) {
				GC.Collect();
				Resources.UnloadUnusedAssets();
			}
		}
	}
	
	IEnumerator DelayedMainMenuControllerRefresh()
	{
		yield return null;
		if (!Global.IsStartedFromCombatScene && MainMenuController.Instance != null) {
			MainMenuController.Instance.Refresh();
		}
	}
	
	IEnumerator Start()
	{
		// The first sync runs after 0.4 s plus 20 frames; if MainMenuController.Instance is still
		// null then, SyncProgress only sets _syncPlanned.
		yield return new WaitForSeconds(0.4f);
		for (int i = 0; i < 20; i++) {
			yield return null;
		}
		
		SyncProgress();
	}
	
	/// <summary>
	/// Произвести сихнронизацию с сервером. В результате
	/// будет вызван delegate <see cref="SyncCompleteAction"/>.
	/// </summary>
	public void SyncProgress()
	{
		// A call made outside the main menu or during a running sync is not dropped; it becomes
		// _syncPlanned for Update to retry.
		if (MainMenuController.Instance == null || _synchronizingProgress) {
			_syncPlanned = true;
			return;
		}
		_syncPlanned = false;
		
		_synchronizingProgress = true;
		var popupCallback = MainMenuController.Instance.ShowSynchronizationPopup();
		// Every server-answer path hands over this wrapper. It clears the busy flag before
		// notifying SyncCompleteAction and the popup; without it, _synchronizingProgress would
		// stay true and block later syncs.
		var syncCallback = new Action<bool>((b) => {
			_synchronizingProgress = false;
			if (SyncCompleteAction != null) {
				SyncCompleteAction(b);
			}
			popupCallback(b);
		});
		
		ServerController.Instance.GetActiveServerProgress((isConn, serverProgress) => {
			if (!isConn) {
				syncCallback(false);
				TryShowFacebookLoginPopup();
				return;
			}
			
			if (serverProgress == null) {
				// First synchronization, very restrictive.
				ServerController.Instance.SynchronizeData(true, ProgressHandling.DoNotMakeActionInDialog, syncCallback);
				TryShowFacebookLoginPopup();
			}
			else if (MainMenuController.Instance != null) {
				serverProgress.OnDeserialized();
				MainMenuController.Instance.ShowSynchronizationDialog(serverProgress, syncCallback);
			}
			else {
				syncCallback(false);
			}
		});
	}
	
	void TryShowFacebookLoginPopup()
	{
		// The first call only stamps the current time, so the popup cannot appear until a day
		// later.
		if (!EncryptedPlayerPrefs.HasKey(ConnectFacebookPopupKey)) {
			EncryptedPlayerPrefs.SetObject(ConnectFacebookPopupKey, DateTime.Now);
		}
		
		// Shown at most once per day and only when Facebook state is restored but not logged in.
		// For example, if the key was stamped 23 hours ago the check fails, while at 25 hours it
		// passes and restamps the time.
		if (SocialNetworkManager.FacebookController.StateRestored 
			&& !SocialNetworkManager.FacebookController.IsLoggedIn 
			&& EncryptedPlayerPrefs.GetObject<DateTime>(ConnectFacebookPopupKey) + TimeSpan.FromDays(1) < DateTime.Now 
		    ) {
			EncryptedPlayerPrefs.SetObject(ConnectFacebookPopupKey, DateTime.Now);
			Action<bool> handler = (b) => {
				SocialNetworkManager.FacebookController.Login(null);
			};
			
			DialogUtility.ShowPopup("login_to_sync", () => { handler(true); }, null, PopupController.PopupType.None);
		}
	}
	
	/// <summary>
	/// Repairs progress where the tutorial counts as complete but has no "Tutorial" entry: it
	/// writes score 0, saves, and tells every level selector to refresh.
	/// </summary>
	void FixTutorial()
	{
		int tmp;
		if (GameTuturialController.IsTutorialComplete 
			&& !GetCurrentPlayerProgress("Tutorial", out tmp)) {
			SetCurrentPlayerProgress("Tutorial", 0);
			SaveProgress();
			foreach (var levelSelector in LevelSelector.AllLevelSelectors) {
				levelSelector.UpdateProgress();
			}
		}
	}
	
	/// <summary>
	/// True from the start of a server request until the wrapped callback runs.
	/// </summary>
	bool _synchronizingProgress;
	/// <summary>
	/// Raised by ScheduleSync or a deferred SyncProgress call; SyncProgress clears it when it
	/// actually starts.
	/// </summary>
	bool _syncPlanned;

	private const string ConnectFacebookPopupKey = "bn92hb02n96b94h3o4i696hv";
	
	private void Update()
	{
		// If the main menu is still missing, SyncProgress re-arms the flag, so this retries every
		// frame while the map is active.
		if (_syncPlanned 
			&& FatalFight.GUI.MapGuiController.Instance != null 
			&& FatalFight.GUI.MapGuiController.Instance.isActiveAndEnabled 
		) {
			SyncProgress();
		}
	}

	public void ScheduleSync()
	{
		_syncPlanned = true;
	}
	
	/// <summary>
	/// A saved CustomLanguage wins only if Localization still knows it. Otherwise the system
	/// language picks Russian (also for Ukrainian and Belarusian), Portuguese, Turkish or English,
	/// and only the first branch writes the Language pref.
	/// </summary>
	public static void InitLocalization()
	{
		// Loaded once into a static, so later calls reuse it.
		if (_fontProfile == null) {
			_fontProfile = Resources.Load<FontProfile>(@"DesignData/GUI/FontProfile");
		}
		
		if (PlayerPrefs.HasKey("CustomLanguage") && Localization.knownLanguages.Contains(PlayerPrefs.GetString("CustomLanguage"))) {
			Localization.language = PlayerPrefs.GetString("CustomLanguage");
			PlayerPrefs.SetString("Language", Localization.language);
		} else if (Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Ukrainian || Application.systemLanguage == SystemLanguage.Belarusian) {
			Localization.language = "Russian";
		} else if (Application.systemLanguage == SystemLanguage.Portuguese) {
			Localization.language = "Portuguese";
		} else if (Application.systemLanguage == SystemLanguage.Turkish) {
			Localization.language = "Turkish";
		} else {
			Localization.language = "English";
		}

		ReloadFont();
	}
	
	public static void ChangeLanguage(string language)
	{
		Localization.language = language;
		// Saved as CustomLanguage so the InitLocalization call below takes its first branch,
		// provided the language is in knownLanguages.
		PlayerPrefs.SetString("CustomLanguage", Localization.language);
		PlayerPrefs.SetString("Language", Localization.language);
		InitLocalization();
	}
	
	public static void ReloadFont()
	{
		// Needs _fontProfile, which InitLocalization loads. EUROPE in any letter case selects the
		// European fonts and any other value the Unicode ones; a missing variant leaves the
		// current replacement.
		switch(Localization.Get("alphabet_type").ToUpper()) {
		case "EUROPE":
			if (_fontProfile.KarateEuropeanFont != null) {
				_fontProfile.KarateReferenceFont.replacement = _fontProfile.KarateEuropeanFont;
			}
			if (_fontProfile.RobotoEuropeanFont != null) {
				_fontProfile.RobotoReferenceFont.replacement = _fontProfile.RobotoEuropeanFont;
			}
			break;
			
		default:

			if (_fontProfile.KarateUnicodeFont != null) {
				_fontProfile.KarateReferenceFont.replacement = _fontProfile.KarateUnicodeFont;
			}
			if (_fontProfile.RobotoUnicodeFont != null) {
				_fontProfile.RobotoReferenceFont.replacement = _fontProfile.RobotoUnicodeFont;
			}
			break;
		}
	}
	
	public static void DestroyLocalization()
	{
		if (_fontProfile != null) {
			// Points both reference fonts back at the European variants, undoing what ReloadFont
			// set.
			_fontProfile.KarateReferenceFont.replacement = _fontProfile.KarateEuropeanFont;
			_fontProfile.RobotoReferenceFont.replacement = _fontProfile.RobotoEuropeanFont;
		}
	}
	
	void OnApplicationQuit()
	{
		SaveProgress();
		
		DestroyLocalization();
	}
	
	public static void CheckTablet()
	{
		IsTabled = false;
		
		// Pixels divided by dpi gives inches. For example, 1536x2048 at 264 dpi is about 5.8 by
		// 7.8 inches, a 9.7-inch diagonal, so IsTabled becomes true.
		float width = Screen.width / Screen.dpi;
		float height = Screen.height / Screen.dpi;
		float diagonal = Mathf.Sqrt (width * width + height * height);
		IsTabled = diagonal >= 6f;
	}
	
	private void OnDestroy()
	{
		// Only the registered instance clears the static, so destroying a rejected duplicate
		// leaves the first in place.
		if (Instance == this) {
			Instance = null;
		}
	}
	
	#region Progress
	
	public void SaveProgress()
	{
		_gameProgress.SaveProgress();
	}
	
	private void LoadProgress()
	{
		_gameProgress.LoadProgress();
	}

	/// <summary>
	/// Returns whether the level has stored progress; score is 0 when the progress object is
	/// absent, otherwise whatever GameProgress.GetProgress gives.
	/// </summary>
	public bool GetCurrentPlayerProgress(string levelName, out int score)
	{
		if (_gameProgress == null) {
			score = 0;
			return false;
		}
		return _gameProgress.GetProgress(levelName, out score);
	}
	
	/// <summary>
	/// Устанвить игровой прогресс для одного активного уровня.
	/// </summary>
	/// <param name="score">Количество потраченной энергии.</param>
	public void SetCurrentLevelProgress(int score)
	{
		// An empty name means no active level, so nothing is written.
		if (CurrentLevelName == string.Empty) {
			return;
		}
		
		SetCurrentPlayerProgress(CurrentLevelName, score);
	}
	
	/// <summary>
	/// Получить игровой прогресс для одного активного уровня.
	/// </summary>
	public int GetCurrentLevelScore()
	{
		if (CurrentLevelName == string.Empty) {
			return 0;
		}
		
		int score;
		// The found flag is ignored, so a missing level yields whatever GetProgress put in the out
		// value.
		GetCurrentPlayerProgress(CurrentLevelName, out score);
		return score;
	}
	
	public bool GetCurrentLevelProgress(out int score)
	{
		return GetCurrentPlayerProgress(CurrentLevelName, out score);
	}
	
	public void SetCurrentPlayerProgress(string levelName, int score)
	{
		ISocialNetwork socialController = SocialNetworkManager.InternalSocialNetworkController;
		// Without a social controller, a current player or progress, the call only logs. Otherwise
		// the progress is stored under the player's social id, and nothing here saves to storage,
		// so callers such as FixTutorial call SaveProgress afterwards.
		if (socialController == null || socialController.CurrentPlayer == null || _gameProgress == null) {
			Debug.LogError("InGameData.SetCurrentPlayerProgress(string levelName, int score, int starsCount): null referecne. " + 
				(_gameProgress == null)  + " " + (socialController == null) + " " + (socialController == null || socialController.CurrentPlayer == null));
			return;
		}
		_gameProgress.SetProgress(socialController.CurrentPlayer.SocialNetworkId, levelName, score, false);
	}
	
	public void ResetCurrentPlayerProgress(string levelName)
	{
		var player = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
		_gameProgress.ResetProgress(levelName);
	}
	
	public bool UnlockSkill(string skillName)
	{
		bool unlocked = Progress.UnlockSkill(skillName, false);
		
		// The achievement hook runs whether or not the skill was newly unlocked.
		FatalFight.Achievement.AchievementController.Instance.OnSkillOppened();
		
		return unlocked;
	}
	
	public static void RateGame()
	{
		Application.OpenURL("market://details?id=fatal.fight");
		// The 25-gold reward, server notice, save and sync happen only on the first rating; later
		// calls just open the URL. Setting IsRated below saves and schedules a sync again.
		if (!IsRated) {
			Instance.Progress.PlayerProgress.AddConsumable(ConsumableType.GoldOne, 25);
			DialogUtility.ShowRecievedPopup("Gold_1", 25);
			ServerController.Instance.RateGame();
			Instance.Progress.SaveProgress();
			Instance.ScheduleSync();
		}
		IsRated = true;
		// Also turns off the on-resume offer for the rest of this session.
		SpecialOfferController.Instance.IsOnResumeAllowedInSession = false;
	}
	
	#endregion Progress
}
