/*
 * Serializable enemy definition: prefab, type, colour, shared and subboss profiles, and a list of
 * action types. It can build a fresh action sequence from that list and spawn an initialized enemy
 * from the prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EnemyProfile : ScriptableObject, IObjectProfile
{
    public GameObject EnemyPrefab;
    public Unit.UnitType EnemyType;
    public Color EnemyColor;
    public EnemyCommonProfile CommonProfile;
    public SubBossCommonProfile SubBossProfile;
    public EnemyActionType[] EnemyActionTypes;

    /// <summary>
    /// Builds a new list each call, in array order. It returns null if the array is null or any
    /// action fails to be created, discarding earlier results, and an empty list for an empty
    /// array.
    /// </summary>
    public List<EnemyActionBase> CreateSequence()
    {
        if(EnemyActionTypes == null)
            return null;

        List<EnemyActionBase> actionList = new List<EnemyActionBase>();
        foreach (EnemyActionType actionType in EnemyActionTypes)
        {
            EnemyActionBase action = EnemyActionType.CreateEnemyAction(actionType);
            if(action == null)
                return null;
            actionList.Add(action);
        }
        return actionList;
    }

    public GameObject CreateEnemy(Vector3 pos, Quaternion rotation)
    {
        if(EnemyPrefab == null)
            return null;
        GameObject enemy = GameObject.Instantiate(EnemyPrefab, pos, rotation);
        if(enemy == null)
            return null;
        // Adds an Enemy component when the prefab lacks one, so InitProfile always has a target on
        // the spawned object.
        Enemy script = enemy.GetComponent<Enemy>();
        if(script == null)
            script = enemy.AddComponent<Enemy>();
        script.InitProfile(this);
        return enemy;
    }
}
