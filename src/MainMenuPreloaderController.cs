/*
 * Loading screen between the menu and combat. Awake picks a tutorial text or a random hint. Start
 * removes the main menu and map when present and begins loading CombatScene in the background.
 * Update feeds the load progress into the bar and closes the screen on any key once Global exists
 * and scripts are prewarmed. The static hint and content choice outlive the instance, so a later
 * preloader repeats them until Start clears them after SetReady. Time is paused while waiting and
 * restored on close, and special offers and ads are suppressed until then.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MasterGame;
using UnityEngine;
using UnityEngine.SceneManagement;

#endregion

public class MainMenuPreloaderController : MonoBehaviour
{
   public List<UILabel>      Texts            = new List<UILabel> ();
   public List<GameObject>   Content          = new List<GameObject>();
   public List<UILabel>      TutorialTexts    = new List<UILabel> ();
   public UILabel            LoadingLabel;
   public UILabel            LoadingPercentLabel;
   public UIProgressBar      PorogressBar;
   public UILabel            TapToStartLabel;
   public UIWidget           LoadingContainer;
   public UIWidget           TutorialMessage;
   public Action             OnPreloaderClosed;
   /// <summary>
   /// Write-only, taking a fraction from 0 to 1; the label truncates it, so 0.956 shows "95%".
   /// </summary>
   public float              Percent
   {
      set
      {
         if (PorogressBar != null) PorogressBar.value = value;
         if (LoadingPercentLabel != null)
         {
            int percentInt = (int) (value*100);
            LoadingPercentLabel.text = string.Format("{0}%", percentInt);
         }
      }
   }
   public static bool       IsClosed  = true;
   private static string    _lastMessage;
   /// <summary>
   /// -1 means no content panel has been remembered.
   /// </summary>
   private static int       _lastEnabledContentId = -1;
   private AsyncOperation   _levelLoader;
   private bool             _isReady;

   private void Awake()
   {
      SpecialOfferController.Instance.IsOnResumeDisplayAllowed = false;
      SpecialOfferController.Instance.IsAdsAllowed = false;
      GUIMouseCursor.Hide = true;
      IsClosed = false;
      Percent = 0;
      if (TapToStartLabel != null) TapToStartLabel.gameObject.SetActive(false);
      bool istutorial = false;
      string textOnButton = string.Empty;
      if (InGameData.Instance != null)
      {
         string levelName = InGameData.Instance.CurrentLevelName;
         // Tries the direct resource path first, then falls back to scanning every LevelScenario
         // under Resources for a matching name.
         var curLevel = Resources.Load<LevelScenario>("DesignData/Levels/"+levelName);
         if (curLevel == null) curLevel = Resources.LoadAll<LevelScenario>(string.Empty).FirstOrDefault(ls => ls.name == levelName);
         if (curLevel != null && !string.IsNullOrEmpty(curLevel.PreloaderTextKey))
         {
            textOnButton = Localization.Get(curLevel.PreloaderTextKey);
         }
         istutorial = curLevel != null && curLevel.Tutorial != null;
      }

      if (istutorial) SetTutorialMessage(textOnButton);
      else SetRandomMessage(textOnButton);
      FatalFight.GUI.ControlsHelpDisplay.Hide();
   }

   private IEnumerator Start()
   {
      bool isMainMenu = MainMenuController.Instance != null;
      if (isMainMenu)
      {
         Destroy(FindObjectOfType<MainMenuController>().gameObject);
         Destroy(FindObjectOfType<Map>().gameObject);
      } else
      {
         // Without a main menu, no scene load starts here and the bar jumps to 90%.
         Percent = 0.9f;
      }

      // Waits one frame so the destroyed menu objects are gone before unused assets are unloaded
      // and garbage is collected.
      yield return null;
      SpecialOfferController.Instance.OnCombatStarted();
      Resources.UnloadUnusedAssets();
      GC.Collect();
      if (isMainMenu)
      {
         _levelLoader = SceneManager.LoadSceneAsync("CombatScene");
         SoundController.Instance.QuietMusic = true;
      }

      // Exits without SetReady and without clearing the remembered hint.
      if (Texts.Count == 0 || Content.Count == 0)
      {
         Debug.LogError("Preloader is broken");
         yield break;
      }

      if (Global.Instance != null)
      {
         Percent = 0.95f;
         // Pauses the game and waits two frames before showing the ready state, then clears the
         // remembered hint so the next preloader picks a fresh one.
         Time.timeScale = 0;
         yield return null;
         yield return null;

         SetReady();
         _lastMessage = null;
         _lastEnabledContentId = -1;
      } else
      {
         Percent = 0f;
      }
   }

   private void OnEnable() {ZentaRia.Utility.Analytics.LogScreen("Main menu preloader");}

   private void Update()
   {
      // Stops following the loader after SetReady so the bar stays at 100%.
      if (!_isReady && _levelLoader != null) Percent = _levelLoader.progress;
      // Closing does not check _isReady; only Global, script prewarming and a key press are
      // required.
      if (Global.Instance != null && Global.IsScriptsPrewarmed && Input.anyKeyDown)
      {
         SpecialOfferController.Instance.IsOnResumeDisplayAllowed = true;
         SpecialOfferController.Instance.IsAdsAllowed = true;
         if (Benchmark.Instance != null) Benchmark.Instance.ResetStats();
         Time.timeScale = 1;
         // The object is destroyed at frame end, so IsClosed and the callback still run this
         // frame.
         Destroy(gameObject);
         IsClosed = true;
         if (OnPreloaderClosed != null) OnPreloaderClosed();
      }
   }

   private void SetRandomMessage(string text)
   {
      var helpMessages = Localization.dictionary.Where(kv => kv.Key.StartsWith("help_")).ToList();
      // A remembered hint takes priority over the level's own preloader text.
      if (!string.IsNullOrEmpty(_lastMessage)) text = _lastMessage;
      if (string.IsNullOrEmpty(text) && helpMessages.Any())
      {
         text = helpMessages[UnityEngine.Random.Range(0, helpMessages.Count)].Key;
         text = Localization.Get(text);
         // Turns literal backslash-n sequences from the localization data into real line breaks.
         text = text.Replace("\\n", Environment.NewLine);
      }
      foreach (UILabel label in Texts) label.text = text;

      // Reuses the remembered panel, or picks one at random; the upper bound of Range is
      // exclusive.
      int choosen = _lastEnabledContentId != -1 ? _lastEnabledContentId : UnityEngine.Random.Range(0, Content.Count);
      for (int i = 0; i < Content.Count; i++)
      {
         NGUITools.SetActive(Content[i], i == choosen);
      }
      _lastMessage = text;
      _lastEnabledContentId = choosen;
   }

   private void SetTutorialMessage(string text)
   {
      if (TutorialMessage == null) return;
      for (int i = 0; i < Content.Count; i++) NGUITools.SetActive(Content[i], false);
      NGUITools.SetActive(TutorialMessage.gameObject, true);
      // One trimmed, non-blank line goes to each tutorial label in order; extra lines or labels
      // are ignored, and a null label stops the filling.
      string[] parts = text.Split(new[]{"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries)
         .Select(x => x.Trim())
         .Where(x => !string.IsNullOrEmpty(x))
         .ToArray();
      for (int i = 0; i < TutorialTexts.Count && i < parts.Count(); i++)
      {
         if (TutorialTexts[i] == null) break;
         if (i >= parts.Count()) break;
         TutorialTexts[i].text = parts[i];
      }
   }

   public void SetReady()
   {
      // Also stops Update from overwriting the bar with loader progress.
      Percent = 1;
      _isReady = true;
      if (LoadingContainer != null)
      {
         UITweener[] tweeners = LoadingContainer.GetComponents<UITweener>();
         foreach (UITweener tweener in tweeners) tweener.PlayForward();
      }
      if (TapToStartLabel != null)
      {
         TapToStartLabel.gameObject.SetActive(true);
         UITweener[] tweeners = TapToStartLabel.GetComponents<UITweener>();
         foreach (UITweener tweener in tweeners) tweener.PlayForward();
      }
   }
}
