/*
 * Drives the map screen's GUI. When it is enabled, it shows or hides the quest, new-items and
 * remove-ads indicators from reward, ad and stored flags. Once saved progress has loaded, it
 * writes the star total into a label. Most click handlers forward to MainMenuController.Instance
 * to open a dialog or shop. The rest edit progress, lives, quest timers and tutorial flags
 * directly, then save or restart the affected system. A static Instance points at the live
 * component from Awake until that same component's OnDestroy.
 */
using System;
using System.Collections;
using GameAssets;
using JetBrains.Annotations;
using QuestAndEvents;
using ZentaRia.Utility;
using UniversalLib;
using UnityEngine;

namespace FatalFight.GUI
{
    public class MapGuiController : MonoBehaviour
    {
        public UILabel StarsCount;
        public GameObject QuestNotify;
        public GameObject NewItemsNotification;
        public GameObject RemoveAdsButton;
        /// <summary>
        /// Assigned in Awake and cleared in OnDestroy only when it still refers to this component,
        /// so destroying an older copy never wipes a newer copy's assignment.
        /// </summary>
        public static MapGuiController Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            // Allows on-resume special offers for the rest of the session once the map exists;
            // SpecialOfferController.Instance is dereferenced without a check, so it must already
            // exist when the map loads.
            SpecialOfferController.Instance.IsOnResumeAllowedInSession = true;
        }

        private void OnEnable()
        {
            Analytics.LogScreen("Map gui");

            // The quest badge shows when either the daily quest system or the weekly reward system
            // has a reward waiting.
            QuestNotify.SetActive(QuestSystem.RewardAvailable || WeeklyRewardSystem.RewardAvailable);
            // The remove-ads button stays hidden once ads are disabled, and it is hidden on iPhone
            // builds regardless.
            RemoveAdsButton.SetActive(!AdController.IsAdsDisabled && Application.platform != RuntimePlatform.IPhonePlayer);
            // Reads the encrypted NewItemsReceived flag, passing false as the second argument.
            NewItemsNotification.SetActive(EncryptedPlayerPrefs.GetObject("NewItemsReceived", false));

            // Refreshes the controls hint every time the map becomes active, offering horizontal
            // scrolling and back.
            ControlsHelpDisplay.ShowActions(
                new ControlsAction(RewiredActions.GamepadScrollHorizontal, "input_scroll"),
                new ControlsAction(RewiredActions.Back, "input_back")
            );
        }

