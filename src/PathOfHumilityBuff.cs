/*
 * Rewards fewer equipped items and skills. Missing skin, heels or hero items add max health, and
 * empty skill slots add to the score multiplier. Execute registers hooks on max health and score
 * multiplier reset. A frame later it applies the bonuses directly, unless one of those hooks has
 * already run and set _statsSet. Stop removes the hooks and the max health bonus.
 */
using UnityEngine;

public class PathOfHumilityBuff : BuffBase<PathOfHumilityBuffProfile>
{
    /// <summary>
    /// -1 marks a value not yet computed; both values are cached on first read.
    /// </summary>
    private int _healthAdd = -1;
    private int _minScoreMultiplierAdd = -1;
    private bool _statsSet;

    private int HealthAdd
    {
        get
        {
            if (_healthAdd == -1)
            {
                int missedItems =
                    (FatalFight.Shop.EquipItems.GetEquippedItem(UniversalLib.ItemType.Skin) == null ? 1 : 0)
                    + (FatalFight.Shop.EquipItems.GetEquippedItem(UniversalLib.ItemType.Heels) == null ? 1 : 0)
                    + (FatalFight.Shop.EquipItems.GetEquippedItem(UniversalLib.ItemType.Hero) == null ? 1 : 0);

                // With 10 per missing item and 20 for none equipped: two missing give 20, three
                // give 50.
                _healthAdd = missedItems * Profile.HealthAddPerMissingItem
                    + (missedItems == 3 ? Profile.HealthAddForNoItems : 0);
            }

            return _healthAdd;
        }
    }

    private int MinScoreMultiplierAdd
    {
        get
        {
            if (_minScoreMultiplierAdd == -1)
            {
                UniversalLib.PlayerProgress progress = InGameData.Instance.Progress.PlayerProgress;
                // Clamped at zero: 4 slots with 2 skills give 2 missing slots.
                int missedSlots = Mathf.Max(0, progress.SkillSlots - SkillsController.Instance.CurrentSkills.Count);
                _minScoreMultiplierAdd = missedSlots * Profile.ScoreAddForMissingSkill;
            }

            return _minScoreMultiplierAdd;
        }
    }

    public override void Execute()
    {
        base.Execute();
        RegisterEvents();
        StartCoroutine(SetStatsDelayed());
    }

    private System.Collections.IEnumerator SetStatsDelayed()
    {
        yield return null;
        // Skipped when a hook has already applied the bonuses, so they are not counted twice.
        if (!_statsSet)
        {
            Character.MaxHealth += HealthAdd;
            Character.AddHealth(HealthAdd);
            Scoring.Instance.AddScoreMultiplier(MinScoreMultiplierAdd < 0 ? 0 : MinScoreMultiplierAdd, false);
            print("SetStatsDelayed, minScoreMultiplier: " + MinScoreMultiplierAdd);
        }
    }

    private void RegisterEvents()
    {
        EventController.MaxHealthProcessors.Add(MaxHealthProcessor);
        EventController.ScoreMultiplierResetProcessors.Add(ScoreMultiplierResetProcessor);
    }

    public override void Stop()
    {
        base.Stop();
        EventController.MaxHealthProcessors.Remove(MaxHealthProcessor);
        EventController.ScoreMultiplierResetProcessors.Remove(ScoreMultiplierResetProcessor);
        // Only MaxHealth is lowered; current health is not touched here.
        Character.MaxHealth -= HealthAdd;
    }

    private void MaxHealthProcessor(ref int standardHealth, ref int extraHealth)
    {
        _statsSet = true;
        extraHealth += HealthAdd;
    }

    private float ScoreMultiplierResetProcessor(float newScore, bool isInitialization)
    {
        _statsSet = true;
        // A reset value of zero or less becomes 1 before the bonus: 0 with a bonus of 2 returns 3.
        return (newScore <= 0 ? 1 : newScore) + MinScoreMultiplierAdd;
    }

    protected override void OnDestroy()
    {
        EventController.MaxHealthProcessors.Remove(MaxHealthProcessor);
        EventController.ScoreMultiplierResetProcessors.Remove(ScoreMultiplierResetProcessor);
        base.OnDestroy();
    }
}
