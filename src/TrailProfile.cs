/*
 * Designer data for weapon trails. Each TrailInfo names the buff, hit types and weapon profiles it
 * applies to, the trail prefabs, hit-effect swaps and optional custom colors. Default colors,
 * per-buff ColorExchange colors and scale growth settings sit alongside.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrailProfile : ScriptableObject
{
    [Serializable]
    public class TrailInfo
    {
        public string Name;
        public BuffProfile RequiredBuff;
        public List<Unit.HitType> HitTypes = new List<Unit.HitType>();
        public List<WeaponProfile> WeaponTypes = new List<WeaponProfile>();

        public List<GameObject> Trails = new List<GameObject>();
		public List<HitEffectExchange> FxExchanges = new List<HitEffectExchange>();

        public bool UseCustomColors;
        public Color CustomTintColor = Color.white;
        public Color CustomCoreColor = Color.white;
    }

	[Serializable]
	public class HitEffectExchange
	{
		/// <summary>
		/// A swap entry pairs an exchanged event with a normal one, which defaults to CommonHit.
		/// </summary>
		public FxEventMapProfile.FxEvent ExchangedEvent;
		public FxEventMapProfile.FxEvent NormalEvent = FxEventMapProfile.FxEvent.CommonHit;
	}

    [Serializable]
    public class ColorExchange
    {
        public BuffProfile Buff;
        public Color TintColor = Color.red;
        public Color CoreColor = Color.red;
    }

    public Color DefaultTintColor;
    public Color DefaultCoreColor;

    public float ExcalationScaleAdd = 0.5f;
    public float MaxExcalationScale = 3f;

    public List<TrailInfo> Trails = new List<TrailInfo>();
    public List<ColorExchange> CollorExchanges = new List<ColorExchange>();
}
