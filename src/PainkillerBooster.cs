/*
 * Slows enemies after the character is hurt. A hurt event restarts a timer of SlowDuration and, if
 * no slow is active, sets every interactive object's SkillTimeFactor to the profile's time factor.
 * Objects that start while the slow is active are slowed as well. Update counts the timer down in
 * character time and, when it drops below zero, restores factor 1 on the recorded objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class PainkillerBooster : BoosterBase<PainkillerBoosterProfile>, IInteractiveObjectListener
{
    public static PainkillerBooster Instance { get; private set; }

    public float SlowDuration { get; private set; }
    
    private float _slowTimer;
    private bool _isFrozen;
    /// <summary>
    /// Holds exactly the objects UnfreezeEnemies restores; it is filled only by Freeze and emptied
    /// when the slow ends.
    /// </summary>
    private List<IInteractiveObject> _frozenObjects = new List<IInteractiveObject>();
    
    private void Awake()
    {
        Instance = this;
    }

    public override void Init(PainkillerBoosterProfile profile)
    {
        base.Init(profile);

        SlowDuration = profile.SlowDuration[Level - 1];
    }

    private void Start()
    {
        // Global.Instance.Character must already exist when Start runs, since the hurt
        // subscription dereferences it.
        Global.Instance.Character.HurtEvent += OnCharacterHurt;
        InteractiveObjectListener.AddInteractiveObjectListener(this);
    }

    protected void OnDestroy()
    {
        if (Global.Instance != null && Global.Instance.Character != null)
        {
            Global.Instance.Character.HurtEvent -= OnCharacterHurt;
        }
        if (Instance == this)
        {
            Instance = null;
        }
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
    }

    private void Update()
    {
        // The timer keeps falling while nothing is slowed, but it only acts when _isFrozen is set.
        _slowTimer -= TimeWarpContoller.Instance.CharacterDeltaTime;

        if (_slowTimer < 0 && _isFrozen)
        {
            UnfreezeEnemies();
        }
    }

    private void OnCharacterHurt()
    {
        // A later hurt during an active slow only restarts the timer: with SlowDuration 3, hurts
        // at 0 s and 2 s end the slow near 5 s.
        _slowTimer = SlowDuration;

        if (Global.IsScriptsPrewarmed)
        {
            CombatSceneGuiMap.Instance.ShowNotification(Localization.Get(Profile.NameKey), Profile.NotificationColor, Profile.Sprite);
        }

        if (!_isFrozen)
            FreezeEnemies();
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject) { }

    public void OnInteractiveObjectDestroyed(IInteractiveObject interactiveObject) { }

    public void OnInteractiveObjectHurt(IInteractiveObject interactiveObject) { }

    public void OnInteractiveObjectStarted(IInteractiveObject interactiveObject)
    {
        // Keeps late spawns consistent with the rest while a slow is active, and adds them to
        // _frozenObjects so they are restored too.
        if (_isFrozen)
        {
            Freeze(interactiveObject);
        }
    }

    private void Freeze(IInteractiveObject obj)
    {
        var sEnemy = obj as Enemy;

        if (sEnemy != null)
        {
            sEnemy.LockAnimationChange = false;
        }

        obj.SkillTimeFactor = Profile.TimeFactor;
        _frozenObjects.Add(obj);
    }

    private void FreezeEnemies()
    {
        foreach (var obj in Global.Instance.AllInteractiveObjects)
        {
            Freeze(obj);
        }
        _isFrozen = true;
    }

    private void UnfreezeEnemies()
    {
        foreach (var obj in _frozenObjects)
        {
            // The MonoBehaviour comparison skips objects Unity has destroyed since they were
            // slowed, as well as any entry that is not a MonoBehaviour.
            if (obj as MonoBehaviour != null )
                obj.SkillTimeFactor = 1f;
        }
        _frozenObjects.Clear();
        _isFrozen = false;
    }
}
