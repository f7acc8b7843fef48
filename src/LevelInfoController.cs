/*
 * Fills a level start dialog from its LevelInfo when the dialog starts. Saved progress chooses
 * between the completed and the not-yet-completed label sets. The game mode drives the time limit,
 * the medal material, the mode name and whether skills can be used. Start finds the
 * MainMenuController, and the play and close buttons and the skill icon lookup all go through it.
 * The active skills grid is rebuilt from the player's selected skills and then sorted so selected
 * icons follow their selection order. LevelProgress has to be set before Start runs, because it is
 * read only while the dialog is being filled.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#endregion

public class LevelInfoController : MonoBehaviour
{
   public LevelInfo          LevelInfo;
   public List<UISprite>     LevelProgressSprites = new List<UISprite>();
   public UnityEngine.Color  YesBonusColor        = UnityEngine.Color.green;
   public UnityEngine.Color  NoBonusColor         = UnityEngine.Color.red;
   private MainMenuController _mainMenuController;
   private int                _levelProgress;
   /// <summary>
   /// Write-only; InitLevelInfo shows this many progress sprites from the start of the list, so a
   /// value of 2 shows sprites 0 and 1 and hides the rest.
   /// </summary>
   public int LevelProgress
   {
      set { _levelProgress = value; }
   }

   public  UILabel          LevelNameLabel;
   public  UIGrid           HiScoreGrid;
   public  GameObject       PlayerInfoPrefab;
   public  UIGrid           ActiveSkillsGrid;
   public  GameObject       ActiveSkillPrefab;
   public  GameObject       EmptySlotHighlightPrefab;
   public UILabel           EnemyCounterLabel;
   public UILabel           TimeLabel;
   public UILabel           RewardLabel;
   public UILabel           CompleteScoreLabel;
   public UILabel           CompleteEnemyCounterLabel;
   public UILabel           CompleteTimeLabel;
   public GameObject        LastLevelInfoContainer;
   public GameObject        CompletedLevelInfoContainer;
   public UILabel           LevelModeLabel;
   public MeshRenderer      MedalModel;
   public UIAtlas           Atlas;
   public Material          GrayscaleMaterial;
   public Material          NormalMaterial;
   /// <summary>
   /// A level with no game mode counts as allowing skills.
   /// </summary>
   private bool IsSkillsAllowed
   {
      get { return LevelInfo.GameMode == null || LevelInfo.GameMode.IsSkillsAllowed; }
   }

   private void Start()
   {
      _mainMenuController = FindObjectOfType<MainMenuController>();
      if (_mainMenuController == null)
      {
         // Removes only this component, not its game object; the return skips all label filling.
         Destroy(this);
         return;
      }
      InitLevelInfo();
      InitHiScoreGrid();
      FatalFight.GUI.ControlsHelpDisplay.ShowActions(new FatalFight.GUI.ControlsAction(RewiredActions.GamepadScrollVertical, "input_scroll"), new FatalFight.GUI.ControlsAction(RewiredActions.Back, "input_back"));
   }

   private void OnEnable() {ZentaRia.Utility.Analytics.LogScreen("Level start dialog");}

   private void Update()
   {
   }

   /// <summary>
   /// Hides this dialog first, then opens the booster selector and hands it the same LevelInfo.
   /// </summary>
   public void OnPlayButtonPressed()
   {
      _mainMenuController.HideDialog();
      GameObject selector = _mainMenuController.ShowBoosterSelector();
      selector.GetComponent<UIBoosterSelectionDialog>().Init(LevelInfo);
   }

   public void OnInternalScoresButtonPressed() {}

   public void OnFacebookScoreButtonPressed() {}

   public void OnGameServiceButtonPressed() {}

   public void OnCloseButtonPressed()
   {
      // _mainMenuController stays null until Start has found one.
      if (_mainMenuController == null) return;
      _mainMenuController.HideDialog();
   }

   private void InitLevelInfo()
   {
      // With no LevelInfo, every label and the skills grid keep their prefab state.
      if (LevelInfo == null) return;
      Leaderboard.Instance.LevelIndex = LevelInfo.LevelIndex;
      int levelResult;
      // GetProgress tells whether the level has a stored result; levelResult is shown only as the
      // completed score.
      bool isLevelComplete = InGameData.Instance.Progress.GetProgress(LevelInfo.LevelName, out levelResult);
      NGUITools.SetActive(CompletedLevelInfoContainer, isLevelComplete);
      NGUITools.SetActive(LastLevelInfoContainer, !isLevelComplete);
      for (int i = 0; i < LevelProgressSprites.Count; i++)
      {
         LevelProgressSprites[i].gameObject.SetActive( i < _levelProgress);
      }

      if (isLevelComplete && CompleteScoreLabel != null) CompleteScoreLabel.text = levelResult.ToString();
      // The enemy counter and time label each come in a completed and a not-yet-completed variant,
      // picked by the same flag.
      UILabel enemyCounter = isLevelComplete ? CompleteEnemyCounterLabel : EnemyCounterLabel;
      if (enemyCounter != null) enemyCounter.text = LevelInfo.EnemiesCount.ToString();
      UILabel timeLabel = isLevelComplete ? CompleteTimeLabel : TimeLabel;
      if (timeLabel != null)
      {
         // Only a timed-mode profile carries a limit; any other mode, or no mode, shows "-".
         var timedModeProfile = LevelInfo.GameMode as TimedModeProfile;
         if (timedModeProfile == null)
         {
            timeLabel.text = "-";
         }
         else
         {
            // Fractions are truncated and seconds are not zero-padded: a limit of 125.7 gives 125,
            // then 2 minutes and 5 seconds, shown as "2:5".
            int seconds = (int) timedModeProfile.TimeLimit;
            int minutes = seconds / 60;
            int sec = seconds % 60;
            timeLabel.text = string.Format("{0:D1}:{1:D1}", minutes, sec);
         }
      }

      if (RewardLabel != null)
      {
         // "Yes" means the level opens at least one skill.
         if (LevelInfo.OpenedSkills.Count > 0)
         {
            RewardLabel.text = Localization.Get("yes");
            RewardLabel.color = YesBonusColor;

         }
         else
         {
            RewardLabel.text = Localization.Get("no");
            RewardLabel.color = NoBonusColor;
         }
      }

      if (MedalModel != null)
      {
         // Only logs; the material assignments below still run.
         if (LevelSelector.Profile.UnknownMedalMaterial == null || LevelSelector.Profile.MobMedalMaterial == null)
            Debug.LogError("Profile is broken", this);
         // A mode without its own medal material gets the unknown medal, no mode at all gets the
         // mob medal, and otherwise the mode's material is used.
         if (LevelInfo == null || (LevelInfo.GameMode != null && LevelInfo.GameMode.MedalMaterial == null))
         {
            MedalModel.GetComponent<Renderer>().sharedMaterial = LevelSelector.Profile.UnknownMedalMaterial;
         } else if (LevelInfo.GameMode == null)
         {
            MedalModel.GetComponent<Renderer>().sharedMaterial = LevelSelector.Profile.MobMedalMaterial;
         } else
         {
            MedalModel.GetComponent<Renderer>().sharedMaterial = LevelInfo.GameMode.MedalMaterial;
         }
      }

      if (LevelModeLabel != null)
      {
         // No game mode is labelled as mob mode, matching the mob medal chosen above.
         if (LevelInfo.GameMode == null)
         {
            LevelModeLabel.text = Localization.Get("mob");
         } else
         {
            // ObjectivesType values without a case leave the label text unchanged.
            switch (LevelInfo.GameMode.ObjectivesType)
            {
               case LevelObjectives.GameMode.MobMode:
                  LevelModeLabel.text = Localization.Get("mob");
                  break;
               case LevelObjectives.GameMode.BossMode:
                  LevelModeLabel.text = Localization.Get("boss");
                  break;
               case LevelObjectives.GameMode.DefenderMode:
                  LevelModeLabel.text = Localization.Get("defender");
                  break;
               case LevelObjectives.GameMode.ThunderstormMode:
                  LevelModeLabel.text = Localization.Get("thunder");
                  break;
               case LevelObjectives.GameMode.WeaponMode:
                  LevelModeLabel.text = Localization.Get("weapon");
                  break;
               case LevelObjectives.GameMode.TimedMode:
                  LevelModeLabel.text = Localization.Get("timed");
                  break;
               case LevelObjectives.GameMode.Tutorial:
                  LevelModeLabel.text = Localization.Get("tutorial_mode_name");
                  break;
            }
         }
      }

      if (LevelNameLabel != null)
      {
         // Uses the LevelInfo object's name, not a display field.
         LevelNameLabel.text = FormatLevelName(LevelInfo.name);
      }

      if (ActiveSkillsGrid != null && Atlas != null)
      {
         var childList = ActiveSkillsGrid.GetChildList();
         var progress = InGameData.Instance.Progress.PlayerProgress;
         var selectedSkillIconSprites = new List<Sprite>();
         // Icons are collected only when skills are allowed; names missing from SkillMap are
         // skipped, so this list can be shorter than the selection.
         if (progress != null && progress.SelectedSkillsModifiable != null && IsSkillsAllowed)
         {
            foreach (var skillName in progress.SelectedSkillsModifiable)
            {
               if (_mainMenuController.SkillMap.ContainsKey(skillName))
               selectedSkillIconSprites.Add(_mainMenuController.SkillMap[skillName].IconSprite);
            }
         }
         // Keeps only as many existing children as there are free slots. For example, with 4
         // slots, 1 icon and 5 children, children 3 and 4 are destroyed and children 0–2 remain as
         // empty slots. If the icons outnumber the slots, the start index is negative and nothing
         // is destroyed.
         if (progress != null)
            for (int i = progress.SkillSlots - selectedSkillIconSprites.Count; i < childList.Count && i >= 0; ++i) NGUITools.Destroy(childList[i].gameObject);

         var selectedSkills = progress != null ? progress.SelectedSkillsModifiable : null;
         // True when the player has opened at least one skill that is not currently selected.
         bool anyIsOpenedAndNotSelected = progress != null && progress.OpenedSkills.Any(x => !selectedSkills.Contains(x));
         if (IsSkillsAllowed && anyIsOpenedAndNotSelected)
         {
            // Marks each remaining empty slot with a highlight, over the same index range kept by
            // the loop above.
            for (int i = 0;  i < progress.SkillSlots - selectedSkillIconSprites.Count && i < childList.Count;  ++i) NGUITools.AddChild(childList[i].gameObject, EmptySlotHighlightPrefab);
         }
         foreach (Sprite icon in selectedSkillIconSprites)
         {
            // Each selected icon becomes a new grid child after the empty slots.
            GameObject newSkill = NGUITools.AddChild(ActiveSkillsGrid.gameObject, ActiveSkillPrefab);
            var iconHolder = newSkill.GetComponent<UI2DSprite>();
            iconHolder.sprite2D = icon;
         }
         foreach (var child in ActiveSkillsGrid.GetChildList())
         {
            // Each grid child is expected to have a child named "Lock"; it is shown only when
            // skills are not allowed.
            NGUITools.SetActive(child.transform.FindChild("Lock").gameObject, !IsSkillsAllowed);
         }
         
         // Children whose icon is in the selection sort by its index there; children without a
         // sprite holder or with an unlisted icon get 100 and go after them. For example, indices
         // 0 and 2 give -2, so the first one comes first.
         ActiveSkillsGrid.onCustomSort = (t1, t2) =>
                                         {
                                            int t1Index = -1;
                                            int t2Index = -1;

                                            var t1Sprite = t1.GetComponent<UI2DSprite>();
                                            var t2Sprite = t2.GetComponent<UI2DSprite>();
                                            if (t1Sprite != null) t1Index = selectedSkillIconSprites.IndexOf(t1Sprite.sprite2D);
                                            if (t2Sprite != null) t2Index = selectedSkillIconSprites.IndexOf(t2Sprite.sprite2D);

                                            return (t1Index == -1 ? 100 : t1Index) - (t2Index == -1 ? 100 : t2Index);
                                         };
         ActiveSkillsGrid.sorting = UIGrid.Sorting.Custom;
         ActiveSkillsGrid.Reposition();
      }

      // Grays out every icon holder when skills are disallowed and restores the normal material
      // otherwise.
      foreach (var child in ActiveSkillsGrid.GetChildList())
      {
         var iconHolder = child.GetComponent<UI2DSprite>();
         if (iconHolder != null) iconHolder.material = IsSkillsAllowed ? NormalMaterial : GrayscaleMaterial;
      }
   }

   /// <summary>
   /// Turns episode-style names into a localized level number. For example, "ep2_level_3" splits
   /// into "2" and "3", and (2-1)*10+3 gives 13. Names with fewer than two pieces are localized if
   /// a key exists; two pieces that are not both integers return the raw name.
   /// </summary>
   private string FormatLevelName(string rawName)
   {
      var splitFormat = rawName.Split(new[] {"ep", "_level_", " ", "(", ")"}, StringSplitOptions.RemoveEmptyEntries);
      if (splitFormat.Length < 2) return Localization.Exists(rawName) ? Localization.Get(rawName) : rawName;
      int part0;
      int part1;
      bool parsed0 = int.TryParse(splitFormat[0], out part0);
      bool parsed1 = int.TryParse(splitFormat[1], out part1);
      if (!parsed0 || !parsed1) return rawName;
      return Localization.Get("level_start_level") + " " + ((((part0 - 1) * 10) + part1));
   }

   private void InitHiScoreGrid()
   {
   }

   /// <summary>
   /// Does nothing when skills are not allowed.
   /// </summary>
   public void OpenSkillsWindow()
   {
      if (IsSkillsAllowed) MainMenuController.Instance.ShowSkillSelector();
   }
}
