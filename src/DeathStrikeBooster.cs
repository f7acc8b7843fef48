/*
 * Decides whether an enemy dies instantly, applying the per-level chance only to sub-bosses.
 * Instance exposes the most recently awakened booster.
 */
using UnityEngine;

public class DeathStrikeBooster : BoosterBase<DeathStrikeBoosterProfile>
{
    public static DeathStrikeBooster Instance { get; private set; }

    private float _subbossKillChance;

    private void Awake()
    {
        Instance = this;
    }

    public override void Init(DeathStrikeBoosterProfile profile)
    {
        base.Init(profile);

        _subbossKillChance = profile.SubbossInstantKillChances[Level - 1];
    }

    public bool ShouldKillInstantly(Enemy enemy)
    {
        // Non-sub-bosses always pass. For a sub-boss with chance 0.3, a Random.value of 0.5
        // returns false and 0.2 passes, so about 30% are killed.
        if (enemy.IsSubboss && _subbossKillChance <= Random.value)
            return false;
            
        // Every true answer also starts the death-strike time warp and shows the booster
        // notification.
        TimeWarpContoller.Instance.StartTimeWarp(TimeWarp.WarpType.DeathStrikeBooster, false, false);
        CombatSceneGuiMap.Instance.ShowNotification(Localization.Get(Profile.NameKey), Profile.NotificationColor, Profile.Sprite);

        return true;
    }

    protected void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
