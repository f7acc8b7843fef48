/*
 * Defines the contract for game mode components: a lifecycle of Init with a profile, SetLevel,
 * Reset and Erase, plus display data, objective state and a kill-counting hook.
 */
using UnityEngine;

public abstract class AbstractGameMode : MonoBehaviour
{
	public abstract bool IsStartGameMode { get; set; }
	
	public abstract bool IsLevelObjectivesComplete { get; }
	
	public abstract string IconName { get; }
	
	public abstract string ModeName { get; }
	
	public abstract GameModeProfileBase BaseProfile { get; }
	
	public abstract Color UITint { get; }
	
	public abstract CommonMaterialPropertiesMap.SceneTypeMap.SceneMode SceneMode { get; }
	
    /// <summary>
    /// Defaults to false, so only modes that override it report kill counting as supported.
    /// </summary>
    public virtual bool CanCheckKillForCounter { get { return false; } }
	
	public abstract bool Init (GameModeProfileBase profile);

	public abstract void Erase ();

	public abstract bool CheckKillForCounter (IInteractiveObject interactiveObject);

	public abstract void SetLevel (LevelScenario levelScenario);
	
	public abstract void Reset ();
}
