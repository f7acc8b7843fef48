/*
 * Passes player action types into a ComboTree and rewards each completed combo with a buff and a
 * scoring event on the current character. Start publishes the static Instance and builds the tree
 * from combo profiles found under Resources. Update advances the tracer timers with time-warped
 * delta time. Iterate forwards an action only when no tutorial is running, combos are allowed and
 * a character exists. Matched combos are applied after a 0.1 s coroutine delay.
 */
using System.Collections;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class ComboController : MonoBehaviour, IBuffStarter {
    private ComboTree _comboTree = new ComboTree();

    public static ComboController Instance { get; private set; }

    // unity
    private void Start()
    {
        Instance = this;
        LoadCombos();
    }

    // unity
    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    // unity
    private void Update()
    {
        // Tracer timers use the character time-warp factor, so when time is slowed, timed combos
        // allow more real time to finish.
        float deltaTime = Time.deltaTime * TimeWarpContoller.Instance.CharacterTimeWarpFactor;
        _comboTree.Update(deltaTime);
    }

    public void Iterate(ComboProfile.ComboAction.ActionType actionType)
    {
        if (GameTuturialController.Instance != null)
        {
            return;
        }

        var currentMode = GameModeController.Instance.CurrentGameMode;
        // Because && binds tighter than ||, this returns when the current mode disallows combos,
        // and also whenever AbstractBuff.CalculateKilledUnitsAll is false, regardless of mode.
        if (currentMode != null && currentMode.BaseProfile.IsCombosAllowed == false || AbstractBuff.CalculateKilledUnitsAll == false)
        {
            return;
        }

        if (Global.Instance.Character == null)
        {
            return;
        }

        ICollection<ComboProfile> executedCombos = _comboTree.IterateAction(actionType);
        if (executedCombos != null)
        {
            // The coroutine runs on this component, so deactivating its GameObject or destroying
            // it within 0.1 s drops the pending combos.
            StartCoroutine(DelayExecuteCombos(executedCombos));
        }
    }

    private IEnumerator DelayExecuteCombos(ICollection<ComboProfile> combos)
    {
        yield return new WaitForSeconds(0.1f);

        foreach (ComboProfile comboProfile in combos)
        {
            ExecuteCombo(comboProfile);
        }
    }

    public void ResetComboSequence()
    {
        _comboTree.ResetTracers();
    }

    private void ExecuteCombo(ComboProfile combo)
    {
        var character = Global.Instance.Character;
        character.AddReadyBuff(combo.Buff, this, false);
        character.CurrentScoring.OnComboComplete(combo);
    }

    private void LoadCombos()
    {
        // Replacing the tree discards any earlier tracers and profiles.
        _comboTree = new ComboTree();

        // Profiles without a Buff are filtered out because ExecuteCombo hands combo.Buff to the
        // character.
        ComboProfile[] comboProfiles = Resources.LoadAll<ComboProfile>("DesignData/Combos").Where(x => x.Buff != null).ToArray();
        comboProfiles = EventController.ProcessCombos(comboProfiles);
        foreach (ComboProfile comboProfile in comboProfiles)
        {
            _comboTree.AddComboProfile(comboProfile);
        }
    }


    public void OnBuffComplete()
    {
    }
}
