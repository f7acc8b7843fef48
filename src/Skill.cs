/*
 * Counts kills toward one skill and starts its buff once enough kills are reached. Kills arrive
 * through OnKillEvent; CheckSkill compares them with RequiredKillCount and, when the skill is
 * allowed, hands the buff to the character and resets the count. IsSkillStarted then blocks new
 * starts until OnBuffComplete clears it. The required count shrinks as the character loses health,
 * and an attached SkillGUI shows progress.
 */
using UnityEngine;

public class Skill : IBuffStarter
{
    public readonly SkillProfile SkillProfile;
    private int _requiredKillCount;
    private SkillGUI _skillGUI;

    public Skill(SkillProfile skillProfile)
    {
        SkillProfile = skillProfile;
    }

    public int KillCount { get; private set; }

    public bool IsSkillStarted { get; private set; }

    public int RequiredKillCount
    {
        // Lowered by KillCountDecreasePerLostHp per point of lost health but never below
        // MinKillCount; e.g. base 10, decrease 2 and 3 lost health give 4, and with MinKillCount 5
        // the result is 5.
        get { return SkillProfile.KillCountDecreasePerLostHp == 0 ? 
            _requiredKillCount : 
            Mathf.Max(SkillProfile.MinKillCount, _requiredKillCount - SkillProfile.KillCountDecreasePerLostHp * Global.Instance.Character.LostHealth); 
        }
        set { _requiredKillCount = value; }
    }

    public bool IsAllowed
    {
        get
        {
            return GameModeController.Instance.CurrentGameMode == null 
                   || GameModeController.Instance.CurrentGameMode.BaseProfile.IsSkillsAllowed 
                   || SkillProfile.IsAllowedEverywhere;
        }
    }

    public string SkillName { get { return SkillProfile == null ? "empty_skill" : SkillProfile.name; } }

    public void OnKillEvent(int killCount = 1)
    {
        if (SkillProfile == null || SkillProfile.Buff == null)
        {
            return;
        }

        // Kills still add up while the buff runs, since only starting is blocked, so they carry
        // over into the next check after OnBuffComplete.
        KillCount += killCount;
        CheckSkill();
    }

    public void ResetKillCount()
    {
        KillCount = 0;
        IsSkillStarted = false;
        UpdateSkillGUI();
    }

    public void CheckSkill()
    {
        UpdateSkillGUI();

        if (!IsAllowed || IsSkillStarted)
        {
            return;
        }

        if (KillCount >= RequiredKillCount)
        {
            IsSkillStarted = true;
            KillCount = 0;
            var character = Global.Instance.Character;
            character.AddReadyBuff(SkillProfile.Buff, this);
            character.CurrentScoring.OnSkillCompete(SkillProfile);
        }
    }

    void UpdateSkillGUI()
    {
        if (_skillGUI == null)
        {
            return;
        }
        // The base required count is refreshed from EventController only while a GUI is attached;
        // CheckSkill calls this before comparing counts.
        RequiredKillCount = EventController.ProcessSkillKillCount(SkillProfile.KillCount, SkillProfile);
        // A required count of 0 shows as full.
        float percent = RequiredKillCount > 0
            ? KillCount/(float) RequiredKillCount
            : 1f;
        percent = Mathf.Min(1f, percent);

        _skillGUI.Percent = percent;
    }

    public void SetSkillGui(SkillGUI skillGUI)
    {
        _skillGUI = skillGUI;
    }

    public void OnBuffComplete()
    {
        IsSkillStarted = false;
        CheckSkill();
    }

    public void MakeSplash()
    {
        if(_skillGUI != null)
        {
            _skillGUI.MakeSplash();
        }
    }
}
