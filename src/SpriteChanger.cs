using FatalFight.Shop;
using UnityEngine;

/// <summary>
/// Its Start and Update bodies are empty.
/// </summary>
public class SpriteChanger : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

}
