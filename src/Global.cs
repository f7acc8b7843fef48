/*
 * Runs one combat scene as a singleton MonoBehaviour. Awake adds the scene's controller components
 * and loads the level scenario named by InGameData. Start then builds the input controllers,
 * spawns the equipped character and applies the level to the enemy spawner, camera and game mode.
 * Character death goes through a coroutine that tries each resurrection source in turn before game
 * over, and level completion runs a guarded victory coroutine that ends in EndLevel saving
 * progress. RestartLevel resets all of this in place; on first launch a prewarming coroutine plays
 * a short hidden fight and then restarts the level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using QuestAndEvents;
using ZentaRia.Utility;
using UniversalLib;
using FatalFight.Shop;
using MasterGame;
using UnityEngine;
using Character;
using BuffProfiles;
using FatalFight.Achievement;

public sealed class Global : MonoBehaviour, IInteractiveObjectListener
{
	/// <summary>
	/// Holds every input controller created in InitInputControllers. AddInputListener and
	/// RemoveInputListener fan out to each of them, so a listener added before a controller exists
	/// is not registered with that controller.
	/// </summary>
	private readonly List<IInputController> _inputControllers = new List<IInputController>();

	public MainCharacter Character
	{
		get;
		private set;
	}

	public bool IsGameOver
	{
		get;
		private set;
	}

	public bool IsLevelComplete
	{
		get;
		private set;
	}

	public LevelScenario CurrentLevel
	{
		get;
		private set;
	}

	public bool IsEnemiesInBossFightField
	{
		get;
		private set;
	}

	public List<SkillProfile> UnlockedSkills
	{
		get;
		private set;
	}

	public bool GamePause
	{
		get;
		private set;
	}

	/// <summary>
	/// Set only while CompleteLevelCoroutine runs its win animation and wait. A second coroutine
	/// that finds it set exits at once.
	/// </summary>
	public bool IsCompleteLevelCalled
	{
		get;
		private set;
	}
	
	public CombatSceneGUIProfile CombatSceneGuiProfile;
	public WarmingProfile WarmingConfigProfile;
	
	/// <summary>
	/// Assigned in Awake to the first instance. Later instances destroy their whole root object,
	/// and OnDestroy clears this only when it still points at the instance being destroyed.
	/// </summary>
	public static Global Instance { get; private set; }
	public bool IsSurvival
	{
		get { return CurrentLevel.IsSurvival; }
	}

	public bool IsReplayingLevel { get; private set; }
	public CriticalDeathMapProfile CriticalDeathMapProfile;
	public DestructibleObjectsProfile DestructibleObjectsProfile;
	/// <summary>
	/// Reads as true on platforms where BuildSettings reports no ad support, whatever value was
	/// stored. RestartLevel stores false.
	/// </summary>
	public bool IsAdForResurrectionWatched
	{
		get { return _isAdForResurrectionWatched || !BuildSettings.PlatformInfo.AdsSupported; }
		set { _isAdForResurrectionWatched = value; }
	} 

	/// <summary>
	/// True only after the one-time prewarming has finished, the main-menu preloader is closed and
	/// WarmingController is not playing.
	/// </summary>
	public static bool IsBattleStarted
	{
		get { return IsScriptsPrewarmed && MainMenuPreloaderController.IsClosed && !WarmingController.Instance.IsWarmingPlaying; }
	}

	[UsedImplicitly]
	[SerializeField]
	private DropProfile _dropProfile;

	[UsedImplicitly]
	[SerializeField]
	private DropProfile _arenaDropProfile;
	private Enemy _currentBoss;

	/// <summary>
	/// Survival levels take drops from _arenaDropProfile and all other levels from _dropProfile. It
	/// reads CurrentLevel, so InitLevel must have run first.
	/// </summary>
	public UniversalLib.DropSettings DropSettings
	{
		get
		{
			return IsSurvival ? _arenaDropProfile.Settings : _dropProfile.Settings;
		}
	}

	public int MaxCharacterHealth {
		get
		{
			return CurrentLevel.CharacterHealth;
		}
	}

	/// <summary>
	/// The first source that exists decides. An existing SurvivalController comes first, then the
	/// current game mode. Otherwise the level counts as done once the spawner has spawned every
	/// enemy and AliveHostilesExists is false.
	/// </summary>
	public bool IsLevelObjectivesComplete{
		get {
			if (SurvivalController.Instance != null) {
				return SurvivalController.Instance.IsComplete;
			}

			if (GameModeController.Instance.CurrentGameMode != null) {
				return GameModeController.Instance.CurrentGameMode.IsLevelObjectivesComplete;
			}
			return EnemySpawner.Instance.IsAllEnemiesSpawned && !AliveHostilesExists;
		}
	}

	/// <summary>
	/// An object counts as a live hostile when it is not dead and is an Enemy, a Shooter, or a
	/// Projectile on the enemy team. Character-team projectiles are ignored.
	/// </summary>
	public bool AliveHostilesExists {
		get {
			foreach (IInteractiveObject interactiveObject in AllInteractiveObjects) {
				if (interactiveObject.IsDead) continue;

				var projectile = interactiveObject as Projectile;
				if (interactiveObject is Enemy || (projectile != null && projectile.Team == Unit.Team.Enemy) || interactiveObject is Shooter) {
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Setting the same boss again does nothing. Any other value sets IsBossFight to whether a boss
	/// was given and updates the camera. For example, null to a boss gives BossFight mode, and a
	/// boss to null gives Combat mode unless the camera is in Custom mode.
	/// </summary>
	public Enemy CurrentBoss {
		get { return _currentBoss; }
		set {
			if (value == _currentBoss)
				return;

			IsBossFight = value != null;
			_currentBoss = value;

			UpdateCombatCameraMode();
		}
	}

	public bool IsBossFight {
		get; private set;
	}

	/// <summary>
	/// Counts kills from OnInteractiveObjectKilled. RestartLevel zeroes it, and
	/// UpdateEnemyCounterCoroutine turns it into the HUD number.
	/// </summary>
	private int _killedHostiles;

	public Vector3 StartCharacterPosition {
		get; private set;
	}

	private void Start() {
		InteractiveObjectListener.AddInteractiveObjectListener(this);

		{
			int score;
			// Read before the level starts, so it shows whether the level already had saved
			// progress. EndLevel compares it with the progress after saving to detect a first win.
			IsReplayingLevel = InGameData.Instance != null && InGameData.Instance.Progress.GetProgress(InGameData.Instance.CurrentLevelName, out score);
		}

		// The input controllers must exist before InitCharacter, because CreateCharacter registers
		// the new character with each controller in _inputControllers. InitCharacter must in turn
		// precede StartCurrentLevel, which sets the character's maximum health.
		InitInputControllers();
		InitCharacter();
		StartCurrentLevel();

		SkillsController.Instance.Reset(1);

		// Music and the level-start sound wait until the preloader closes.
		CombatSceneGuiMap.Instance.OnPreloaderClosed += () => {
			SoundController.Instance.SetMusic(CurrentLevel.Music);
			SoundController.Instance.PlaySound(SoundControllerProfile.SoundType.Gui, (int) SoundControllerProfile.GuiSounds.LevelStart);
		};
		FXBloodSpawner.Init();
		
		if (IsSurvival) {
			StaminaController.Instance.ConsumeStamina();
		}

		// IsScriptsPrewarmed is static, so this fight runs at most once per process, and only
		// while the main-menu preloader is still open.
		if (!MainMenuPreloaderController.IsClosed && !IsScriptsPrewarmed) {
			StartCoroutine(ScriptPrewarmingCoroutine());
		}

		// Each scene start counts as one play for the survival or campaign quest. RestartLevel
		// counts replays the same way, except for the prewarming restart.
		if (IsSurvival) {
			QuestSystem.IncProgress(QuestType.PlaySurvive, string.Empty, 1, true);
		}
		else {
			QuestSystem.IncProgress(QuestType.PlayCampaign, string.Empty, 1, true);
		}
	}

	private void Awake() {
		// When the combat scene is entered without an InGameData from earlier scenes, one is
		// created here and IsStartedFromCombatScene is set.
		if (InGameData.Instance == null) {
			IsStartedFromCombatScene = true;
			var go = new GameObject("InGameData");
			go.AddComponent<InGameData>();
		}

		EventController.ClearAll(true);
		
		StopLogingIn();

		Resources.UnloadUnusedAssets();
			
		Application.targetFrameRate = 60;
		// A second Global destroys its whole root object and returns, so none of the components
		// below are added twice. The steps above this check still run for it.
		if (Instance != null && Instance != this) {
			Destroy(transform.root.gameObject);
			return;
		}
		Instance = this;

		SoundController.Init();
		SoundController.Instance.SuspendEffects = true;

		// Controllers are added as components on this object. Later code reaches them through
		// their Instance properties, such as ItemBuffController.Instance.Init below.
		gameObject.AddComponent<ObjectPool>();
		gameObject.AddComponent<EventController>();
		gameObject.AddComponent<CombatSceneLogic>();
		gameObject.AddComponent<ComboController>();
		gameObject.AddComponent<SkillsController>();
		gameObject.AddComponent<FxController>();
		gameObject.AddComponent<TimeWarpContoller>();
		gameObject.AddComponent<MotionEffectController>();
		gameObject.AddComponent<DestructibleObjectsController>();
		gameObject.AddComponent<GameModeController>();
		gameObject.AddComponent<BoosterController>();
		gameObject.AddComponent<MaterialController>();
		gameObject.AddComponent<CriticalDeathController>();
		gameObject.AddComponent<DropController>();
		gameObject.AddComponent<UnitMaterialUtility>();
		gameObject.AddComponent<ItemBuffController>();

		// WarmingController is added only when a WarmingConfigProfile is assigned.
		if(WarmingConfigProfile != null) {
			var wController = gameObject.AddComponent<WarmingController>();
			wController.Init(WarmingConfigProfile);
		}

		Analytics.CreateIfNotExists();
		InGameData.InitLocalization();
		ItemBuffController.Instance.Init();
		AchievementController.Init();

		if (SurvivalController.Instance != null) {
			SurvivalController.Instance.Reset();
		}

		var hitReactionProfile = Resources.Load<HitReactionMapProfile>("DesignData/AnimationConfig/HitReactionMapProfile");
		HitReactionMap = new HitReactionMapProfileDictionary (hitReactionProfile);

		// Picks the character profile from the equipped Character item, falling back to Monk when
		// none is equipped. The path is built as "DesignData/Character/" + name +
		// "CharacterProfile". A name with no matching asset leaves _characterProfile null, and
		// CreateCharacter then returns null.
		CustomizationShopItem equippedItem = EquipItems.GetEquippedItem(ItemType.Character);
		var equippedCharacter = equippedItem == null ? "Monk" : equippedItem.Name; 
		_characterProfile = Resources.Load<CharacterProfile>("DesignData/Character/" + equippedCharacter + "CharacterProfile");

		// Only loads the scenario asset here; StartCurrentLevel applies it later from Start.
		LoadLevel();
	}

	private void StopLogingIn()
	{
		if (SocialNetworkManager.FacebookController.IsLoggingIn)
			SocialNetworkManager.FacebookController.Logout(null);

		if (SocialNetworkManager.GooglePlayController.IsLoggingIn)
			SocialNetworkManager.GooglePlayController.Logout(null);
	}

	/// <summary>
	/// TouchController and KeyboardController are always added. AutoController is added on every
	/// server type except Production.
	/// </summary>
	private void InitInputControllers() {
		_inputControllers.Add(gameObject.AddComponent<TouchController>());
		_inputControllers.Add(gameObject.AddComponent<KeyboardController>());

		if (BuildSettings.AppVersionProfile.Profile.ServerType != ServerController.ServerType.Production) {
			_inputControllers.Add(gameObject.AddComponent<AutoController>());
		}
	}

	private void InitCharacter() {
		// The character placed in the scene only supplies the spawn position. RecreateCharacter
		// destroys every MainCharacter, and CreateCharacter then reads Pos from this reference.
		// This still works because Unity's Destroy takes effect only at the end of the frame.
		Character = FindObjectOfType<MainCharacter>();
		RecreateCharacter();
	}

	public void AddInputListener(IInputListener inputListener) {
		foreach (var inputController in _inputControllers) {
			inputController.AddInputListener(inputListener);
		}
	}

	public void RemoveInputListener(IInputListener inputListener) {
		foreach (var inputController in _inputControllers) {
			inputController.RemoveInputListener(inputListener);
		}
	}

	/// <summary>
	/// Each frame, only the boss-field flag and the blood spawner are updated from here.
	/// </summary>
	private void Update() {
		UpdateEnemiesInBossFightFieldFlag();
		FXBloodSpawner.StaticUpdate();
	}

	public void OnCharacterKilled() {
		StartCoroutine (OnCharacterKilledCoroutine());
	}

	private IEnumerator OnCharacterKilledCoroutine() {
		// Deaths before prewarming has finished are ignored, including any during the hidden
		// prewarming fight.
		if (!IsScriptsPrewarmed) {
			yield break;
		}

		if (CurrentBoss != null) {
			CurrentBoss.SubBossContoller.StopBossFight();
		}

		// Keeps the hit-range setting from before the death so each resurrection branch can
		// restore it.
		var prevHideHitRange = HideHitRange;
		HideHitRange = true;
		EnemySpawner.Instance.Pause = true;
		CombatSceneGuiMap.Instance.OnCharacterKilled();

		// The death fade and the CharacterDeathLight material event play for 1.3 seconds, then the
		// CharacterDeath event plays for 3.0 seconds before any resurrection is tried.
		// WaitForSeconds uses scaled time.
		CombatCamera.Instance.FadeIn(0, CharacterDeathFadeAlpha, CharacterDeathFadeDuration, LevelBackgroundProfile.Layer.LayerType.WingsOfThePoenix);
		MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.CharacterDeathLight, this);
		yield return new WaitForSeconds(1.3f);
		MaterialController.Instance.StopEvent(this);
		MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.CharacterDeath, this);

		yield return new WaitForSeconds(3.0f);

		// Resurrection sources are tried in order, and only the first that applies is used: the
		// zombie costume buff, then the Buddha statue accessory while its ResurrectionUsed flag is
		// false, then the resurrection booster, then the survival dialog. If none applies, the
		// death ends in game over.
		var zombie = KaiCostumeZombieItemBuff.Instance;
		if (zombie != null && zombie.CanResurrect) {
			// This branch moves the character to AssPos, passes addScore false so the zombie
			// profile's score multiplier is applied afterwards, and plays no resurrection effects.
			Character.Pos = Character.AssPos;
			ResurrectCharacter(false, zombie.Profile.ResurrectionProfile, zombie.Profile.ResurrectionHealth, false);
			HideHitRange = prevHideHitRange;
		}
		else if (GirlAccessoryBuddhaStatueItemBuff.Instance != null && !GirlAccessoryBuddhaStatueItemBuff.Instance.ResurrectionUsed) {
			ResurrectCharacter(true, PhoenixResurrectionProfile, Character.MaxHealth, true);

			Character.GetComponent<ModelCustomizer>().RestoreHat();
			ItemBuffController.Instance.RestoreHat();

			HideHitRange = prevHideHitRange;
			GirlAccessoryBuddhaStatueItemBuff.Instance.ResurrectionUsed = true;
		}
		else if (ResurrectionBooster.Instance != null && ResurrectionBooster.Instance.ResurrectionType != ResurrectionBoosterProfile.ResurrectionType.None) {
			// Health depends on the booster type and is capped at MaxHealth. With MaxHealth 5,
			// TwoHit gives 2 and ThreeHit gives 3; with MaxHealth 2, ThreeHit gives 2. OneHit
			// gives 1, both full-health types give MaxHealth, and any other type leaves 0.
			var health = 0;
			switch (ResurrectionBooster.Instance.ResurrectionType) {
				case ResurrectionBoosterProfile.ResurrectionType.OneHit:
					health = 1;
					break;
				case ResurrectionBoosterProfile.ResurrectionType.TwoHit:
					health = Mathf.Min(Character.MaxHealth, 2);
					break;
				case ResurrectionBoosterProfile.ResurrectionType.ThreeHit:
					health = Mathf.Min(Character.MaxHealth, 3);
					break;
				case ResurrectionBoosterProfile.ResurrectionType.FullHealth:
				case ResurrectionBoosterProfile.ResurrectionType.FullHealthTwice:
					health = Character.MaxHealth;
					break;
			}

			ResurrectionBooster.Instance.OnResurrected();
			ResurrectCharacter(true, PhoenixResurrectionProfile, health, true);

			HideHitRange = prevHideHitRange;
		}
		else if (IsSurvival) {

			// The callback runs when the dialog closes. True resurrects at full health with the
			// phoenix profile, and false finishes the death. When no dialog is returned, the
			// coroutine simply ends.
			var resurrectionDialog = CombatSceneGuiMap.Instance.ShowResurrectionDialog();

			if (resurrectionDialog == null) {
				yield break;
			}

			resurrectionDialog.Init(isResurrected =>
			{
				CombatSceneGuiMap.Instance.HideResurrectionDialog();

				if (isResurrected) {
					Analytics.LogScreen("Combat Scene");
					ResurrectCharacter(false, PhoenixResurrectionProfile, Character.MaxHealth, true);
					HideHitRange = prevHideHitRange;
				}
				else {
					FinishKillingCharacter();
				}
			});

		}
		else {
			FinishKillingCharacter();
		}
	}

	/// <summary>
	/// Revives the character and clears the threats around it. The spawner resumes, living enemies
	/// return to Idle with reset hit timers and an instant-hit lock, and projectiles not on the
	/// character team are destroyed. Scoring, the camera, effects and time warps are reset, and the
	/// death fade and material events are undone.
	/// </summary>
	private void ResurrectCharacter(bool addScore, ResurrectionProfile resurrectionProfile, int health, bool playEffects) {
		EnemySpawner.Instance.Pause = false;

		Character.Resurrect(health);

		// Loops over a copy of the set, so changes to the set made while destroying projectiles do
		// not affect this loop.
		foreach (IInteractiveObject interactiveObject in AllInteractiveObjects.ToList()) {
			var enemy = interactiveObject as Enemy;
			if (enemy != null && !enemy.IsDead) {
				enemy.CurrentState = Unit.UnitState.Idle;
				enemy.ResetHitTimers();
				enemy.StartInstantHitLocker();

			}

			var projectile = interactiveObject as Projectile;
			if (projectile != null && projectile.Team != Unit.Team.Character && !projectile.IsDead) {
				projectile.CallDestroy();
			}
		}

		// CheckLevelCompleteAfterBuff runs in both cases. With no after-resurrection buff, it
		// checks the objectives on its very first step.
		if (resurrectionProfile.AfterResurrectionBuff != null) {
			var buff = resurrectionProfile.AfterResurrectionBuff.CreateBuff(Character.gameObject, null, true);
			StartCoroutine(CheckLevelCompleteAfterBuff(buff));
		} else {
			StartCoroutine(CheckLevelCompleteAfterBuff(null));
		}


		Scoring.Instance.Reset(false);

		CombatCamera.Instance.CurrentMode = CombatCamera.CameraMode.Combat;

		FxController.Instance.Reset();
		TimeWarpContoller.Instance.Reset(false);

		CombatSceneGuiMap.Instance.OnCharacterResurrected();

		CombatCamera.Instance.FadeOut(0, LevelBackgroundProfile.Layer.LayerType.WingsOfThePoenix);
		MaterialController.Instance.StopEvent(this);
		MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.None, this);

		if (playEffects) {
			Character.FxEventMap.OnEvent(FxEventMapProfile.FxEvent.Resurrection);
		}

		// With addScore false, the profile's ScoreMultiplier is applied two frames later instead.
		if (!addScore) {
			StartCoroutine(AfterResurrectionScoreSetter(resurrectionProfile));
		}
	}

	/// <summary>
	/// Waits two frames after the Scoring.Instance.Reset(false) made during resurrection. It then
	/// sets the multiplier if it is still 1, and adds to it otherwise.
	/// </summary>
	private IEnumerator AfterResurrectionScoreSetter(ResurrectionProfile resurrectionProfile)
	{
		yield return null;
		yield return null;

		if (Scoring.Instance.ScoreMultiplier == 1) {
			Scoring.Instance.SetScoreMultiplier(resurrectionProfile.ScoreMultiplier, false);
		} else {
			Scoring.Instance.AddScoreMultiplier(resurrectionProfile.ScoreMultiplier, false);
		}
	}

	/// <summary>
	/// Waits frame by frame while buff is not equal to null, then completes the level if the
	/// objectives are met.
	/// </summary>
	private IEnumerator CheckLevelCompleteAfterBuff(AbstractBuff buff)
	{
		while (buff != null) {
			yield return null;
		}

		if (IsLevelObjectivesComplete) {
			CompleteLevel();
		}
	}

	private void FinishKillingCharacter()
	{
		StartCoroutine(FinishKillingCharacterCoroutine(false));
	}

	/// <summary>
	/// _isGameOverAllowed is set here and checked at the end. RestartLevel clears it, so a restart
	/// during the time-warp wait keeps OnGameOver from running.
	/// </summary>
	private IEnumerator FinishKillingCharacterCoroutine(bool instantRestart)
	{
		_isGameOverAllowed = true;

		if (SurvivalController.Instance != null) {
			LiveController.OnCombatEnded();
			SurvivalController.Instance.OnCharacterKilled();

		}

		Character.RemoveAllWeapons();

		AchievementController.Instance.OnLevelLosed();
		AchievementController.Instance.OnCharacterKilled();

		// A life is lost only outside survival; survival reports to SurvivalController above
		// instead.
		if(LiveController.Instance != null && !IsSurvival)
			LiveController.Instance.OnLiveLost();

		if (TimedMode.Instance != null) {
			TimedMode.Instance.OnCharacterKilled();
		}

		// Unless instantRestart is set, waits until every time warp has ended before saving
		// rewards and showing game over.
		while (!instantRestart && TimeWarpContoller.Instance.CurrentTimeWarps.Count != 0) {
			yield return null;
		}

		// Survival runs keep their drops on death. Within this class, other rewards are saved in
		// CompleteLevelCoroutine.
		if (SurvivalController.Instance != null) {
			DropController.Instance.SaveRewards();
		}

		if(_isGameOverAllowed)
			OnGameOver();
	}

	/// <summary>
	/// Raises the game-over flag and notifies the global listeners before saving progress and
	/// showing the fail dialog.
	/// </summary>
	private void OnGameOver() {
		IsGameOver = true;

		foreach (var globalEventsListener in _globalEventsListeners) {
			globalEventsListener.OnGameOver();
		}

		Analytics.LogEvent("Game state", "Lost level", CurrentLevel.name);

		SoundController.Instance.PlaySound (SoundControllerProfile.SoundType.Gui, (int) SoundControllerProfile.GuiSounds.LostLevel);

		if (InGameData.Instance != null) {
			InGameData.Instance.SaveProgress();
		}

		SpecialOfferController.Instance.OnDeathEvent();
		CombatSceneGuiMap.Instance.ShowFailDialog();
	}

	/// <summary>
	/// Resets the running scene in place without reloading it. Pass prewarming true from the
	/// prewarming coroutine; that restart does not count as a quest play.
	/// </summary>
	public void RestartLevel(bool prewarming = false) {
		int score;
		IsReplayingLevel = InGameData.Instance != null && InGameData.Instance.Progress.GetProgress(InGameData.Instance.CurrentLevelName, out score);

		HideHitRange = false;
		IsBossFight = false;
		UpdateCombatCameraMode();
		_killedHostiles = 0;

		if (SurvivalController.Instance != null) {
			SurvivalController.Instance.Reset();
		}

		SkillsController.Instance.Reset(1);
		DestructibleObjectsController.Instance.Reset();
		CombatSceneGuiMap.Instance.Reset();
		
		// Interactive objects are removed before the character is recreated, so RecreateCharacter
		// and the spawner reset start from emptied object sets.
		RemoveAllInteractiveObjects();
		
		RecreateCharacter();

		TweenerStateManager.Instance.OnRestartLevel();

		CombatCamera.Instance.OnRestartLevel();

		// The analytics action is chosen before IsGameOver and IsLevelComplete are cleared. A loss
		// takes precedence over a win, and if neither flag is set the restart came from pause.
		string logAction = "Pause -> Restart level";
		if (IsGameOver) {
			logAction = "Lost -> Restart level";
		}
		else if (IsLevelComplete) {
			logAction = "Won -> Restart level";
		}
		Analytics.LogEvent("Game state", logAction, CurrentLevel.name);

		IsGameOver = false;
		IsLevelComplete = false;

		// Listeners receive OnLevelRestart only after both flags are cleared.
		foreach (var globalEventsListener in _globalEventsListeners) {
			globalEventsListener.OnLevelRestart();
		}

		EnemySpawner.Instance.Reset();
		FxController.Instance.Reset();
		MaterialController.Instance.StopEvent(this);
		MaterialController.Instance.StartEvent(CommonMaterialPropertiesMap.EventTypeMap.EventType.None, this);

	    MaterialController.Instance.Reset();
		if (GameTuturialController.Instance != null) {
			GameTuturialController.Instance.Reset();
		}
		
		GameModeController.Instance.Reset();

		UpdateEnemyCounter();

	    // Sets maximum health again after the game-mode reset, passing the level's CharacterHealth
	    // through EventController.ProcessMaxHealth.
	    Character.MaxHealth = EventController.ProcessMaxHealth(MaxCharacterHealth);
	    Character.ResetHealth();

		TimeWarpContoller.Instance.EnemySpeedFactor = EnemySpawner.Instance.CurrentLevelScenario != null
				? EnemySpawner.Instance.CurrentLevelScenario.EnemySpeedFactor : 1f;

		// Clearing this makes a FinishKillingCharacterCoroutine that is still waiting on time
		// warps skip OnGameOver. A victory sequence in progress is stopped below, and its guard
		// flags and input lock are cleared.
		_isGameOverAllowed = false;

		StopCoroutine("FinishKillingCharacterCoroutine");
		StopCoroutine("CompleteLevelCoroutine");
		if (_completeLevelCoroutine != null) {
			StopCoroutine(_completeLevelCoroutine);
			_completeLevelCoroutine = null;
			LevelCompleting = false;
			IsCompleteLevelCalled = false;
			LockInput = false;
		}

		var cCamera = FindObjectOfType<CombatCamera>();
		if (cCamera != null) {
			cCamera.CreateEffects();
		}

		TimeWarpContoller.Instance.Reset(true);
		Scoring.Instance.Reset(true);
		AchievementController.Instance.OnLevelStarted();
		
		// During the prewarming restart IsScriptsPrewarmed is still false, so that restart plays
		// no music or start sound.
		if (IsScriptsPrewarmed) {
			SoundController.Instance.SetMusic(CurrentLevel.Music, true);
			SoundController.Instance.PlaySound (SoundControllerProfile.SoundType.Gui, (int) SoundControllerProfile.GuiSounds.LevelStart);
		}
		
		MaterialController.Instance.StopEvent(this);
		ComboController.Instance.ResetComboSequence ();

		CombatCamera.Instance.FadeOut(0f, LevelBackgroundProfile.Layer.LayerType.WingsOfThePoenix);
		FXBloodSpawner.ResetParticles();
		DropController.Instance.Reset();

		// Pools and effects are trimmed, then a full garbage collection and an asset unload run,
		// so every restart pays this cost.
		ObjectPool.Trim();
		FxController.Instance.Trim();

		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		// The resurrection count and ad state are reset for each attempt.
		ResurrectionCount = 0;
		IsAdForResurrectionWatched = false;
		
		if (!prewarming) {
			if (IsSurvival) 
			{
				QuestSystem.IncProgress(QuestType.PlaySurvive, string.Empty, 1, true);
			}
			else 
			{
				QuestSystem.IncProgress(QuestType.PlayCampaign, string.Empty, 1, true);
			}
		}

		LevelStartTime = Time.time;
	}

	/// <summary>
	/// Old characters are destroyed and a new one created first. The GUI, critical-death,
	/// item-buff, booster and skill controllers are then reset against the new character.
	/// </summary>
	private void RecreateCharacter() {
		RemoveCharacter();

		Character = CreateCharacter();

		CombatSceneGuiMap.Instance.GetSceneData();
		CombatSceneGuiMap.Instance.UpdateHitRange();

		CriticalDeathController.Instance.OnCharacterCreated();
		ItemBuffController.Instance.Reset();

		BoosterController.Instance.Reset();
		
		SkillsController.Instance.Reset(1);
	}

	/// <summary>
	/// Spawns the profile prefab at the previous character's position and records that position as
	/// StartCharacterPosition. Returns null when there is no profile or instantiation fails. The
	/// new object gets a Scoring component, a MainCharacter if the prefab lacks one, the profile
	/// and input registration.
	/// </summary>
	private MainCharacter CreateCharacter() {
		if(_characterProfile == null) {
			return null;
		}

		var position = Character.Pos;
		var cGo = Instantiate(_characterProfile.Prefab, position, Quaternion.identity);
		if (cGo == null) {
			return null;
		}

		GameObjectUtility.SetRendererLayerRecursive(cGo, LayerMask.NameToLayer("Dynamics"));

		StartCharacterPosition = position;

		cGo.AddComponent<Scoring>();
		var character = cGo.GetComponent<MainCharacter>() ?? cGo.AddComponent<MainCharacter>();
		character.InitProfile(_characterProfile);
		AddInputListener(character);

		// Random.Range(0, 1000) excludes 1000, so the 500 even results face Left and the 500 odd
		// ones face Right, an even split.
		var side = Random.Range(0, 1000) % 2 == 0 ? UnitBase.Side.Left : UnitBase.Side.Right;
		character.RotateToSide(side);

		return character;
	}

	/// <summary>
	/// Objects in the scene that implement IInteractiveObject are first merged into the set, so
	/// those never registered are removed too, and IAutoDestroyedObject components are destroyed as
	/// well. Hit hints are destroyed before the set is cleared. Pooled objects go back to
	/// ObjectPool and the rest are destroyed.
	/// </summary>
	public void RemoveAllInteractiveObjects() {
		var mbs = (MonoBehaviour[]) FindObjectsOfType(typeof (MonoBehaviour));
		AllInteractiveObjects.UnionWith(mbs.OfType<IInteractiveObject>());

		var toDestroyGameObjects = AllInteractiveObjects.OfType<MonoBehaviour>().Union(mbs.Where(mb => mb is IAutoDestroyedObject)).ToList();
		foreach (var interactiveObject in AllInteractiveObjects) {
			interactiveObject.DestroyEnemyHitHints();
		}
		AllInteractiveObjects.Clear();

		for (int i = 0; i < toDestroyGameObjects.Count; i++) {
			var go = toDestroyGameObjects[i].gameObject;

			if (ObjectPool.IsPoolObject(go)) {
				ObjectPool.FreeObject(go);
			}
			else {
				Destroy(go);
			}
		}

		// Shooters are copied, the set is cleared, and each shooter is freed to the pool.
		// ProjectileThrowers is only cleared here.
		var shooters = Shooters.ToList();
		Shooters.Clear();
		for (int i = 0; i < shooters.Count; i++) {
			ObjectPool.FreeObject(shooters[i].gameObject);
		}

		ProjectileThrowers.Clear();
	}

	/// <summary>
	/// Destroys every MainCharacter in the scene, first removing its buffs and its
	/// interactive-object and input listener registrations.
	/// </summary>
	private void RemoveCharacter() {
		var oldCharacters = FindObjectsOfType<MainCharacter>().ToList();
		for (int i = 0; i < oldCharacters.Count; i++) {
			oldCharacters[i].RemoveAllBuffs();
			InteractiveObjectListener.RemoveInteractiveObjectListener(oldCharacters[i]);
			RemoveInputListener(oldCharacters[i]);
			Destroy(oldCharacters[i].gameObject);
		}
	}

	private readonly List<IGlobalEventsListener> _globalEventsListeners = new List<IGlobalEventsListener>();

	/// <summary>
	/// Adding the same listener twice keeps a single entry, so each event reaches it once.
	/// </summary>
	public void AddGlobalEventListener(IGlobalEventsListener listener) {
		if (_globalEventsListeners.Contains(listener))
			return;

		_globalEventsListeners.Add(listener);
	}

	public void RemoveGlobalEventListener(IGlobalEventsListener listener) {
		_globalEventsListeners.Remove(listener);
	}

	/// <summary>
	/// Pause, boss-field checks, objective checks and resurrection all iterate these sets of live
	/// objects.
	/// </summary>
	public System.Collections.Generic.HashSet<IInteractiveObject> AllInteractiveObjects = new System.Collections.Generic.HashSet<IInteractiveObject>();
	public System.Collections.Generic.HashSet<Enemy> ProjectileThrowers = new System.Collections.Generic.HashSet<Enemy>();
	public System.Collections.Generic.HashSet<Shooter> Shooters = new System.Collections.Generic.HashSet<Shooter>();

	private LevelScenario _gameLevelScenario;
	/// <summary>
	/// Loads the scenario asset at "DesignData/Levels/" plus CurrentLevelName. It stays null
	/// without InGameData or a matching asset, and StartCurrentLevel then skips InitLevel.
	/// </summary>
	private void LoadLevel() {
		_gameLevelScenario = null;
		if (InGameData.Instance == null) {
			return;
		}
		var levelName = InGameData.Instance.CurrentLevelName;
		var levelPath = string.Format("DesignData/Levels/{0}", levelName);
		_gameLevelScenario = Resources.Load<LevelScenario>(levelPath);
	}

	/// <summary>
	/// Replaces any existing EnemySpawner with a new component before applying the loaded scenario.
	/// </summary>
	private void StartCurrentLevel() {
		if(InGameData.Instance != null) {
			InGameData.Instance.IsLastLevelHasBeenComplete = false;
		}
		var enemySpawner = gameObject.GetComponent<EnemySpawner>();
		if (enemySpawner != null) {
			Destroy(enemySpawner);
		}

		gameObject.AddComponent<EnemySpawner>();

		IsLevelComplete = false;

		AchievementController.Instance.OnLevelStarted();

		if (_gameLevelScenario != null) {
			// LiveController.OnCombatStarted is called only for non-survival levels without a
			// tutorial.
			if (_gameLevelScenario.Tutorial == null && !_gameLevelScenario.IsSurvival) {
				LiveController.OnCombatStarted();
			}

			InitLevel(_gameLevelScenario);
		}
	}

	/// <summary>
	/// Applies a copy of the scenario asset. Instantiate appends "(Clone)" to the name, so the
	/// original name is restored for CurrentLevel.name, which analytics use.
	/// </summary>
	private void InitLevel(LevelScenario levelScenario) {
		if(levelScenario == null) {
			return;
		}

		var levelName = levelScenario.name;
		levelScenario = Instantiate(levelScenario);
		(levelScenario).name = levelName;

		// Without an EnemySpawner the method stops before CurrentLevel is set.
		var es = GetComponent<EnemySpawner>();
		if(es == null) {
			return;
		}
		CurrentLevel = levelScenario;
		
		// Destructible-object spawning gets a runtime PropsSpawnProfile built from the level's
		// DestrObj fields.
		var profile = ScriptableObject.CreateInstance<PropsSpawnProfile>();
		profile.MaxCharacterDistance = CurrentLevel.DestrObjMaxCharacterDistance;
		profile.MinCharacterDistance = CurrentLevel.DestrObjMinCharacterDistance;
		profile.NextObjectTimer = CurrentLevel.DestrObjNextObjectTimer;
		profile.Prefabs = CurrentLevel.DestructibleObjectsPrefabs;
		profile.StartCount = CurrentLevel.StartDestructibleObjects;
		DestructibleObjectsController.Instance.SetProfile(profile);

		// Survival levels add the SurvivalController that objective checks, the enemy counter and
		// death handling look for.
		if (CurrentLevel.IsSurvival) {
			gameObject.AddComponent<SurvivalController>();
		}

		GameModeController.Instance.SetGameMode(levelScenario.GameMode, true);
		TimeWarpContoller.Instance.EnemySpeedFactor = levelScenario.EnemySpeedFactor;

		TimeWarpContoller.Instance.WarpFactor = levelScenario.DefaultWarpFactor;

		es.SetLevel(levelScenario);

		UpdateEnemyCounter();

		// Health is set here for the first start and again by RestartLevel the same way.
		Character.MaxHealth = EventController.ProcessMaxHealth(MaxCharacterHealth);
	    Character.ResetHealth();

	    var c = FindObjectOfType<CombatCamera>();
		if(c != null) {
			c.SetLevel(levelScenario);
		}

		CombatSceneGuiMap.Instance.ShadeUI();

		Analytics.LogEvent("Game state", "Start level", CurrentLevel.name);
	}

	/// <summary>
	/// A boss fight always switches the camera to BossFight. Without one the camera goes to Combat,
	/// unless it is in Custom mode, which is left unchanged.
	/// </summary>
	private void UpdateCombatCameraMode() {
		var combatCamera = CombatCamera.Instance ;
		var cm = IsBossFight ? CombatCamera.CameraMode.BossFight : CombatCamera.CameraMode.Combat;
		if(cm != CombatCamera.CameraMode.Combat || combatCamera.CurrentMode != CombatCamera.CameraMode.Custom ) {
			combatCamera.CurrentMode = cm;
		}
	}

	/// <summary>
	/// Outside boss fights the flag keeps its last value. In a boss fight it is true when any
	/// non-boss enemy, non-character projectile or living projectile thrower lies within half of
	/// BossFightField of the character along x, after subtracting its collider radius. For example,
	/// with field 6, a character at x 1 and an enemy at x 5 with radius 0.5, 4 − 0.5 = 3.5 &gt; 3,
	/// so the enemy is outside.
	/// </summary>
	private void UpdateEnemiesInBossFightFieldFlag() {
		if (!IsBossFight) {
			return;
		}

		var toTestFight = AllInteractiveObjects.Where(x => {
			var enemy = x as Enemy;
			if (enemy != null) {
				return enemy != CurrentBoss;
			}

			var projectile = x as Projectile;
			if (projectile != null) {
				return projectile.Team != Unit.Team.Character;
			}

			return false;
		});

		var halfField = Character.BossFightField / 2f;
		var characterposX = Character.Pos.x;

		IsEnemiesInBossFightField = toTestFight.Any(x => Mathf.Abs(characterposX - x.Pos.x) - x.ColliderRadius <= halfField);

		IsEnemiesInBossFightField |= ProjectileThrowers.Any(x => !x.IsDead && Mathf.Abs(characterposX - x.Pos.x) - x.ColliderRadius <= halfField);
	}

	public void PausePlay() {
		SetPause(!GamePause);
	}

	/// <summary>
	/// Pause reaches the interactive objects, projectile throwers and the character, and quiets the
	/// music. It does not change Time.timeScale.
	/// </summary>
	public void SetPause(bool pause) {
		GamePause = pause;
		SoundController.Instance.QuietMusic = pause;
		foreach (var interactiveObject in AllInteractiveObjects) {
			interactiveObject.SetPause(pause);
		}

		foreach (var enemy in ProjectileThrowers) {
			enemy.SetPause(pause);
		}

		if (Character != null) {
			Character.SetPause(pause);
		}
	}

	/// <summary>
	/// Guards against several CompleteLevel calls starting more than one victory sequence. It is
	/// cleared when the sequence reaches EndLevel or when the level restarts.
	/// </summary>
	private bool LevelCompleting = false;
	private Coroutine _completeLevelCoroutine;
	/// <summary>
	/// Calls made while a sequence is running are ignored. The value passed in is the 3.0 seconds
	/// of unscaled time spent after the win animation starts.
	/// </summary>
	public void CompleteLevel() {
		if (LevelCompleting) {
			return;
		}

		LevelCompleting = true;
		Debug.Log(MethodBase.GetCurrentMethod().Name); 
		_completeLevelCoroutine = StartCoroutine(CompleteLevelCoroutine(3.0f));
	}

	/// <summary>
	/// Ends combat in LiveController, hides the hit range and pauses the spawner. It then waits 1.3
	/// seconds of character delta time, counting only unpaused frames, before saving rewards.
	/// </summary>
	private IEnumerator CompleteLevelCoroutine(float waitTime) {
		Debug.Log(MethodBase.GetCurrentMethod().Name); 
		if (IsCompleteLevelCalled) {
			yield break;
		}

		LiveController.OnCombatEnded();
		
		HideHitRange = true;

		if(GameTuturialController.Instance != null)
			AchievementController.Instance.OnTutorialComplete();

		IsCompleteLevelCalled = true;
		EnemySpawner.Instance.Pause = true;
		Analytics.LogEvent("Game state", "Won level", CurrentLevel.name);

		var animationDelay = 1.3f;
		while (animationDelay > 0) {
			if (!GamePause) {
				animationDelay -= TimeWarpContoller.Instance.CharacterDeltaTime;
			}
			
			yield return null;
		}

		DropController.Instance.SaveRewards();

		// The win animation uses a custom camera FOV and a randomly chosen win_1 or win_2 warming
		// animation. A bow is dropped, and any other weapon is moved to the back.
		CombatCamera.Instance.SetCustomSettings(Character.Profile.WinFovCurve);
		Character.CurrentState = Unit.UnitState.Warming;
		var animType = Random.value > 0.5f ? Unit.WarmingType.win_1 : Unit.WarmingType.win_2;
		Character.SetAnimation(Unit.MainAnimationState.Warming, (int)animType);

		if(Character.CurrentWeapon != null 
			&& Character.CurrentWeapon.Profile is BowProfile) {
			Character.DropWeapon(null, true);
		}
		else {
			Character.MoveCurrentWeaponToBack();
		}

		// Animation changes and input stay locked for waitTime seconds of unscaled time, with
		// paused frames not counted. EndLevel unlocks input.
		var w = waitTime;
		Character.LockAnimationChange = true;
		LockInput = true;
		while (w > 0) {
			if (!GamePause) {
				w -= Time.unscaledDeltaTime;
			}
			yield return null;
		}
		// Both guards and the stored coroutine are cleared before EndLevel runs.
		IsCompleteLevelCalled = false;

		yield return new WaitForEndOfFrame();

		LevelCompleting = false;
		_completeLevelCoroutine = null;
		EndLevel();
	}

	/// <summary>
	/// Records the win. A flawless bonus is given if the character was never hurt, the score and
	/// stars are set, and newly unlocked skills are stored. Progress and quests are then saved,
	/// achievements updated and the level-complete dialog shown.
	/// </summary>
	private void EndLevel() {
		LiveController.OnCombatEnded();
		
		LockInput = false;

		var scenario = EnemySpawner.Instance.CurrentLevelScenario;

		if (!Character.HasBeenHurted) {
			Character.CurrentScoring.OnLevelFlawlessComplete(scenario);
		}

		var inGameData = InGameData.Instance;
		CurrentScore = (int)Character.CurrentScoring.Score;
		// Stars come from the scenario's GetStarsCount for the final score.
		CurrentStarsCount = scenario.GetStarsCount(CurrentScore);
		
		// UnlockedSkills is built before the skills are unlocked, so it holds only completion
		// skills not already opened. For skills A and B with A already opened, it holds just B.
		var openedSkills = InGameData.Instance.Progress.PlayerProgress.OpenedSkills;
		UnlockedSkills = new List<SkillProfile>(
			scenario.CompleteLevelSkills.Where(s => !openedSkills.Contains(s.name))
		);

		var prevScore = inGameData.GetCurrentLevelScore();

		foreach (var skill in scenario.CompleteLevelSkills) {
			inGameData.UnlockSkill(skill.name);
		}


		// Progress is written when the new score beats the saved one or is zero. With 100 saved, a
		// new 150 is written, 80 is not, and 0 is.
		if (prevScore < CurrentScore || CurrentScore == 0) {
			inGameData.SetCurrentLevelProgress(CurrentScore);
			
			// The global score is published only for levels with LevelIndex above 0, and only when
			// the current player is an InternalPlayerProfile.
			if (scenario.LevelIndex > 0) {
				var internalPlayerProfile = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer as InternalPlayerProfile;
				var playerProgress = inGameData.Progress.PlayerProgress;

				if (internalPlayerProfile != null) {
					internalPlayerProfile.SaveData();

					SocialNetworkManager.Instance.PublishGlobalScore(playerProgress.Score,
						inGameData.Progress.LastLevelId,
						playerProgress.LivesCount);
				}
			}

			{
				int score;
				var hasPrevProgress = InGameData.Instance != null && InGameData.Instance.Progress.GetProgress(InGameData.Instance.CurrentLevelName, out score);

				var newBooster = AbstractBoosterProfile.LoadAllBoosterProfiles().FirstOrDefault(b => b.OpenedLevel.LevelIndex == CurrentLevel.LevelIndex);

				// IsReplayingLevel was read at scene start or restart. If it now differs from the
				// progress after SetCurrentLevelProgress, the win counts as the first one: the
				// booster whose OpenedLevel matches this level is marked new and a first-win event
				// is logged.
				if (IsReplayingLevel != hasPrevProgress) {
					if (newBooster != null) {
						newBooster.IsNewBooster = true;	
					}

					Analytics.LogEvent("Game state", "Won level first time", CurrentLevel.name);
				}
			}
		}
		
		if (QuestSystem.Instance != null) {
			QuestSystem.SaveProgress();
		}

		DropController.Instance.OnProgressSaving();
		inGameData.SaveProgress();
		TweenerStateManager.Instance.StartTweeners(TweenerStateManager.TweenGroup.Hud);
		CombatSceneGuiMap.Instance.ShowLevelCompeteDialog();

		IsLevelComplete = true;
		inGameData.IsLastLevelHasBeenComplete = true;

		AchievementController.Instance.OnLevelComplete();

		// Outside survival, the win counts toward WinTypeGame under the game mode's name, or an
		// empty name when there is no game mode.
		if (!IsSurvival) {
			if (GameModeController.Instance.CurrentGameMode != null) {
					QuestSystem.IncProgress(QuestType.WinTypeGame, GameModeController.Instance.CurrentGameMode.ModeName, 1, true);
			} else {
					QuestSystem.IncProgress(QuestType.WinTypeGame, string.Empty, 1, true);
			}
		}

	}

	/// <summary>
	/// Does nothing without a character. With a game mode that can check kills, only kills it
	/// accepts are counted, and a game mode that cannot check counts every kill. Without a game
	/// mode, enemies are counted, and so are projectiles unless they are on the character team;
	/// anything else is skipped.
	/// </summary>
	public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject) {
		if (Character == null) {
			return;
		}

		var gameMode = GameModeController.Instance.CurrentGameMode;
		if (gameMode != null) {
			if(gameMode.CanCheckKillForCounter && !gameMode.CheckKillForCounter(interactiveObject)) {
				return;
			}
		}
		else {
			var enemy = interactiveObject as Enemy;
			var projectile = interactiveObject as Projectile;
			var shooter = interactiveObject as Shooter;
			if (enemy == null) {
				if (projectile == null || projectile.Team == Unit.Team.Character) {
					return;
				}
			}
		}

		_killedHostiles++;
		UpdateEnemyCounter();
	}

	public void UpdateEnemyCounter() {
		StartCoroutine(UpdateEnemyCounterCoroutine());
	}

	/// <summary>
	/// Waits one frame, then shows remaining enemies outside survival and kills in survival. For
	/// example, 20 enemies with 5 killed shows 15, while a survival run with 5 kills shows 5.
	/// </summary>
	private IEnumerator UpdateEnemyCounterCoroutine() {
		yield return null;
		CombatSceneGuiMap.Instance.SetCounter(SurvivalController.Instance == null
			? EnemySpawner.Instance.EnemiesFullCount - _killedHostiles
			: _killedHostiles);
	}

	/// <summary>
	/// This class does not use these IInteractiveObjectListener callbacks.
	/// </summary>
	public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject) {
	}

	public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject) {
	}

	public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject) {
	}

	/// <summary>
	/// Clears all interactive-object listeners, not only this one, and releases the singleton only
	/// when it still points here.
	/// </summary>
	private void OnDestroy() {
		InteractiveObjectListener.Clear();
		FXBloodSpawner.ClearAll();
		CombatSceneGuiMap.Instance.UnshadeUI();

		if (Instance == this) {
			Instance = null;
		}
	}

	///returns to main menu
	public void LoadMainMenu() {
		// Leaving for the Map scene stops and destroys every buff, lifts the pause, clears the
		// game mode and reports the level break.
		LiveController.OnCombatEnded();
		
		foreach (var buff in AbstractBuff.AllBuffs.ToList()) {
			buff.Stop();
			buff.CallDestroy();
		}
		SetPause(false);
		GameModeController.Instance.SetGameMode(null, false);
		AchievementController.Instance.OnBreakLevel();

		// Leaving before the tutorial is complete marks it complete anyway. When progress has been
		// loaded, a "Tutorial" progress entry with score 0 is also saved.
		if (!GameTuturialController.IsTutorialComplete) {
			if (InGameData.Instance.ProgressLoaded) {
				InGameData.Instance.Progress.SetProgress("Tutorial", 0, false);
				InGameData.Instance.SaveProgress();
			}

			GameTuturialController.IsTutorialComplete = true;
		}
		
		string logAction = "Pause -> Map";
		if (IsGameOver) {
			logAction = "Lost -> Map";
		}
		else if (IsLevelComplete) {
			logAction = "Won -> Map";
		}
		Analytics.LogEvent("Game state", logAction, CurrentLevel.name);
		Application.LoadLevel("Map");
	}

	private void OnApplicationQuit() {
		InGameData.DestroyLocalization();
	}

	/// <summary>
	/// Static, so it survives scene loads. Once it is set, Start no longer runs the prewarming
	/// fight, and IsBattleStarted can become true.
	/// </summary>
	public static bool IsScriptsPrewarmed = false;

	/// <summary>
	/// Plays a short hidden fight in the real scene with the GUI canvas disabled, effect sounds
	/// suspended, achievements off and time scale 1. The character touches right, a PrewarmingEnemy
	/// spawns 0.2 units to its left and slide-attacks, and the character touches left, with a few
	/// frames between steps.
	/// </summary>
	private IEnumerator ScriptPrewarmingCoroutine() {
		Debug.Log("---ScriptPrewarmingCoroutine---");
		AchievementController.CallActive = false;
		SoundController.Instance.SuspendEffects = true;
		CombatSceneGuiMap.Instance.Canvas.enabled = false;
		Time.timeScale = 1;
		yield return null;
		yield return null;
		
		Character.OnTouch(UnitBase.Side.Right);
		yield return null;
		yield return null;
		yield return null;
		yield return null;

		var enemy = EnemySpawner.Instance.SpawnEnemy(CommonCombatSceneProfile.PrewarmingEnemy, UnitBase.Side.Left,
		                                             false, Character.Pos - new Vector3(0.2f, 0));

		ObjectPool.ForgetObject(enemy.gameObject);
		
		yield return null;
		
		enemy.SlideAndAttack(Character, true);
		
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		
		Character.OnTouch(UnitBase.Side.Left);
		
		yield return null;
		yield return null;
		yield return null;
		yield return null;

		// Hit hints created on the canvas during the fight are destroyed directly.
		foreach (Transform t in CombatSceneGuiMap.Instance.Canvas.transform) {
			var hitHint = t.GetComponent<EnemyHitHint>();
			if (hitHint != null) {
				ObjectPool.ForgetObject(hitHint.gameObject);
				Destroy(hitHint.gameObject);
			}
		}
		
		yield return null;

		// The restart removes the prewarming objects and resets the level. Only after it are
		// achievements re-enabled, IsScriptsPrewarmed set and effect sounds resumed, and time is
		// then stopped with timeScale 0.
		RestartLevel(prewarming: true);
		AchievementController.CallActive = true;
		Debug.Log("AchievementController.CallActive");
		
		IsScriptsPrewarmed = true;
		SoundController.Instance.SuspendEffects = false;
		Time.timeScale = 0;

		System.GC.Collect();
	}

	[SerializeField]
	[UsedImplicitly]
	private CharacterProfile _characterProfile;
	/// <summary>
	/// Set when a death reaches FinishKillingCharacterCoroutine and cleared by RestartLevel;
	/// OnGameOver runs only while it is set.
	/// </summary>
	private bool _isGameOverAllowed;
	private bool _isAdForResurrectionWatched;

	public CommonCombatSceneProfile CommonCombatSceneProfile;

	public float CharacterDeathFadeDuration;

	public float CharacterDeathFadeAlpha;

	/// <summary>
	/// Set during the victory wait, and cleared by EndLevel and by RestartLevel when it stops a
	/// victory sequence.
	/// </summary>
	public bool LockInput;

	public bool HideHitHints;

	/// <summary>
	/// Set on death and on victory. Resurrection restores the previous value, and RestartLevel
	/// clears it.
	/// </summary>
	public bool HideHitRange;

	/// <summary>
	/// Zeroed by RestartLevel.
	/// </summary>
	public int ResurrectionCount;

	/// <summary>
	/// Used for the Buddha statue, booster and survival-dialog resurrections.
	/// </summary>
	public ResurrectionProfile PhoenixResurrectionProfile;

    /// <summary>
    /// Set in EndLevel from the character's Scoring.
    /// </summary>
    public int CurrentScore;

    public int CurrentStarsCount;

	public float LevelStartTime;

	public UnityEngine.Transform BloodContainer;
	/// <summary>
	/// Built in Awake from the HitReactionMapProfile resource.
	/// </summary>
	public HitReactionMapProfileDictionary HitReactionMap;

	public bool IdleEnemies;

	/// <summary>
	/// Set in Awake when the scene started without an InGameData.
	/// </summary>
	public static bool IsStartedFromCombatScene;

	public static string LastPlayedLevel;
}
