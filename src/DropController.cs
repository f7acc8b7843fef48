using System.Collections.Generic;
using System.Linq;
using FatalFight;
using UniversalLib;
using UniversalLib.Messages;
using UnityEngine;

/// <summary>
/// Контролирует определение дропов, получение награды и отображение нужной информации.
/// </summary>
public class DropController : MonoBehaviour, IInteractiveObjectListener
{
    /// <summary>
    /// Экземпляр.
    /// </summary>
    public static DropController Instance { get; private set; }
    
    /// <summary>
    /// Получено золота.
    /// </summary>
    public int GoldEarned { get; set; }

    /// <summary>
    /// Получено стамины.
    /// </summary>
    public int StaminaEarned { get; set; }

    /// <summary>
    /// Получено бустеров.
    /// </summary>
    public int BoostersEarned { get; set; }

    /// <summary>
    /// За раунд оценка мастерство.
    /// </summary>
    public bool IsMastery { get; private set; }

    /// <summary>
    /// Награда за прохождение уровня.
    /// </summary>
    public UniversalLib.Messages.ProgressMessage.ConsumableData[] FirstTimeReward;

    /// <summary>
    /// Награда за мастерство.
    /// </summary>
    public UniversalLib.Messages.ProgressMessage.ConsumableData[] MasteryReward;

    /// <summary>
    /// Ключ для хранения значения LevelCompleteData.
    /// </summary>
    public const string SaveKey = "LevelCompleteData";

    /// <summary>
    /// Получено серебра.
    /// </summary>
    public int SilverEarned
    {
        get 
        {
            // Scaling, then doubling on a perfect round; with 7 silver and coefficient 1.5 this
            // gives 10, or 20 if perfect.
            var silverEarned = (int)(_silverEarned * _globalRewardСoefficient);
            return Scoring.Instance.IsPerfect? silverEarned * 2: silverEarned;
        }
    }

    /// <summary>
    /// Награды получены.
    /// </summary>
    private bool _isRewardsSaved;

    /// <summary>
    /// Профиль дропа.
    /// </summary>
    private UniversalLib.DropSettings _profile;

    /// <summary>
    /// Сид для рандомайзера, определяется случайно на уровне. 
    /// По соображениям безопасности вычисляется сид для рандомайзера, дополнительно привязанного к времени,
    /// чтобы его было тяжелее вычислить. Если известен этот сид и выполнены условия рандомизации,
    /// то от можно получить результат.
    /// </summary>
    private int _seed;

    /// <summary>
    /// Получено серебра.
    /// </summary>
    private int _silverEarned;

    /// <summary>
    /// Уровень.
    /// </summary>
    private LevelScenario _level;

    /// <summary>
    /// Коэффициент увеличения серебра.
    /// </summary>
    private float _globalRewardСoefficient;

    /// <summary>
    /// Вызывается при создании объекта.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Сигнальная функция, вызываемая после создания объекта.
    /// </summary>
    private void Start()
    {
        _level = Global.Instance.CurrentLevel;
        _globalRewardСoefficient = 1f;
        InteractiveObjectListener.AddInteractiveObjectListener(this);
        _profile = Global.Instance.DropSettings;
        // Mixes a random value with shifted clock ticks; the shift and int cast may drop high bits
        // and turn the value negative.
        _seed = Random.Range(0, int.MaxValue) ^ ((int)((System.DateTime.Now.Ticks << 10)));
    }

    /// <summary>
    /// Сбрасывает значения.
    /// </summary>
    public void Reset()
    {
        _silverEarned = GoldEarned = BoostersEarned = StaminaEarned = 0;
        _isRewardsSaved = false;
    }

    /// <summary>
    /// Сохраняет награды.
    /// </summary>
    public void SaveRewards()
    {
        if (InGameData.Instance == null || _isRewardsSaved)
        {
            return;
        }

        // Set first so a second call in the same round cannot pay twice; Reset clears it.
        _isRewardsSaved = true;
        // Boosters are processed before the rolls so the event-adjusted count drives them.
        BoostersEarned = EventController.ProcessTotalBoosters(BoostersEarned);
        var rewards = GetEarnedBoosters();

        _silverEarned = EventController.ProcessTotalSilver(_silverEarned);
        // Raw silver is raised to at least 1 before scaling, so the player gets some silver unless
        // the coefficient cuts it to 0.
        if (_silverEarned == 0)
        {
            _silverEarned = 1;
        }
        if (SilverEarned != 0)
        {
            rewards.Add(new UniversalLib.Messages.ProgressMessage.ConsumableData { Type = ConsumableType.Silver, AddedAmount = SilverEarned });
        }

        GoldEarned = EventController.ProcessTotalGold(GoldEarned);
        if (GoldEarned != 0)
        {
            rewards.Add(new UniversalLib.Messages.ProgressMessage.ConsumableData { Type = ConsumableType.Gold, AddedAmount = GoldEarned });
        }
        if (StaminaEarned != 0)
        {
            rewards.Add(new UniversalLib.Messages.ProgressMessage.ConsumableData { Type = ConsumableType.Stamina, AddedAmount = StaminaEarned });
        }

        rewards.AddRange(GetFirstTimeReward());
        rewards.AddRange(GetMasteryReward());
        // Bonus stamina is stored as plain stamina; the list is rebuilt, so the reward arrays keep
        // their types.
        rewards = rewards.Select(data => new UniversalLib.Messages.ProgressMessage.ConsumableData
        {
            AddedAmount = data.AddedAmount,
            Type = data.Type == ConsumableType.BonusStamina ? ConsumableType.Stamina : data.Type
        }).ToList();

        AddConsumables(rewards);

        if (SurvivalController.Instance != null)
        {
            SurvivalController.Instance.SaveRewards();
        }
    }

