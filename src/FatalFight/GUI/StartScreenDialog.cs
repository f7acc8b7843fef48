using System;
using System.Collections;
using System.Linq;
using ZentaRia.Utility;
using UnityEngine;

namespace FatalFight.GUI
{
	public class StartScreenDialog : MonoBehaviour, ILoginStateListener
	{
		public UISprite GooglePlayBackground;
		public UISprite FacebookBackground;
		public UISprite GameCenterBackground;
		public GameObject GooglePlayContainer;
		public GameObject GameCenterContainer;
		public GameObject AboutWindowPrefab;
		public GameObject EnabledArenaButton;
		public GameObject DisabledArenaButton;
		public UILabel LanguageLabel;
		public GameObject ExitButton;

		private SocialNetworkBackground _googlePlayBackgroundComponent;
		private SocialNetworkBackground _facebookBackgroundComponent;
		private SocialNetworkBackground _gameCenterBackgroundComponent;

		private void Start()
		{
			UpdateUIData();
			SpecialOfferController.Instance.ShowStartScreenDialog();
		}

		private void UpdateUIData()
		{
			RefreshLanguageLabel();
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			
			if (GooglePlayBackground != null)
			{
				_googlePlayBackgroundComponent = GooglePlayBackground.GetComponent<SocialNetworkBackground>();
			}
			if (FacebookBackground != null)
			{
				_facebookBackgroundComponent = FacebookBackground.GetComponent<SocialNetworkBackground>();
			}
			if (GameCenterBackground != null)
			{
				_gameCenterBackgroundComponent = GameCenterBackground.GetComponent<SocialNetworkBackground>();
			}
			UpdateSocialNetworkButtonsState();
			if (GameCenterContainer != null)
			{
				GameCenterContainer.SetActive(false);
			}
			if (GooglePlayContainer != null)
			{
				GooglePlayContainer.SetActive(false);
			}

#if UNITY_IPHONE
			if (GameCenterContainer != null)
			{
				GameCenterContainer.SetActive(true);
			}
#elif UNITY_ANDROID || UNITY_WP8
			if (GooglePlayContainer != null)
			{
				GooglePlayContainer.SetActive(true);
			}
#endif

			ExitButton.SetActive(BuildSettings.AppVersionProfile.IsSteam);

			EnabledArenaButton.SetActive(SurvivalController.IsArenaOpened);
			DisabledArenaButton.SetActive(!SurvivalController.IsArenaOpened);
			
			ControlsHelpDisplay.ShowActions(new [] { new ControlsAction(RewiredActions.Back, "input_exit") });
		}

		/// <summary>
		///   Обновляет локаль в кнопке переключения языка.
		/// </summary>
		private void RefreshLanguageLabel()
		{
			LanguageLabel.text = Localization.language.Length > 3 ? Localization.language.Remove(3) : Localization.language;
		}

		public void Hide()
		{
			PlayerPrefs.SetString("so_first_start", "1");
			PlayerPrefs.Save();

			if (!GameTuturialController.IsTutorialComplete)
			{
				InGameData.Instance.CurrentLevelName = "Tutorial";
				MainMenuController.Instance.StartLevelLoading();
			}
			// Если диалог закрывается в результате нажатия на кнопку логина - показываем квесты
			else if (QuestAndEvents.QuestSystem.FirstLogin)
			{
				// даем кадр на показ саммари
				InGameData.Instance.StartCoroutine(ShowQuestsDelayed());
			}

			if (MainMenuController.Instance == null)
			{
				return;
			}

			MainMenuController.Instance.HideDialog(false);
			SocialNetworkManager.Instance.RemoveLoginStateListener(this);
		}
		
		private IEnumerator ShowQuestsDelayed()
		{
			yield return null;
			if (MapGuiController.Instance != null)
			{
				MapGuiController.Instance.QuestsClick();
			}
		}

		public void OnEnable()
		{
			Analytics.LogScreen("Start screen");
			InGameData.Instance.SyncCompleteAction = s => UpdateUIData();
			
			foreach (UITweener tween in GetComponentsInChildren<UITweener>())
			{
				if (tween.tweenGroup == 3 || tween.tweenGroup == 4)
				{
					tween.PlayForward();
				}
			}
		}

		public void OnDisable()
		{
			InGameData.Instance.SyncCompleteAction = null;
		}

		public void UpdateSocialNetworkButtonsState()
		{
			SocialNetworkManager.Instance.AddLoginStateListener(this);
			SetInitialStates(_googlePlayBackgroundComponent, SocialNetworkManager.GooglePlayController);
			SetInitialStates(_facebookBackgroundComponent, SocialNetworkManager.FacebookController);
			SetInitialStates(_gameCenterBackgroundComponent, SocialNetworkManager.GameCenterController);
		}

		public void GoogleClick()
		{
			SocialNetworkManager.GooglePlayController.Login(res => {});
		}

