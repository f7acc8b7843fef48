/*
 * Unity component whose Start and Update callbacks are both empty, so it does nothing at runtime.
 */
using UnityEngine;

public class EnemySequencer : MonoBehaviour 
{
	void Start () 
	{
	}
	
	void Update () 
	{
	}
}
