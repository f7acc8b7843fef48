/*
 * Player lives are kept in saved progress, with a cap of 5 and one life restored every 600
 * seconds. A coroutine started from SetLivesData checks every second whether lives have been
 * earned and updates the countdown. Amulets refill the lives to the cap when they run out, and
 * infinite lives skip losing a life. Any change of count saves progress and raises
 * OnLivesCountChanged. A flag in PlayerPrefs, set when a combat starts and cleared when it ends,
 * lets the next load charge a life for a combat that never finished.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using ZentaRia.Utility;
using MoreLinq;
using UniversalLib;

public class LiveController : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler, so raising it needs no subscriber.
    /// </summary>
    public event Action OnLivesCountChanged = () => { };

    /// <summary>
    /// Raised once by the first Start and then set to null.
    /// </summary>
    public static event Action OnLiveControllerInited = () => { };


    public static LiveController Instance { get; private set; }

    public int MaxLivesCount { get { return 5; } }

    /// <summary>
    /// Seconds until the next life is restored, or 0 at the cap; refreshed every second by the
    /// coroutine.
    /// </summary>
    public float TimeToIncreaseLive { get; private set; }

    private static float RestoreLiveDuration
    {
        get
        {
            return 600f;
        }
    }

    public int Lives
    {
        get
        {
            // Lives live in the progress consumables, so each read or write goes straight to saved
            // progress data.
            return InGameData.Instance.Progress.PlayerProgress.GetConsumable(ConsumableType.Live);
        }
        private set
        {
            InGameData.Instance.Progress.PlayerProgress.SetConsumable(ConsumableType.Live, value);
        }
    }

    public int ExtraAmulets
    {
        get
        {
            return InGameData.Instance.Progress.PlayerProgress.GetConsumable(ConsumableType.Amulet);
        }
        private set
        {
            InGameData.Instance.Progress.PlayerProgress.SetConsumable(ConsumableType.Amulet, value);
        }
    }

    public bool HasInfinityLives
    {
        get { return InGameData.Instance.Progress.PlayerProgress.InfinityLives; }
        private set { InGameData.Instance.Progress.PlayerProgress.InfinityLives = value; }
    }

    public DateTime LastLiveUpdateTime
    {
        get { return InGameData.Instance.Progress.PlayerProgress.LastLiveUpdateTime; }
        private set { InGameData.Instance.Progress.PlayerProgress.LastLiveUpdateTime = value; }
    }

    private bool _isCheckingLiveStarted = false;
    /// <summary>
    /// Tracks the last count reported to listeners, so CheckLives can spot changes made outside
    /// this class; −1 forces the first check to report.
    /// </summary>
    private readonly LinkedList<int> _extraLivesPresenters = new LinkedList<int>();
    private int _oldLives = -1;

    public static void Init(GameObject parent)
    {
        // Keeps an existing instance; otherwise reuses or adds the component on the parent.
        Instance = Instance ?? parent.GetComponent<LiveController>() ?? parent.AddComponent<LiveController>();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Start()
    {
        ReloadData();
        if(OnLiveControllerInited != null)
        {
            OnLiveControllerInited.Invoke();
            OnLiveControllerInited = null;
        }
    }

    private IEnumerator UpdateLiveTime()
    {
        while (true)
        {
            CheckLives();
            if( Lives >= MaxLivesCount)
            {
                TimeToIncreaseLive = 0;
            }
            else
            {
                // Time left is the last update time plus 600 s minus now.
                TimeToIncreaseLive = (float)( LastLiveUpdateTime.AddSeconds(RestoreLiveDuration) - TimeUtility.UtcNow).TotalSeconds;
            }
            yield return new WaitForSeconds(1);
        }
    }

    public void AddExtraLives(int lives)
    {
        if (lives <= 0)
        {
            return;
        }
        if (Lives < 0)
        {
            Lives = 0;
        }
        // Example: 3 lives plus 4 gives min(7, 5) = 5.
        Lives = Math.Min(Lives + lives, MaxLivesCount);

        InvokeOnLivesCountChanged();
    }

    public void UpdateLiveAndAmulet()
    {
        // At zero lives, one amulet refills to the cap and restarts the regen timer, then the
        // notification is rescheduled.
        if (Lives <= 0 && ExtraAmulets > 0)
        {
            Lives = MaxLivesCount;
            ExtraAmulets -= 1;
            LastLiveUpdateTime = TimeUtility.UtcNow;
            UpdateAmuletRestoringNotification();
        }
    }

    public void OnLiveLost()
    {
        if (GameTuturialController.Instance != null)
        {
            return;
        }
        // At the cap the regen timer is idle, so losing a life starts it from now.
        if (Lives >= MaxLivesCount)
        {
            LastLiveUpdateTime = TimeUtility.UtcNow;
        }

        DecreaseLive();
        InvokeOnLivesCountChanged();
    }

    public void ReloadData(bool forceReload = false)
    {
        PlayerProgress playerProgress = InGameData.Instance.Progress.PlayerProgress;

        // Infinite lives are set if either the flag is already set or the listed purchase is
        // owned, and the count is forced to the cap.
        if (playerProgress.InfinityLives || InGameData.Instance.Progress.PlayerProgress.CustomizeationShopItems.PurchasedItems.Contains(IngameCurrencyPurchase.IAP_SuperHero_v356))
        {
            playerProgress.InfinityLives = true; //ставим на случай, если патрон купили.
            playerProgress.LivesCount = MaxLivesCount;
        }

        SetLivesData(playerProgress.LivesCount, LastLiveUpdateTime, playerProgress.ExtraAmulets, playerProgress.InfinityLives, forceReload);
    }

    public void SetLivesData(int lives, DateTime lastLiveUpdateTime, int extraAmulets, bool inifinityLives, bool forceReload = false)
    {
        // Compared before writing, so the event fires only on a real change unless forceReload is
        // set.
        bool hasLivesCountChanged = lives != Lives;

        Lives = lives;
        LastLiveUpdateTime = lastLiveUpdateTime;
        ExtraAmulets = extraAmulets;
        HasInfinityLives = inifinityLives;

        // Runs before the coroutine starts, so an unfinished combat's lost life is counted before
        // any regen check.
        CheckNonEndedCombat();

        if (!_isCheckingLiveStarted)
        {
            StartCoroutine(UpdateLiveTime());
            _isCheckingLiveStarted = true;
        }

        if (forceReload || hasLivesCountChanged)
        {
            InvokeOnLivesCountChanged();
        }
    }

    private void UpdateAmuletRestoringNotification()
    {
        if (FatalFight.LocalNotificationController.Instance == null)
        {
            return;
        }

        FatalFight.LocalNotificationController.Instance.RefreshNotifications();

        if (HasInfinityLives)
        {
            return;
        }

        // Time until full: the remainder of the current life plus 600 s for each further missing
        // life. Example: 2 lives, 200 s left gives 200 + 2×600 = 1400 s.
        int restLivesCount = MaxLivesCount - Lives;
        if (restLivesCount <= 0)
        {
            return;
        }


        int secondsToRestoreLive = (int)(LastLiveUpdateTime.AddSeconds(RestoreLiveDuration) - TimeUtility.UtcNow).TotalSeconds;
        secondsToRestoreLive = Mathf.Max(0, secondsToRestoreLive);
        if (restLivesCount > 1)
        {
            secondsToRestoreLive += (restLivesCount - 1) * (int)RestoreLiveDuration;
        }

        FatalFight.LocalNotificationController.Instance.RefreshNotifications(TimeSpan.FromSeconds(secondsToRestoreLive));
    }

    private void CheckLives()
    {
        if (Lives >= MaxLivesCount)
        {
            return;
        }

        if (RestoreLiveDuration <= 0)
        {
            int currentLives = Lives;
            Lives = MaxLivesCount;
            if (currentLives != Lives)
            {
                InvokeOnLivesCountChanged();
            }
            return;
        }

        DateTime utcNowTime = TimeUtility.UtcNow;
        TimeSpan timeSpan = utcNowTime - LastLiveUpdateTime;

        // Whole restore periods elapsed. Example: 1500 s gives 2 lives.
        int livesMultiplier = (int)(timeSpan.TotalSeconds / RestoreLiveDuration);

        // A last update time in the future would give a negative count; it is treated as zero.
        if (livesMultiplier < 0)
        {
            Debug.LogWarning("currentTime (" + utcNowTime + ") < LastLiveUpdateTime (" + LastLiveUpdateTime + ")");
            livesMultiplier = 0;
        }


        // At zero lives with nothing earned yet, an amulet refills to the cap immediately.
        if (Lives == 0 && ExtraAmulets > 0 && livesMultiplier == 0)
        {
            livesMultiplier = MaxLivesCount;
            ExtraAmulets -= 1;
        }

        if (livesMultiplier != 0)
        {
            Lives += livesMultiplier;
            // Reaching the cap restarts the timer from now. Otherwise the timestamp advances only
            // by the periods used, so the leftover seconds count toward the next life; for
            // example, 1500 s advances it by 1200 s and keeps 300 s.
            if (Lives >= MaxLivesCount)
            {
                Lives = MaxLivesCount;
                LastLiveUpdateTime = utcNowTime;
            }
            else
            {
                double addingTime = livesMultiplier * RestoreLiveDuration;
                LastLiveUpdateTime = LastLiveUpdateTime.AddSeconds(addingTime);
            }
            InvokeOnLivesCountChanged();
        }

        // Catches count changes that came from outside this class, such as external writes to
        // progress.
        if( _oldLives != Lives)
        {
            _oldLives = Lives;
            InvokeOnLivesCountChanged();
        }
    }

    private void InvokeOnLivesCountChanged()
    {
        // Updated first, so the change check in CheckLives does not fire a second time.
        _oldLives = Lives;
        SaveLivesProgress();

        if (OnLivesCountChanged != null)
        {
            OnLivesCountChanged();
        }
    }

    private void SaveLivesProgress()
    {
        if (InGameData.Instance == null || InGameData.Instance.Progress.PlayerProgress == null)
        {
            return;
        }
        PlayerProgress playerProgress = InGameData.Instance.Progress.PlayerProgress;
        playerProgress.LivesCount = Lives;
        playerProgress.ExtraAmulets = ExtraAmulets;
        playerProgress.InfinityLives = HasInfinityLives;

        InGameData.Instance.Progress.SaveProgress();
    }

    public static void OnCombatStarted()
    {
        if (GameTuturialController.Instance != null)
        {
            return;
        }
        // The start time is saved alongside the flag; if the app stops before OnCombatEnded, the
        // flag is still 1 at the next load.
        PlayerPrefs.SetInt("OnCombatStarted", 1);
        PlayerPrefs.SetString("CombatStartTime", TimeUtility.UtcNow.ToString());
        PlayerPrefs.Save();
    }

    public static void OnCombatEnded()
    {
        PlayerPrefs.SetInt("OnCombatStarted", 0);
        PlayerPrefs.Save();
    }

    private void CheckNonEndedCombat()
    {
        int combatStartedFlag = PlayerPrefs.GetInt("OnCombatStarted", 0);
        if (combatStartedFlag == 0)
        {
            return;
        }

        // The flag is cleared first, so a later reload does not charge the same combat again.
        OnCombatEnded();
        OnLiveLost();
        CheckLives();
        if (InGameData.Instance != null && InGameData.Instance.Progress != null)
        {
            InGameData.Instance.Progress.SaveProgress();
        }
    }

    private void DecreaseLive()
    {
        if (HasInfinityLives)
        {
            return;
        }
        // The consumable is decremented and ConsumablesController.Consume is then called for it.
        Lives--;
        ConsumablesController.Consume(ConsumableType.Live);
        if (Lives > 0)
        {
            return;
        }

        // Clamps any negative count to 0; an available amulet then refills to the cap.
        Lives = 0;
        if (ExtraAmulets <= 0)
        {
            return;
        }
        Lives = MaxLivesCount;
        ExtraAmulets -= 1;
    }

    public void ResetInternalData()
    {
        Lives = MaxLivesCount;
        LastLiveUpdateTime = TimeUtility.UtcNow;
        ExtraAmulets = 0;
        HasInfinityLives = false;
    }

    private void OnApplicationPause(bool pause)
    {
        // On pause the full-restore notification is scheduled; on resume the notifications are
        // only refreshed.
        if (pause)
        {
            UpdateAmuletRestoringNotification();
        }
        else
        {
            FatalFight.LocalNotificationController.Instance.RefreshNotifications();
        }
    }
	
	private void OnApplicationQuit()
	{
        UpdateAmuletRestoringNotification();
	}
}
