/*
 * Modal popup with one or two buttons showing localized text, or the raw key when no entry exists.
 * Init has to be called to set the text and layout, and it can start a countdown that blocks Yes.
 * The UI invokes Yes and No; each closes the popup once through CallDestroy, raises its event,
 * then resets the handlers so they fire at most once.
 */
#region

using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

#endregion

public class PopupController : MonoBehaviour
{
   public UILabel TextLabel;
   public GameObject TwoButtonsContainer;
   public GameObject OneButtonContainer;
   public UILabel[] OkLabels;
   public UISprite[] OkSprites;
   public enum PopupType
   {
      None,
      Info,
      Warning,
      Error
   }

   private bool _twoButtons;
   private bool _isDestroyed;
   private float _okButtonDelay;

   public void Init(string textKey, PopupType type, bool twoButtons, int okButtonDelay)
   {
      GUIMouseCursor.Hide = false;
      // Without a label, the layout and countdown are skipped, though the cursor is already shown.
      if (TextLabel == null) return;
      _twoButtons = twoButtons;
      TextLabel.text = Localization.Exists(textKey) ? Localization.Get(textKey) : textKey;
      if (TwoButtonsContainer != null) NGUITools.SetActive(TwoButtonsContainer, twoButtons);
      if (OneButtonContainer != null) NGUITools.SetActive(OneButtonContainer, !twoButtons);
      transform.localPosition = MathUtil.WithZ(transform.localPosition, -500);
      _okButtonDelay = okButtonDelay;
      if (_okButtonDelay > 0) StartCoroutine(OkButtonDelayCoroutine());
      ZentaRia.Utility.Analytics.LogScreen("Popup " + textKey);
   }

   private IEnumerator OkButtonDelayCoroutine()
   {
      // The extra 0.49 makes rounding start at the full count: a delay of 3 becomes 3.49, which
      // shows "3" and counts down to "0" in the last half second.
      _okButtonDelay += 0.49f;
      // Countdown labels replace the OK sprites until the delay ends.
      foreach (var label in OkLabels) label.gameObject.SetActive(true);
      foreach (var label in OkSprites) label.gameObject.SetActive(false);

      while (_okButtonDelay > 0)
      {
         foreach (var label in OkLabels) label.text = Mathf.RoundToInt(_okButtonDelay).ToString();
         yield return null;
         _okButtonDelay -= Time.deltaTime;
      }
      foreach (var label in OkLabels) label.gameObject.SetActive(false);
      foreach (var label in OkSprites) label.gameObject.SetActive(true);
   }

   /// <summary>
   /// Starting with an empty handler means invoking the event never hits null.
   /// </summary>
   public event Action YesClick = () => {};

   public event Action NoClick = () => {};

   [UsedImplicitly]
   private void Yes()
   {
      // Yes is ignored while the countdown runs; No has no such check.
      if (_okButtonDelay > 0) return;
      CallDestroy();
      YesClick();
      YesClick = () => {};
   }

   [UsedImplicitly]
   private void No()
   {
      CallDestroy();
      NoClick();
      NoClick = () => {};
   }

   private void OnDestroy()
   {
      // Marks the popup as destroyed so a later CallDestroy does nothing.
      if (_isDestroyed) return;
      _isDestroyed = true;

   }

   private void CallDestroy()
   {
      if (_isDestroyed) return;
      _isDestroyed = true;
      // Goes through the menu's dialog handling when a menu exists; otherwise it destroys the
      // object directly.
      if (MainMenuController.Instance != null) MainMenuController.Instance.HideDialog(false, null, gameObject);
      else Destroy(gameObject);
   }
}
