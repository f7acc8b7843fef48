/*
 * MonoBehaviour whose Start and Update bodies are empty, adding no behavior.
 */
using UnityEngine;

public class GameLevel : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}
}
