/*
 * Runs the defender game mode. The character is given the profile's weapon with InfinityHits set.
 * The level counts as won once every projectile thrower and shooter has fired, spawning is
 * finished and no enemy projectile is left. The mode registers as an interactive object listener
 * and re-checks that condition after each kill while it is the starting mode. Reset hides skills
 * and schedules the weapon one frame later, and OnDestroy unregisters the listener and drops the
 * weapon.
 */
using System.Linq;

public class DefenderMode : GameModeBase<DefenderModeProfile>, IInteractiveObjectListener
{
    #region Properties

    public static DefenderMode Instance
    {
        get { return GameModeController.Instance.CurrentGameMode as DefenderMode; }
    }

    public override bool CanCheckKillForCounter
    {
        get { return true; }
    }

    public override string ModeName
    {
        get { return "defender"; }
    }

    public override bool IsLevelObjectivesComplete
    {
        get
        {
            if (Global.Instance.Character.IsDead)
                return false;

            if (!Global.Instance.ProjectileThrowers.All(x => x.IsProjectileThrown))
                return false;

            if (!Global.Instance.Shooters.All(x => x.IsProjectileThrown))
                return false;

            var spawner = EnemySpawner.Instance;
            // && binds before ||, so this fails in two cases: spawning is unfinished in a starting
            // mode, or a shooter is still unspawned in any mode.
            if (!spawner.IsAllEnemiesSpawned && IsStartGameMode || spawner.HasUnspawnerShooters)
                return false;

            var projectiles = Global.Instance.AllInteractiveObjects.OfType<Projectile>();

            // Only enemy-team projectiles block completion; projectiles of other teams left in the
            // scene don't.
            bool result = !projectiles.Any() || projectiles.All(x => x.Team != Unit.Team.Enemy);

            return result;
        }
    }

    #endregion

    #region Methods

    protected override void Start()
    {
        base.Start();

        CreateWeapon();
        InteractiveObjectListener.AddInteractiveObjectListener(this);
    }

    protected void OnDestroy()
    {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);

        if (Global.Instance != null)
        {
            var character = Global.Instance.Character;
            if (character != null)
                character.DropWeapon(null, true);
        }
    }

    private void CreateWeapon()
    {
        if (Profile.CharacterWeaponType == null)
            return;

        // Scoring is locked only for the spawn call itself and unlocked right after it.
        Scoring.Instance.LockState = true;
        var weapon = Weapon.SpawnWeapon(Profile.CharacterWeaponType, Global.Instance.Character, true);
        Scoring.Instance.LockState = false;
        if (weapon == null)
            return;

        weapon.InfinityHits = true;
        weapon.CustomCharacterExchangeProfile = Profile.WeaponAnimationExchangeMap;
    }

    public override void Reset()
    {
        base.Reset();

        // The weapon is created one frame after the reset, by the coroutine below.
        StartCoroutine(CreateWeaponDelayed());
        var combatSceneMap = CombatSceneGuiMap.Instance;
        combatSceneMap.HideSkills();
    }

    public override void Erase()
    {
        base.Erase();

        var combatSceneMap = CombatSceneGuiMap.Instance;
        combatSceneMap.ShowSkills();
    }

    #endregion

    #region Coroutines

    private System.Collections.IEnumerator CreateWeaponDelayed()
    {
        yield return null;
        CreateWeapon();
    }

    #endregion

    #region Implementation of IInteractiveObjectListener

    public override bool CheckKillForCounter(IInteractiveObject interactiveObject)
    {
        // In this mode only projectiles count as kills.
        return interactiveObject is Projectile;
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        if (IsLevelObjectivesComplete && IsStartGameMode)
            Global.Instance.CompleteLevel();
    }

    public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject)
    {
    }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
    }

    #endregion
}
