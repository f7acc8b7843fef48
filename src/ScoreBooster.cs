/// <summary>
/// Multiplies every score increase while the booster exists: Awake registers ProcessScoreIncrease,
/// OnDestroy removes it, and Init picks the level's multiplier, so 100 points at 1.2 become 120.
/// </summary>
public class ScoreBooster : BoosterBase<ScoreBoosterProfile>
{
    private float _scoreMultiplier;

    private void Awake()
    {
        EventController.ScoreIncreaseProcessors.Add(ProcessScoreIncrease);
    }

    private void OnDestroy()
    {
        EventController.ScoreIncreaseProcessors.Remove(ProcessScoreIncrease);
    }

    public override void Init(ScoreBoosterProfile profile)
    {
        base.Init(profile);

        _scoreMultiplier = profile.ScoreMultiplier[Level - 1];
    }

    private float ProcessScoreIncrease(float scoreAdd)
    {
        return scoreAdd * _scoreMultiplier;
    }
}
