/*
 * Asset listing named hit action configs, each grouping lists of hit, hurt, block and death types;
 * HitReactionMapProfileDictionary indexes these configs by hit type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HitReactionMapProfile : ScriptableObject
{
	[Serializable]
	public class HitActionConfig
	{
		public string Name;
		public List<Unit.HitType> Hits = new List<Unit.HitType>();
		public List<Unit.HurtType> Hurts = new List<Unit.HurtType>();
		public List<Unit.BlockType> Blocks = new List<Unit.BlockType>();
		public List<Unit.DeathType> Deaths = new List<Unit.DeathType>();
	}

	public List<HitActionConfig> HitConfigs = new List<HitActionConfig>();
}
