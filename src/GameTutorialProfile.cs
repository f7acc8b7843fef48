/*
 * A ScriptableObject asset holding the tutorial's fade level and fade durations, plus a list of
 * per-note settings: note type, appear time, hold duration, several flags and a message key.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameTutorialProfile : ScriptableObject
{
	[System.Serializable]
	public class NoteConfig
	{
		public GameTuturialController.NoteType NoteType;
		public float AppearTime;
		public float HoldDuration;
		public bool WaitForTouch;
		public bool  LockGame;
		public bool LockInput;
		public bool highlightHitRange;
		public bool NextHitCritical;
		public string MessageKey;
	}
	
	
	public float FadeLevel = 0.5f;
	public float FadeInDuration = 0.3f;
	public float FadeOutDuration = 0.2f;
	
	public List<NoteConfig> Notes = new List<NoteConfig>();
		 
}
