/*
 * Builds the player's selected skills for a combat attempt and feeds them kills and health
 * changes. On Awake, LoadSkills turns the saved skill names into SkillProfile assets; Reset turns
 * those profiles into fresh Skill objects, hands them to the combat GUI and resets their counts.
 * Kills reported through the interactive-object listener are only counted when they happen and are
 * passed to the skills in the next Update, which also re-checks every allowed skill when the
 * character's lost health changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkillsController : MonoBehaviour, IInteractiveObjectListener
{
    /// <summary>
    /// Kills buffered between frames and handed on in UpdateenEnemyKillCount.
    /// </summary>
    private int _killedCount;
    private List<SkillProfile> _activeSkillProfiles = new List<SkillProfile>();
    private int _availableSkillSlots;
    private readonly List<Skill> _activeSkills = new List<Skill>(); 
    private int _oldLostHealth;

    public static SkillsController Instance { get; private set; }
    public int LostHealth { get; private set; }
    public List<Skill> CurrentSkills { get { return _activeSkills; } }

    void Awake()
    {
        Instance = this;
        LoadSkills();
    }

	/// <summary>
	/// If EventController's selection holds two skills with the same name, the whole list is
	/// rebuilt, up to attemptsCount more times; once attempts run out, duplicates are skipped. E.g.
	/// the default 1 allows one rebuild, and the nested call with 0 drops duplicates.
	/// StartDefaultSkills runs only in the innermost call.
	/// </summary>
	public void Reset(int attemptsCount = 1)
    {
        _activeSkills.Clear();
        SkillProfile[] selectedSkills = EventController.ProcessSelectedSkills(_activeSkillProfiles.ToArray());
        foreach (SkillProfile skillProfile in selectedSkills)
        {
            Skill newSkill = new Skill(skillProfile);
            if (_activeSkills.Any(i => i.SkillName == newSkill.SkillName))
            {
                if (attemptsCount > 0)
                {
                    Reset(--attemptsCount);
                    return;
                }
            }
            else
            {
                _activeSkills.Add(newSkill);
            }
        }

        StartDefaultSkills();
    }

    void Start()
    {
        InteractiveObjectListener.AddInteractiveObjectListener(this);
    }

    void OnDestroy()
    {
        InteractiveObjectListener.RemoveInteractiveObjectListener(this);
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void OnEnemyKilled()
    {
        // When the AbstractBuff flag is off, kills are dropped.
        if(!AbstractBuff.CalculateKilledUnitsAll)
        {
            return;
        }

        foreach (Skill skill in _activeSkills)
        {
            if (skill.IsAllowed)
            {
                skill.OnKillEvent();
            }
        }
    }

    private void LoadSkills()
    {
        _activeSkillProfiles.Clear();
        UniversalLib.PlayerProgress playerProgress= InGameData.Instance.Progress.PlayerProgress;
        _availableSkillSlots = playerProgress.SkillSlots;
        List<string> skillsName = playerProgress.SelectedSkillsModifiable;
        if (skillsName == null || !skillsName.Any())
        {
            return;
        }
        // Duplicate names are dropped, and names with no asset under DesignData/Skills are
        // skipped.
        skillsName = skillsName.Distinct().ToList();
        foreach (string selectedSkill in skillsName)
        {
            SkillProfile skillProfile = Resources.Load<SkillProfile>("DesignData/Skills/" + selectedSkill);
            if (skillProfile == null)
            {                
                continue;
            }
            _activeSkillProfiles.Add(skillProfile);
        }
    }

    public void OnInteractiveObjectKilled(IInteractiveObject interactiveObject)
    {
        _killedCount++;
    }

    void Update()
    {
        // Buffered kills are applied before the lost-health check in the same frame.
        UpdateenEnemyKillCount();
        // _oldLostHealth starts at 0, so the first nonzero lost health triggers a re-check.
        if (_oldLostHealth != Global.Instance.Character.LostHealth)
        {
            _oldLostHealth = Global.Instance.Character.LostHealth;
            foreach (Skill skill in _activeSkills)
            {
                if (skill.IsAllowed)
                {
                    skill.CheckSkill();
                }
            }
        }
    }

    void UpdateenEnemyKillCount()
    {
        // After level completion, buffered kills are neither applied nor cleared.
        if (Global.Instance.IsCompleteLevelCalled)
        {
            return;
        }
        for(int i = 0; i < _killedCount; i++)
        {
            OnEnemyKilled();
        }
        _killedCount = 0;
    }

    private void StartDefaultSkills()
    {
        CombatSceneGuiMap.Instance.InitSkills(_activeSkills, _availableSkillSlots);

        foreach (Skill skill in _activeSkills)
        {
            skill.ResetKillCount();
        }

        StartCoroutine(CheckSkillsAfterWarming());
    }

    private IEnumerator CheckSkillsAfterWarming()
    {
        // The first check waits one frame, then until any warming sequence ends, then half a
        // second more.
        yield return null;

        while (WarmingController.Instance != null && WarmingController.Instance.IsWarmingPlaying)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        foreach (Skill skill in _activeSkills)
        {
            skill.CheckSkill();
        }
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
}