		public void FacebookClick()
		{
			if (!SocialNetworkManager.FacebookController.IsLoggedIn)
			{
				IPlayerProfile playerProfile = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
				int networkID = playerProfile == null ? 0 : playerProfile.InternalNetworkId;
				SocialNetworkManager.FacebookController.Login(cbParams => {});
			}
			else
			{
				SocialNetworkManager.FacebookController.Logout(cbParams => {});
			}
		}

		public void GameCenterClick()
		{
			Debug.Log(">>> GameCenterClick");
			ISocialNetwork gameCenterController = SocialNetworkManager.GameCenterController;
			if (gameCenterController.IsLoggingIn)
			{
				Debug.Log(">>> GameCenterClick IsLoggingIn");
				return;
			}

			if (gameCenterController.IsLoggedIn)
			{
				Debug.Log(">>> GameCenterClick ShowLeaderBoardUI");
				gameCenterController.ShowLeaderBoardUI();
			}
			else
			{
				Debug.Log(">>> GameCenterClick login");
				gameCenterController.Login(
					res =>
						{
							SocialNetworkManager.StoreGameCenterLoginState();
						});
			}
		}

		public void OnNetworkStateChanged(SocialNetworkManager.NetworkType networkType, SocialNetworkManager.NetworkState networkState)
		{
			UpdateStates(networkType, networkState);
		}

		private void UpdateStates(SocialNetworkManager.NetworkType networkType, SocialNetworkManager.NetworkState networkState)
		{
			SocialNetworkManager socialNetworkManager = SocialNetworkManager.Instance;
			if (socialNetworkManager == null)
			{
				return;
			}

			if (_googlePlayBackgroundComponent != null && networkType == SocialNetworkManager.NetworkType.GooglePlay)
			{
				_googlePlayBackgroundComponent.State = networkState;
			}

			if (_facebookBackgroundComponent != null && networkType == SocialNetworkManager.NetworkType.Facebook)
			{
				_facebookBackgroundComponent.State = networkState;
			}

			if (_gameCenterBackgroundComponent != null && networkType == SocialNetworkManager.NetworkType.GameCenter)
			{
				_gameCenterBackgroundComponent.State = networkState;
			}
		}

		private void SetInitialStates(SocialNetworkBackground bg, ISocialNetwork controller)
		{
			if ((bg == null) || (controller == null))
			{
				return;
			}

			if (controller.IsLoggedIn)
			{
				bg.State = SocialNetworkManager.NetworkState.LoggedIn;
			}
			else if (controller.IsLoggingIn)
			{
				bg.State = SocialNetworkManager.NetworkState.LoggingIn;
			}
			else
			{
				bg.State = SocialNetworkManager.NetworkState.LoggedOut;
			}
		}

		public void AboutButtonClick()
		{
			StartCoroutine(AboutCoroutine());
		}
		
		private IEnumerator AboutCoroutine()
		{
			MainMenuController.Instance.LockEscape = true;
			foreach (UITweener tween in GetComponentsInChildren<UITweener>())
			{
				if (tween.tweenGroup == 3 || tween.tweenGroup == 4)
				{
					tween.PlayReverse();
				}
			}

			yield return new WaitForSeconds(0.5f);
			MainMenuController.Instance.ShowDialog(AboutWindowPrefab, MainMenuController.MainMenuState.MainMenu, true);
			yield return new WaitForSeconds(0.1f);

			MainMenuController.Instance.LockEscape = false;

			MainMenuController.DialogData startScreen = MainMenuController.Instance.Dialogs.First(dd => dd.Prefab == MainMenuController.Instance.StartScreenPrefab);
			NGUITools.SetActive(startScreen.Dialog, false);
		}

		public void ArenaClick()
		{
			if (SurvivalController.IsArenaOpened)
			{
				Hide();
				MainMenuController.Instance.ShowArenaDialog(true);
			}
			else
			{
				DialogUtility.ShowPopup("arena_closed_popup", null, null, PopupController.PopupType.None, false);
			}
		}

		public void LanguageClick()
		{
			int index = Array.IndexOf(Localization.knownLanguages, Localization.language);
			string[] enumNames = Enum.GetNames(typeof (SystemLanguage));
			
			do
			{
				index++;
				if (index >= Localization.knownLanguages.Length)
				{
					index = 0;
				}
			}
			while (!enumNames.Contains(Localization.knownLanguages[index]));
			
			Localization.language = Localization.knownLanguages[index];

			PlayerPrefs.SetString("CustomLanguage", Localization.language);
			PlayerPrefs.SetString("Language", Localization.language);

			InGameData.InitLocalization();

			RefreshLanguageLabel();
		}

		public void ExitClick()
		{
			MainMenuController.Instance.ShowQuitDialog();
		}

		public void OptionsClick()
		{
			MainMenuController.Instance.ShowOptionsDialog();
		}
	}
}
