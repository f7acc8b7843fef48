/// <summary>
/// Scales skill kill counts while the booster exists: Awake registers ProcessSkillKillCount,
/// OnDestroy removes it, and Init picks the multiplier at index Level - 1, so a count of 4 at
/// multiplier 1.5 becomes 6.
/// </summary>
public class AdrenalineBooster : BoosterBase<AdrenalineBoosterProfile>
{
    private float _killCountMultiplier;

    private void Awake()
    {
        EventController.SkillKillCountProcessors.Add(ProcessSkillKillCount);
    }

    protected void OnDestroy()
    {
        EventController.SkillKillCountProcessors.Remove(ProcessSkillKillCount);
    }

    private float ProcessSkillKillCount(float currentCount, SkillProfile profile)
    {
        return currentCount*_killCountMultiplier;
    }

    public override void Init(AdrenalineBoosterProfile profile)
    {
        base.Init(profile);

        _killCountMultiplier = profile.KillCountMultiplier[Level - 1];
    }
}
