/*
 * Rebuilds the active boosters on Reset: it destroys the old booster components, then creates one
 * booster for each non-null selected profile. Instance points at the most recently awakened
 * controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterController : MonoBehaviour
{
    public static BoosterController Instance { get; private set; }

    public List<AbstractBooster> Boosters = new List<AbstractBooster>();

    private void Awake()
    {
        Debug.Log("boosters ccreate");
        Instance = this;
    }

    public void Reset()
    {
        foreach (var booster in Boosters)
        {
            // DestroyImmediate runs each booster's OnDestroy at once, releasing its processors and
            // static Instance before replacements are created.
            if (booster != null)
                DestroyImmediate(booster);
        }
        Boosters.Clear();

        // With no game data or no selection, Reset returns with the list left empty.
        if (InGameData.Instance == null || InGameData.Instance.SelectedBoostersProfiles == null)
            return;

        foreach (var boosterProfile in InGameData.Instance.SelectedBoostersProfiles)
        {
            if (boosterProfile != null)
                Boosters.Add(boosterProfile.CreateBooster());
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
