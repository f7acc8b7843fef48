// Stand-in for FMOD's legacy Unity integration asset FMODAsset: a sound event asset referenced from
// profiles and prefabs; path is the event's path ("event:/...").
using UnityEngine;

public class FMODAsset : ScriptableObject
{
	public string path;
}