        /// <summary>
        /// Runs as a coroutine that yields one frame at a time until progress is loaded, so the
        /// star total is never read from progress that is not there yet; the label is optional and
        /// skipped when unassigned.
        /// </summary>
        private IEnumerator Start()
        {
            while (!InGameData.Instance.ProgressLoaded)
            {
                yield return null;
            }

            if (StarsCount != null)
            {
                StarsCount.text = PlayerProgressUtils.StarsCount.ToString();
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Puts the clicked button back into its normal state before the skill selector opens; like
        /// the other guarded handlers, it does nothing when no main menu exists.
        /// </summary>
        public void SkillsClick(UIButton button)
        {
            if (MainMenuController.Instance == null) return;

            button.SetState(UIButtonColor.State.Normal, true);
            MainMenuController.Instance.ShowSkillSelector();
        }

        public void ExitClick()
        {
            if (MainMenuController.Instance == null) return;

            MainMenuController.Instance.HideDialog(true, null, null);
        }

        public void GiftsClick()
        {
            if (MainMenuController.Instance == null) return;

            MainMenuController.Instance.ShowInvitedFriendsDialog();
        }

        /// <summary>
        /// Opens the shop on the aura tab only when both controllers exist and the player does not
        /// already have infinite lives.
        /// </summary>
        public void MedalClick()
        {
            if (MainMenuController.Instance == null
                || LiveController.Instance == null
                || LiveController.Instance.HasInfinityLives)
            {
                return;
            }

            MainMenuController.Instance.ShowMainShop(ItemType.Aura);
        }

        /// <summary>
        /// This handler and the forwarding handlers after it dereference
        /// MainMenuController.Instance without a check, so a main menu must exist when they are
        /// called.
        /// </summary>
        public void ResetProgress()
        {
            MainMenuController.Instance.ResetProgress();
        }

        public void OpenAll()
        {
            MainMenuController.Instance.OpenAllLevels();
        }

        public void OpenEpisode()
        {
            MainMenuController.Instance.OpenEpisode();
        }

        public void OpenNextLevel()
        {
            MainMenuController.Instance.OpenNextLevel(true);
        }

        public void SwitchLanguage()
        {
            // Flips between two languages: Russian becomes English, and any other current
            // language, English included, becomes Russian; the font is reloaded after the switch.
            Localization.language = Localization.language == "Russian" ? "English" : "Russian";
            InGameData.ReloadFont();
        }

        public void OpenAllSkills()
        {
            MainMenuController.Instance.OpenAllSkills();
        }

        public void ResetSkills()
        {
            MainMenuController.Instance.ResetSkills();
        }

        public void ResetRatePopup()
        {
            MainMenuController.Instance.ResetRatePopup();
        }

        /// <summary>
        /// Starts from reset progress and then calls OpenNextLevel ten times, so ten level openings
        /// are applied on top of fresh progress.
        /// </summary>
        public void OpenFirstGate()
        {
            ResetProgress();
            for (int i = 0; i < 10; ++i)
            {
                OpenNextLevel();
            }
        }

        /// <summary>
        /// Zeroes lives in both the lives controller and the saved progress record, also clearing
        /// infinite lives and extra amulets, then saves; the controller receives zero counts, the
        /// current UTC time and false.
        /// </summary>
        public void ZeroHealth()
        {
            LiveController.Instance.SetLivesData(0, TimeUtility.UtcNow, 0, false);
            InGameData.Instance.Progress.PlayerProgress.LivesCount = 0;
            InGameData.Instance.Progress.PlayerProgress.InfinityLives = false;
            InGameData.Instance.Progress.PlayerProgress.ExtraAmulets = 0;
            InGameData.Instance.SaveProgress();
        }

        /// <summary>
        /// Closes UIDebugControls if present, empties the selected skills list, then starts the
        /// heavenly_swords tutorial on the skill selector; the object returned by ShowSkillSelector
        /// must carry a SkillSelectorDialogController.
        /// </summary>
        public void ShowSkillTutorial()
        {
            if (UIDebugControls.Instance != null)
                UIDebugControls.Instance.Close();

            InGameData.Instance.Progress.PlayerProgress.SelectedSkillsModifiable = new System.Collections.Generic.List<string>();
            var dialog = MainMenuController.Instance.ShowSkillSelector().GetComponent<SkillSelectorDialogController>();
            dialog.StartTutorial("heavenly_swords");
        }

        /// <summary>
        /// Same route as ShowSkillTutorial, but it keeps the current skill selection and only
        /// highlights heavenly_swords and the additional slots.
        /// </summary>
        public void ShowSkillSlotHighlight()
        {
            if (UIDebugControls.Instance != null)
                UIDebugControls.Instance.Close();

            var dialog = MainMenuController.Instance.ShowSkillSelector().GetComponent<SkillSelectorDialogController>();
            dialog.HighlightNewSkill("heavenly_swords");
            dialog.HighlightAditionalSkillSlots();
        }

        public void ResetTutorial()
        {
            GameTuturialController.IsTutorialComplete = false;
        }

        public void AddLives()
        {
            // Adds five extra lives only after progress has loaded and the lives controller
            // exists; otherwise it returns without effect.
            if (InGameData.Instance == null || !InGameData.Instance.ProgressLoaded || LiveController.Instance == null) return;

            LiveController.Instance.AddExtraLives(5);
        }

        public void ShareClick()
        {
            // Posts with a null first argument and an empty callback, so whatever result comes
            // back is ignored.
            SocialNetworkManager.FacebookController.PostToWall(null, (c) => { });
        }

        public void ConsumeProducts()
        {
            if (BillingController.Instance == null) return;

            Debug.LogError("Not implemented");
        }

        public void ShowFPS()
        {
            FPSCounter.IsFPSEnabed = !FPSCounter.IsFPSEnabed;
        }

        public void OpenCustomizeShop()
        {
            MainMenuController.Instance.ShowCustomizeShop();
        }

        /// <summary>
        /// Opens the arena dialog when the arena is open; otherwise it shows the arena_closed_popup
        /// popup instead.
        /// </summary>
        public void ArenaClick()
        {
            if (SurvivalController.IsArenaOpened)
            {
                MainMenuController.Instance.ShowArenaDialog(false);
            }
            else
            {
                DialogUtility.ShowPopup("arena_closed_popup");
            }
        }

        public void QuestsClick()
        {
            MainMenuController.Instance.ShowQuestDialog();
        }

        public void GoldClick()
        {
            MainMenuController.Instance.ShowMainShop(ItemType.Gold);
        }

        public void SilverClick()
        {
            MainMenuController.Instance.ShowMainShop(ItemType.Silver);
        }

        /// <summary>
        /// The button argument is ignored; this opens the special-offer dialog for the pack the
        /// offer controller last opened.
        /// </summary>
        public void StaminaClick(UIButton button)
        {
            MainMenuController.Instance.ShowSpecialOfferDialog(SpecialOfferController.Instance.LastOpenedPack);
        }

        public void DeleteQuestTime()
        {
            EncryptedPlayerPrefs.DeleteKey("getQuestTime");
        }

        /// <summary>
        /// For each difficulty that currently has a quest, adds 100 to that quest's condition
        /// progress; missing difficulties are skipped, so the indexer never throws. QuestsInc10 and
        /// QuestsInc1 repeat this with 10 and 1.
        /// </summary>
        public void QuestsInc100()
        {
            if (QuestSystem.AvailableQuests.ContainsKey(QuestDifficulty.Easy))
            {
                QuestSystem.IncProgress(QuestSystem.AvailableQuests[QuestDifficulty.Easy].Condition, 100, true);
            }

            if (QuestSystem.AvailableQuests.ContainsKey(QuestDifficulty.Medium))
            {
                QuestSystem.IncProgress(QuestSystem.AvailableQuests[QuestDifficulty.Medium].Condition, 100, true);
            }

            if (QuestSystem.AvailableQuests.ContainsKey(QuestDifficulty.Hard))
            {
                QuestSystem.IncProgress(QuestSystem.AvailableQuests[QuestDifficulty.Hard].Condition, 100, true);
            }
        }

        public void QuestsInc10()
        {
            if (QuestSystem.AvailableQuests.ContainsKey(QuestDifficulty.Easy))
            {
                QuestSystem.IncProgress(QuestSystem.AvailableQuests[QuestDifficulty.Easy].Condition, 10, true);
            }

            if (QuestSystem.AvailableQuests.ContainsKey(QuestDifficulty.Medium))
            {
                QuestSystem.IncProgress(QuestSystem.AvailableQuests[QuestDifficulty.Medium].Condition, 10, true);
            }

            if (QuestSystem.AvailableQuests.ContainsKey(QuestDifficulty.Hard))
            {
                QuestSystem.IncProgress(QuestSystem.AvailableQuests[QuestDifficulty.Hard].Condition, 10, true);
            }
        }

        public void QuestsInc1()
        {
            if (QuestSystem.AvailableQuests.ContainsKey(QuestDifficulty.Easy))
            {
                QuestSystem.IncProgress(QuestSystem.AvailableQuests[QuestDifficulty.Easy].Condition, 1, true);
            }

            if (QuestSystem.AvailableQuests.ContainsKey(QuestDifficulty.Medium))
            {
                QuestSystem.IncProgress(QuestSystem.AvailableQuests[QuestDifficulty.Medium].Condition, 1, true);
            }

            if (QuestSystem.AvailableQuests.ContainsKey(QuestDifficulty.Hard))
            {
                QuestSystem.IncProgress(QuestSystem.AvailableQuests[QuestDifficulty.Hard].Condition, 1, true);
            }
        }

        /// <summary>
        /// Moves the stored quest time one hour into the past, so a stored 12:00 becomes 11:00 and
        /// anything measured from it sees an extra hour elapsed.
        /// </summary>
        public void QuestForwardOneHour()
        {
            var questTime = EncryptedPlayerPrefs.GetObject<DateTime>("getQuestTime").AddHours(-1);
            EncryptedPlayerPrefs.SetObject("getQuestTime", questTime);
        }

        /// <summary>
        /// Shifts both the quest time and the week start one day earlier, then restarts the weekly
        /// reward system so it runs again against the shifted times.
        /// </summary>
        public void IncDayWeeklyReward()
        {
            var questTime = EncryptedPlayerPrefs.GetObject<DateTime>("getQuestTime").AddDays(-1);
            EncryptedPlayerPrefs.SetObject("getQuestTime", questTime);

            var weekTime = EncryptedPlayerPrefs.GetObject<DateTime>("startWeekTime").AddDays(-1);
            EncryptedPlayerPrefs.SetObject("startWeekTime", weekTime);

            WeeklyRewardSystem.Instance.Start();
        }

        /// <summary>
        /// Same as IncDayWeeklyReward, but shifts both stored times by one hour instead of one day.
        /// </summary>
        public void IncHourWeeklyReward()
        {
            var questTime = EncryptedPlayerPrefs.GetObject<DateTime>("getQuestTime").AddHours(-1);
            EncryptedPlayerPrefs.SetObject("getQuestTime", questTime);

            var weekTime = EncryptedPlayerPrefs.GetObject<DateTime>("startWeekTime").AddHours(-1);
            EncryptedPlayerPrefs.SetObject("startWeekTime", weekTime);

            WeeklyRewardSystem.Instance.Start();
        }

        /// <summary>
        /// Replaces progress with an empty record and saves it locally, without going through
        /// MainMenuController as ResetProgress does.
        /// </summary>
        public void ResetProgressLocal()
        {
            InGameData.Instance.Progress.CreateEmptyProgress();
            InGameData.Instance.SaveProgress();
        }

        void BuyGold()
        {
            BillingController.Instance.Purchase(IngameCurrencyPurchase.G_29900);
        }

        void BuySilver()
        {
            BillingController.Instance.Purchase(IngameCurrencyPurchase.S_10000);
        }

        [UsedImplicitly]
        public void RemoveAds()
        {
            MainMenuController.Instance.ShowRemoveAdsPopup();
        }

        /// <summary>
        /// Closes UIDebugControls first when present, then asks the main menu for the item
        /// tutorial.
        /// </summary>
        public void ShowItemTutorial()
        {
            if (UIDebugControls.Instance != null)
                UIDebugControls.Instance.Close();

            MainMenuController.Instance.ShowItemTutorial();
        }

        public void LeaveFeedback()
        {
            MainMenuController.Instance.ShowDoYouLikeGameDialog();
        }
    }
}
