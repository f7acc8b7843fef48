/*
 * Raises silver drop amounts while the booster exists: Awake registers ProcessDropRate with
 * EventController, OnDestroy removes it, and Init takes the multiplier for the level.
 */
using UniversalLib;

public class GetRichBooster : BoosterBase<GetRichBoosterProfile>
{
    private float _silverMultiplier;

    private void Awake()
    {
        EventController.DropChanceProcessors.Add(ProcessDropRate);
    }

    private void OnDestroy()
    {
        EventController.DropChanceProcessors.Remove(ProcessDropRate);
    }
    public override void Init(GetRichBoosterProfile profile)
    {
        base.Init(profile);

        _silverMultiplier = profile.SilverMultiplier[Level - 1];
    }

    private float ProcessDropRate(CurrencyInfo dropRate)
    {
        // Only Silver is scaled: 10 silver at multiplier 2 gives 20, and other currencies pass
        // through unchanged.
        return dropRate.Type == CurrencyInfo.Currency.Silver ? dropRate.Value*_silverMultiplier : dropRate.Value;
    }
}
