/*
 * Tracks a daily stamina pool and a separate extra pool, both kept in the player's progress data,
 * and saves progress and refreshes wallet displays on every change. Once progress has loaded, a
 * coroutine checks once a minute whether the UTC day index has moved past the last refill. When it
 * has, the coroutine resets stamina to the number of boss-level progress entries. ConsumeStamina
 * draws from the daily pool first and touches the extra pool only when the daily one is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rewired;
using UniversalLib;
using ZentaRia.Helpers;
using ZentaRia.Utility;

public class StaminaController : MonoBehaviour
{
    public static StaminaController Instance { get; private set; }

    public int StaminaAmount
    {
        get
        {
            // On Steam builds the getter always returns 111, whatever is stored. A decrement there
            // writes 110, but callers still read 111.
            if (BuildSettings.AppVersionProfile.IsSteam)
                return 111;

            return InGameData.Instance.Progress.PlayerProgress.StaminaAmount;
        }

        private set
        {
            InGameData.Instance.Progress.PlayerProgress.StaminaAmount = value;
            // Each write saves the whole progress at once, so every consumption and refill is
            // persisted as it happens.
            Save();
        }
    }

    public int ExtraStaminaAmount
    {
        get { return InGameData.Instance.Progress.PlayerProgress.ExtraStaminaAmount; }
        private set
        {
            InGameData.Instance.Progress.PlayerProgress.ExtraStaminaAmount = value;
            Save();
        }
    }

    static DateTime LastStaminaUpdateTime
    {
        get { return InGameData.Instance.Progress.PlayerProgress.LastStaminaUpdateTime; }
        set { InGameData.Instance.Progress.PlayerProgress.LastStaminaUpdateTime = value; }
    }

    public static TimeSpan TimeToRestoreStamina
    {
        get { return TimeUtility.TimeToNewDay; }
    }

    public int MaxStaminaAmount
    {
        get
        {
            var progress = InGameData.Instance.Progress.PlayerProgress.Progress;

            // Counts the non-null progress entries flagged as boss levels. For example, three such
            // entries give a maximum of 3; with none, a refill sets stamina to 0.
            return progress.Values.Count(lpd => lpd != null && lpd.IsBossLevel);
        }
    }

    public static void Init(GameObject parent)
    {
        // Reuses a component already on parent before adding one. Later calls do nothing while
        // Instance is set.
        if (Instance == null)
            Instance = parent.GetComponent<StaminaController>() ?? parent.AddComponent<StaminaController>();
    }

    IEnumerator Start()
    {
        // Waits frame by frame because every stamina property dereferences the loaded progress.
        while (!InGameData.Instance.ProgressLoaded)
        {
            yield return null;
        }

        ReloadData();
        StartCoroutine(RefreshCoroutine());
    }

    public void ReloadData()
    {
        WalletCountDisplay.RefreshAll();
    }

    void Save()
    {
        InGameData.Instance.Progress.SaveProgress();
        WalletCountDisplay.RefreshAll();
    }

    IEnumerator RefreshCoroutine()
    {
        while (true)
        {
            DateTime time = TimeUtility.UtcNow;

            int lastUpdateTime = LastStaminaUpdateTime.ToDayIndexUtc();
            // Compares whole UTC day indices, not elapsed hours. A last update on day 100 and a
            // check on day 101 refills even if only minutes have passed. The check runs right away
            // and then every 60 seconds.
            if (time.ToDayIndexUtc() - lastUpdateTime >= 1)
            {
                LastStaminaUpdateTime = time;
                StaminaAmount = MaxStaminaAmount;
                WalletCountDisplay.RefreshAll();
            }

            yield return new WaitForSeconds(60.0f);
        }
    }

    public void ConsumeStamina()
    {
        // When both pools are empty nothing is decremented and no consumable is reported.
        if (StaminaAmount > 0)
        {
            StaminaAmount--;
            ConsumablesController.Consume(ConsumableType.Stamina);
        }
        else if (ExtraStaminaAmount > 0)
        {
            ExtraStaminaAmount--;
            ConsumablesController.Consume(ConsumableType.ExtraStamina);
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;

    }
}
