/*
 * Counts the hits the owning character lands and turns them into an escalation level per effect
 * type. Each hurt event adds a hit and extends ExcalateTimer. Update drains that timer in
 * character-warped time, except while paused, and clears the hits when it runs out. Start takes
 * the config from the MainCharacter profile if one is present.
 */
using UniRx.Triggers;
using UnityEngine;

public class FxExcalateComponent : MonoBehaviour
{

    public enum ExcalationType
    {
        None,
        Trail,
        Impact,
        Ripple
    }

    public FxExcalateProfile FxExcalateConfig;

    public int Hits { get; private set; }

    public int HitsToExclalateTrailIndex
    {
        // Whole escalation steps reached: 7 hits with a threshold of 3 give 2. The result is 0
        // with no config or a threshold of 0.
        get { return FxExcalateConfig == null || FxExcalateConfig.HitsToExclalateTrail == 0 ? 0 : Hits / FxExcalateConfig.HitsToExclalateTrail; }
    }

    public int HitsToExcalateImpactIndex
    {
        get { return FxExcalateConfig == null || FxExcalateConfig.HitsToExcalateImpact == 0 ? 0 : Hits / FxExcalateConfig.HitsToExcalateImpact; }
    }

    public int HitsToExcalateRippleIndex
    {
        get { return FxExcalateConfig == null || FxExcalateConfig.HitsToExcalateRipple == 0 ? 0 : Hits / FxExcalateConfig.HitsToExcalateRipple; }
    }

    /// <summary>
    /// None and any other value give 0.
    /// </summary>
    public int GetExclalationIndex(ExcalationType excalationType)
    {
        switch (excalationType)
        {
            case ExcalationType.Impact:
                return HitsToExcalateImpactIndex;
            case ExcalationType.Ripple:
                return HitsToExcalateRippleIndex;
            case ExcalationType.Trail:
                return HitsToExclalateTrailIndex;
            default:
                return 0;
        }
    }

    public float ExcalateTimer;

    private void Start()
    {
        var mc = GetComponent<MainCharacter>();
        if (mc == null)
        {
            return;
        }
        FxExcalateConfig = mc.Profile.FxExcalateConfig;
    }

    private void Update()
    {
        if (Global.Instance.GamePause || ExcalateTimer <= 0f)
        {
            return;
        }

        ExcalateTimer -= TimeWarpContoller.Instance.CharacterDeltaTime;
        if (ExcalateTimer <= 0f)
        {
            Reset();
        }
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
        if (FxExcalateConfig == null)
        {
            return;
        }
        // Time adds up rather than restarting, so two quick hits with a TimeToExcalate of 1.5 from
        // zero give 3 s before the reset.
        ExcalateTimer += FxExcalateConfig.TimeToExcalate;
        Hits++;
    }

    public void Reset()
    {
        Hits = 0;
        ExcalateTimer = 0f;
    }
}
