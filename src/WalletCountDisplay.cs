/*
 * Shows one resource amount on this object's UILabel, chosen by Type. Every display registers in a
 * static list so RefreshAll can update them together. Start waits until the stamina controller and
 * loaded progress exist, then polls every half second and also refreshes on the server's
 * currency-changed event. OnDestroy removes the display from both the list and the event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Показывает информацию о ресурсах
/// </summary>
public class WalletCountDisplay: MonoBehaviour
{
    public enum WalletType
    {
        Stamina,
        Silver,
        Gold,
        Glory,
        ExtraStamina,
        Stars,
    }

    /// <summary>
    /// Shared by all displays; entries are added in Awake and removed in OnDestroy.
    /// </summary>
    static List<WalletCountDisplay> Instances = new List<WalletCountDisplay>();

    public WalletType Type;
    public UIWidget HideIfZeroWidget;

    UILabel _label;

    void Awake()
    {
        Instances.Add(this);
    }

    IEnumerator Start()
    {
        _label = GetComponent<UILabel>();
        // Polls once per frame until all required data is available.
        while (StaminaController.Instance == null || InGameData.Instance == null || !InGameData.Instance.ProgressLoaded)
        {
            yield return null;
        }
        StartCoroutine(RefreshCoroutine());
        if (ServerController.Instance != null)
        {
            // The event is subscribed only if ServerController exists at this moment.
            ServerController.Instance.OnIngameCurrencyChanged += Refresh;
        }
    }

    IEnumerator RefreshCoroutine()
    {
        while (true)
        {
            Refresh();
            yield return new WaitForSeconds(0.5f);
        }
    }

    public static void RefreshAll()
    {
        // Destroyed components compare equal to null in Unity and are skipped.
        foreach (var wallet in Instances)
        {
            if (wallet != null)
            {
                wallet.Refresh();
            }
        }
    }

    void Refresh()
    {
        // Guards against a call reaching a destroyed component, for example through the event
        // delegate.
        if (this == null)
        {
            return;
        }

        // Before Start has fetched the label or progress has loaded, the else branch hides
        // HideIfZeroWidget.
        if (_label != null && InGameData.Instance != null && InGameData.Instance.ProgressLoaded && InGameData.Instance.Progress != null && InGameData.Instance.Progress.PlayerProgress != null)
        {
            if (Type == WalletType.Stamina && StaminaController.Instance != null)
            {
                _label.text = StaminaController.Instance.StaminaAmount.ToString();
            }
            else if (Type == WalletType.Gold)
            {
                _label.text = InGameData.Instance.Progress.PlayerProgress.GoldAmount.ToString();
            }
            else if (Type == WalletType.Silver)
            {
                _label.text = InGameData.Instance.Progress.PlayerProgress.SilverAmount.ToString();
            }
            else if (Type == WalletType.Glory)
            {
                _label.text = InGameData.Instance.Progress.PlayerProgress.GloryAmount.ToString();
            }
            else if (Type == WalletType.ExtraStamina)
            {
                _label.text = InGameData.Instance.Progress.PlayerProgress.ExtraStaminaAmount.ToString();
            }
            else if (Type == WalletType.Stars)
            {
                _label.text = PlayerProgressUtils.StarsCount.ToString();
            }
            if (HideIfZeroWidget != null)
            {
                // The test is on the label text, so it also applies to text left unchanged when
                // the Stamina controller is missing.
                HideIfZeroWidget.alpha = _label.text == "0" ? 0 : 1;
            }
        }
        else if (HideIfZeroWidget != null)
        {
            HideIfZeroWidget.alpha = 0f;
        }
    }

    void OnDestroy()
    {
        Instances.Remove(this);
        if (ServerController.Instance != null)
        {
            // Unsubscribing stops the event from calling this display after it is destroyed.
            ServerController.Instance.OnIngameCurrencyChanged -= Refresh;
        }
    }
}