    /// <summary>
    /// Добавляет консумабл.
    /// </summary>
    public static void AddConsumables(List<UniversalLib.Messages.ProgressMessage.ConsumableData> consumables)
    {
        var progress = InGameData.Instance.Progress.PlayerProgress;
        foreach (var rewardData in consumables)
        {
            progress.AddConsumable(rewardData.Type, rewardData.AddedAmount);
        }

        SaveEarnedConsumables(consumables.ToArray());
    }

    /// <summary>
    /// Сигнальная функция, вызываемая перед уничтожением объекта.
    /// </summary>
    private void OnDestroy()
    {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Используется для определения выпадения степов и бустеров(отсчитывает один удар).
    /// </summary>
    private void OnHit()
    {
        // Silver has no cap; each successful roll adds 1, or 2 on the double roll.
        if (EventController.ProcessSilverDropChance(_profile.SingleSilverChance) > Random.value)
        {
            _silverEarned += EventController.ProcessDoubleSilverDropChance(_profile.DoubleSilverChance) > Random.value ? 2 : 1;
        }
        // Boosters and stamina stop counting once their profile maximum is reached.
        if (EventController.ProcessBoostreDropChance(_profile.BoosterChance) > Random.value && BoostersEarned < _profile.MaxBoosterDropCount)
        {
            ++BoostersEarned;
        }
        if (EventController.ProcessStaminaDropChance(_profile.StaminaChance) > Random.value && StaminaEarned < _profile.MaxStaminaDropCount)
        {
            ++StaminaEarned;
        }
        if (EventController.ProcessGoldDropChance(_profile.SingleGoldChance) > Random.value)
        {
            // Gold scales by truncation: a coefficient of 1.5 gives 1 for a single drop and 3 for
            // a double.
            GoldEarned += _profile.DoubleGoldChance > Random.value ? (int)(2 * _globalRewardСoefficient) : (int)_globalRewardСoefficient;
        }
    }

    /// <summary>
    /// Определяет случайно\не случайно, но используя сид, список бустеров
    /// на основе списка открытых бустеров.
    /// </summary>
    public List<UniversalLib.Messages.ProgressMessage.ConsumableData> GetEarnedBoosters()
    {
        if (InGameData.Instance == null)
        {
            return new List<UniversalLib.Messages.ProgressMessage.ConsumableData>();
        }
        List<AbstractBoosterProfile> openedBoosters = AbstractBoosterProfile.LoadAllBoosterProfiles().Where(bp => bp.IsOpened).ToList();
        if (openedBoosters.Count == 0)
        {
            return new List<UniversalLib.Messages.ProgressMessage.ConsumableData>();
        }

        // A fixed seed makes the booster picks repeat for the same round; the old seed is restored
        // so other rolls are not affected.
        int oldRandomSeed = Random.seed;
        Random.seed = _seed;

        List<UniversalLib.Messages.ProgressMessage.ConsumableData> earnedBoosters = new List<UniversalLib.Messages.ProgressMessage.ConsumableData>();

        // Each earned booster picks a random opened type; repeats add to one entry, so 3 picks of
        // one type give a single entry of 3.
        for (int i = 0; i < BoostersEarned; i++)
        {
            ConsumableType type = openedBoosters[Random.Range(0, openedBoosters.Count)].ConsumableType;
            if (!earnedBoosters.Exists(d => d.Type == type))
            {
                earnedBoosters.Add(new UniversalLib.Messages.ProgressMessage.ConsumableData { Type = type, AddedAmount = 0 });
            }

            var earnedData = earnedBoosters.Find(d => d.Type == type);
            ++earnedData.AddedAmount;
        }

        Random.seed = oldRandomSeed;

        return earnedBoosters;
    }

    /// <summary>
    /// Модифицирует прогресс перед его сохранением.
    /// </summary>
    public void OnProgressSaving()
    {
        var level = Global.Instance.CurrentLevel;
        var progressDictionary = InGameData.Instance.Progress.PlayerProgress.Progress;
        
        // Level instances carry the "(Clone)" suffix, which the progress keys do not.
        var key = level.name.Replace("(Clone)", string.Empty);
        // Unlike the reward getters, this indexer throws if the level has no progress entry.
        var progressData = progressDictionary[key];
        progressData.FirstTimeRewardGiven = true;
        // Once given, the mastery flag stays set even when this round is not mastery.
        progressData.MasteryRewardGiven = progressData.MasteryRewardGiven || IsMastery;
    }

    /// <summary>
    /// Получает награду за первое прохождение уровня.
    /// </summary>
    private UniversalLib.Messages.ProgressMessage.ConsumableData[] GetFirstTimeReward()
    {
        var level = Global.Instance.CurrentLevel;
        var progressDictionary = InGameData.Instance.Progress.PlayerProgress.Progress;
        var key = level.name.Replace("(Clone)", string.Empty);
        var progressData = progressDictionary.ContainsKey(key) ? progressDictionary[key] : null;
        FirstTimeReward = GetFirstTimeReward(progressData, FirstTimeReward);
        return FirstTimeReward;
    }

    /// <summary>
    /// Получает награду за первое прохождение уровня.
    /// </summary>
    private UniversalLib.Messages.ProgressMessage.ConsumableData[] GetFirstTimeReward(LevelProgressData levelProgress, UniversalLib.Messages.ProgressMessage.ConsumableData[] firstTimeReward = null)
    {
        // A level with no progress entry counts as never cleared.
        var giveReward = levelProgress == null || !levelProgress.FirstTimeRewardGiven;
        firstTimeReward = giveReward ? Global.Instance.CurrentLevel.FirstTimeRewards : new UniversalLib.Messages.ProgressMessage.ConsumableData[0];

        foreach (var data in firstTimeReward)
        {
            if (data.Type == ConsumableType.Gold || data.Type == ConsumableType.Silver)
            {
                // This scales the level's own reward objects in place, so each call scales them
                // again.
                data.AddedAmount = (int)(data.AddedAmount * _globalRewardСoefficient);
            }
        }
        return firstTimeReward;
    }

    /// <summary>
    /// Получает награду за мастерство.
    /// </summary>
    private UniversalLib.Messages.ProgressMessage.ConsumableData[] GetMasteryReward()
    {
        var level = Global.Instance.CurrentLevel;
        var progressDictionary = InGameData.Instance.Progress.PlayerProgress.Progress;
        var key = level.name.Replace("(Clone)", string.Empty);
        var progressData = progressDictionary.ContainsKey(key) ? progressDictionary[key] : null;
        // Mastery needs the gold-star score and no earlier mastery reward.
        IsMastery = (int) Scoring.Instance.Score >= level.GoldStarScore && (progressData == null || !progressData.MasteryRewardGiven);
        MasteryReward = IsMastery ? Global.Instance.CurrentLevel.MasteryRewards : new UniversalLib.Messages.ProgressMessage.ConsumableData[0];
        foreach (var data in MasteryReward)
        {
            if (data.Type == ConsumableType.Gold || data.Type == ConsumableType.Silver)
            {
                data.AddedAmount = (int)(data.AddedAmount * _globalRewardСoefficient);
            }
        }

        return MasteryReward;
    }

    /// <summary>
    /// Вызывается при уничтожении врага.
    /// </summary>
    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        Enemy enemy = interactiveObject as Enemy;
        if (enemy != null)
        {
            // Each enemy counts one drop roll per action type in its profile.
            int actionsCount = enemy.Profile.EnemyActionTypes.Length;
            for (int i = 0; i < actionsCount; i++)
            {
                OnHit();
            }
        }

        Projectile projectile = interactiveObject as Projectile;
        if (projectile != null)
        {
            OnHit();
        }
    }

    /// <summary>
    /// Вызывается при уничтожении объекта. 
    /// </summary>
    public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
    {
    }

    /// <summary>
    /// Вызывается когда объект получил урон.
    /// </summary>
    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
    }

    /// <summary>
    /// Вызывается при создании, инициализации объекта.
    /// </summary>
    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
    }

    /// <summary>
    /// Сохраняет набор трофеев выданных за успешное прохождение уровня.
    /// </summary>
    public static void SaveEarnedConsumables(ProgressMessage.ConsumableData[] consumables)
    {
        var data = new ProgressMessage.LevelCompleteData
        {
            CompleteTimeUtc = ZentaRia.Utility.TimeUtility.UtcNow,
            ConsumablesEarned = consumables
        };

        ServerController.Instance.LevelComplete(data);
    }
}
