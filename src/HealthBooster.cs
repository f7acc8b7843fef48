/// <summary>
/// Adds a per-level health bonus: ProcessMaxHealth, registered from Awake until OnDestroy, leaves
/// the standard value alone and adds to addedHealth, so 10 already added plus a bonus of 5 gives
/// 15.
/// </summary>
public class HealthBooster : BoosterBase<HealthBoosterProfile>
{
    private int _aditionalHealth;

    private void Awake()
    {
        EventController.MaxHealthProcessors.Add(ProcessMaxHealth);
    }

    private void OnDestroy()
    {
        EventController.MaxHealthProcessors.Remove(ProcessMaxHealth);
    }

    public override void Init(HealthBoosterProfile profile)
    {
        base.Init(profile);

        _aditionalHealth = profile.AditionalHealth[Level - 1];
    }

    private void ProcessMaxHealth(ref int standardHealth, ref int addedHealth)
    {
        addedHealth += _aditionalHealth;
    }
}
