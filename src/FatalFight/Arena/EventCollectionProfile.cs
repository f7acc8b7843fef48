/*
 * Describes dated arena events, each with a date range, a set of arena profiles and display data.
 * An active event picks one arena per UTC day by rotating through its arenas. A shared collection
 * asset is loaded from Resources through a weak-reference wrapper and is validated whenever Unity
 * enables or disables it. Validation flows from the collection to each event, each arena and each
 * currently usable modifier, logging bad dates and clearing unused modifier parameters. Modifiers
 * derive their localized text, sprite name and colour from their type and X, and they count daily
 * usage in encrypted player prefs.
 */
namespace FatalFight.Arena
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using JetBrains.Annotations;

    using ZentaRia.Utility;

    using UniversalLib;

    using UnityEngine;
    using UnityEngine.Serialization;

    public class EventCollectionProfile : ScriptableObject
    {
        /// <summary>
        /// Created on the first read of Profile and reused afterwards. The lambda passed to the
        /// wrapper performs the Resources load.
        /// </summary>
        private static global::WeakReference<EventCollectionProfile> _profile;

        /// <summary>
        /// Empty by default, so Validate can loop over it without a null check.
        /// </summary>
        public Event[] Events = new Event[0];

        /// <summary>
        /// Returning _profile as the profile type relies on an implicit conversion from the
        /// weak-reference wrapper to EventCollectionProfile.
        /// </summary>
        public static EventCollectionProfile Profile
        {
            get
            {
                if (_profile == null)
                {
                    _profile = new global::WeakReference<EventCollectionProfile>(() => Resources.Load<EventCollectionProfile>("DesignData/Survival/ArenaEvents/EventCollectionProfile"));
                }

                return _profile;
            }
        }

        /// <summary>
        /// Each event checks its own dates and then validates its arenas, which in turn validate
        /// their usable modifiers.
        /// </summary>
        public void Validate()
        {
            foreach (var @event in Events)
            {
                @event.Validate();
            }
        }

        /// <summary>
        /// Validating on disable as well as on enable means bad dates are reported both when the
        /// asset loads and when it unloads.
        /// </summary>
        private void OnDisable()
        {
            Validate();
        }

        private void OnEnable()
        {
            Validate();
        }

        /// <summary>
        /// Parses month/day/year text with the invariant culture, so the device locale cannot swap
        /// day and month. An impossible date such as day 31 of month 2 fails the parse and returns
        /// null instead of throwing. For example, day 5, month 3 and year 2016 produce the text
        /// 3/5/2016 GMT.
        /// </summary>
        private static DateTime? GetDate(int day, int month, int year)
        {
            DateTime value;
            if (!DateTime.TryParse($"{month}/{day}/{year} GMT", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
            {
                return null;
            }

            return value;
        }
        /// <summary>
        /// A single arena rule. Type selects the effect, and X and Y are its parameters. Validate
        /// clears Y, and sometimes X as well, for types that do not use them.
        /// </summary>
        [Serializable]
        public class Modifier
        {
            public ModifierType Type;
            public float X;
            public float Y;
            
            /// <summary>
            /// Excluded from serialization, so the asset never stores this flag.
            /// </summary>
            [NonSerialized]
            public bool WasUsed;

            /// <summary>
            /// Zero means there is no daily cap. Any positive value limits how many uses per day
            /// CanBeUsed allows.
            /// </summary>
            [UnityEngine.SerializeField]
            private int _maxUsagesPerDay;
            
            /// <summary>
            /// The key holds the modifier's type and the current UTC day, so the usage count starts
            /// again at zero each day. The editor uses the local clock's UTC time instead of TimeUtility.
            /// </summary>
            private string TodayUsageKey => $"ModifierUsages {Type} {(Application.isEditor ? DateTime.UtcNow : TimeUtility.UtcNow).Date.ToFileTime()}";

            /// <summary>
            /// Both reading and writing go through today's key, so a new UTC day reads a different
            /// entry than the previous day's count.
            /// </summary>
            public int UsagesToday
            {
                get
                {
                    return EncryptedPlayerPrefs.GetObject<int>(TodayUsageKey);
                }

                set
                {
                    EncryptedPlayerPrefs.SetObject(TodayUsageKey, value);
                }
            }

            /// <summary>
            /// Usable when there is no cap or today's count is below the cap. For example, a cap of
            /// 3 with 3 uses today gives false. On Steam builds, the stamina restore chance type is
            /// never usable.
            /// </summary>
            public bool CanBeUsed => (_maxUsagesPerDay == 0 || UsagesToday < _maxUsagesPerDay)
                                     && (!BuildSettings.AppVersionProfile.IsSteam || Type != ModifierType.StaminaRestoreChance);

            /// <summary>
            /// Adjusts X before filling the template. Kill-count multipliers at or below 1 are
            /// mirrored around 1, so 0.8 becomes 1.2. Negative health additions lose their sign.
            /// The stamina chance gets 1 added, so 0.3 becomes 1.3 and then shows as 30%.
            /// </summary>
            public string Description
            {
                get
                {
                    var x = X;
                    if (Type == ModifierType.SkillKillCountMultiplier && X <= 1)
                    {
                        x = 2 - x;
                    }

                    if (Type == ModifierType.HealthAdd && X < 0)
                    {
                        x = -x;
                    }

                    if (Type == ModifierType.StaminaRestoreChance)
                    {
                        x++;
                    }

                    // {X%} and {Y%} print value times 100 minus 100, rounded, so 1.25 shows as
                    // 25%. Y is used unchanged, while {X} shows the adjusted x.
                    var text = Localization.Get(DescriptionKey).Replace("{X}", x.ToString()).Replace("{Y}", Y.ToString()).Replace("{X%}", Mathf.RoundToInt(x * 100 - 100) + "%").Replace("{Y%}", Mathf.RoundToInt(Y * 100 - 100) + "%");
                    return text;
                }
            }

            /// <summary>
            /// The health and kill-count types choose between two keys by X, using the same
            /// thresholds as Description. Unknown types return a fixed string that Description
            /// still passes to Localization.Get.
            /// </summary>
            private string DescriptionKey
            {
                get
                {
                    switch (Type)
                    {
                        case ModifierType.ActiveSkillBlock:
                            return "modifier_descr_active_skill_block";
                        case ModifierType.BoosterBlock:
                            return "modifier_descr_booster_block";
                        case ModifierType.CustomizationBlock:
                            return "modifier_descr_customization_block";
                        case ModifierType.EnemyDamageAdd:
                            return "modifier_descr_enemy_damage_add";
                        case ModifierType.EnemySpeedMultiplier:
                            return "modifier_descr_enemy_speed_multiplier";
                        case ModifierType.GoldGainOnScoreReached:
                            return "modifier_descr_gold_gain_on_score_reached";
                        case ModifierType.HealthAdd:
                            // An X of exactly zero selects the removal key.
                            return X > 0 ? "modifier_descr_health_add" : "modifier_descr_health_remove";
                        case ModifierType.HealthAddForPassiveSkill:
                            return "modifier_descr_health_add_for_passive_skill";
                        case ModifierType.HealthRestoreOnSkill:
                            return "modifier_descr_health_restore_on_skill";
                        case ModifierType.PassiveSkillBlock:
                            return "modifier_descr_passive_skill_block";
                        case ModifierType.SilverMultiplier:
                            return "modifier_descr_silver_multiplier";
                        case ModifierType.SkillKillCountMultiplier:
                            // An X of exactly 1 takes the faster key. Description mirrors it to 1,
                            // which prints as 0%.
                            return X > 1 ? "modifier_descr_skill_kill_count_multiplier_slower" : "modifier_descr_skill_kill_count_multiplier_faster";
                        case ModifierType.StaminaRestoreChance:
                            return "modifier_descr_stamina_restore_chance";
                        default:
                            return "No description";
                    }
                }
            }

            /// <summary>
            /// Names are used exactly as written, spelling included. Unknown types fall back to the
            /// play-button sprite name.
            /// </summary>
            public string SpriteName
            {
                get
                {
                    switch (Type)
                    {
                        case ModifierType.ActiveSkillBlock:
                            return "-X-to-Active-skills";
                        case ModifierType.BoosterBlock:
                            return "Boosters-OFF";
                        case ModifierType.CustomizationBlock:
                            return "Castomisation-OFF";
                        case ModifierType.EnemyDamageAdd:
                            return "+X-Tough-Enemies";
                        case ModifierType.EnemySpeedMultiplier:
                            return "+X-Enemies-speed";
                        case ModifierType.GoldGainOnScoreReached:
                            return "+X-Gold";
                        case ModifierType.HealthAdd:
                            return X > 0 ? "+X-to-Health" : "-X-to-Helth";
                        case ModifierType.HealthAddForPassiveSkill:
                            return "+X-to-Health-Passive-skill";
                        case ModifierType.HealthRestoreOnSkill:
                            return "+X-to-Health-Active-skill";
                        case ModifierType.PassiveSkillBlock:
                            return "Passive-Skills-OFF";
                        case ModifierType.SilverMultiplier:
                            return "+X-Silver";
                        case ModifierType.SkillKillCountMultiplier:
                            return X > 1 ? "-X-to-Skill-time" : "+X-to-Skill-time";
                        case ModifierType.StaminaRestoreChance:
                            return "+X-Stummina";
                        default:
                            return "_0001_Play_Btn";
                    }
                }
            }

            /// <summary>
            /// Blocks and enemy boosts are red, and the remaining listed types are green. HealthAdd
            /// and SkillKillCountMultiplier switch colour by X, using the same thresholds as their
            /// description keys.
            /// </summary>
            public Color Color
            {
                get
                {
                    var green = new Color32(177, 221, 3, 255);
                    var red = new Color32(220, 30, 30, 255);
                    switch (Type)
                    {
                        case ModifierType.EnemySpeedMultiplier:
                        case ModifierType.EnemyDamageAdd:
                        case ModifierType.ActiveSkillBlock:
                        case ModifierType.PassiveSkillBlock:
                        case ModifierType.CustomizationBlock:
                        case ModifierType.BoosterBlock:
                            return red;
                        case ModifierType.SilverMultiplier:
                        case ModifierType.StaminaRestoreChance:
                        case ModifierType.HealthAddForPassiveSkill:
                        case ModifierType.HealthRestoreOnSkill:
                        case ModifierType.GoldGainOnScoreReached:
                            return green;
                        case ModifierType.HealthAdd:
                            return X > 0 ? green : red;
                        case ModifierType.SkillKillCountMultiplier:
                            return X > 1 ? red : green;
                        default:
                            return Color.white;
                    }
                }
            }
            
            /// <summary>
            /// Value types keep only X, and block types keep neither parameter.
            /// GoldGainOnScoreReached and unknown types are left untouched, with both X and Y kept.
            /// </summary>
            public void Validate()
            {
                switch (Type)
                {
                    case ModifierType.SilverMultiplier:
                    case ModifierType.StaminaRestoreChance:
                    case ModifierType.HealthAdd:
                    case ModifierType.HealthAddForPassiveSkill:
                    case ModifierType.SkillKillCountMultiplier:
                    case ModifierType.HealthRestoreOnSkill:
                    case ModifierType.EnemySpeedMultiplier:
                    case ModifierType.EnemyDamageAdd:
                        Y = 0;
                        break;
                    case ModifierType.ActiveSkillBlock:
                    case ModifierType.PassiveSkillBlock:
                    case ModifierType.CustomizationBlock:
                    case ModifierType.BoosterBlock:
                        X = 0;
                        Y = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Explicit numbers pin each value, because Unity stores enum fields as integers.
        /// Renumbering would change what existing assets mean.
        /// </summary>
        public enum ModifierType
        {
            SilverMultiplier = 0,

            StaminaRestoreChance = 1,

            HealthAdd = 2,

            HealthAddForPassiveSkill = 3,

            SkillKillCountMultiplier = 4,

            HealthRestoreOnSkill = 5,

            GoldGainOnScoreReached = 6,

            EnemySpeedMultiplier = 7,

            EnemyDamageAdd = 8,

            ActiveSkillBlock = 9, 

            PassiveSkillBlock = 10,

            CustomizationBlock = 11,

            BoosterBlock = 12,
        }

        /// <summary>
        /// Pairs a survival profile with one arena's modifiers. The FormerlySerializedAs attributes
        /// keep data that was saved under older field names.
        /// </summary>
        [Serializable]
        public class Arena
        {
            [SerializeField]
            [UsedImplicitly(ImplicitUseKindFlags.Assign)]
            [FormerlySerializedAs("_serializedSurvivalProfile")]
            private SurvivalProfile _survivalProfile;
            [SerializeField]
            [UsedImplicitly(ImplicitUseKindFlags.Assign)]
            [FormerlySerializedAs("Modifiers")]
            [FormerlySerializedAs("_modifiers")]
            [PlatformSpecific]
            public Modifier[] AllMmodifiers = new Modifier[0];
            
            /// <summary>
            /// Filters lazily on each enumeration, so the result follows the current daily usage
            /// counts.
            /// </summary>
            public IEnumerable<Modifier> ActiveModifiers => AllMmodifiers.Where(m => m.CanBeUsed);
            
            public SurvivalProfile SurvivalProfile => _survivalProfile;

            /// <summary>
            /// Only modifiers usable right now are validated. Ones capped for today, or barred on
            /// Steam, keep their stored X and Y.
            /// </summary>
            public void Validate()
            {
                foreach (var modifier in ActiveModifiers)
                {
                    modifier.Validate();
                }
            }
        }

        /// <summary>
        /// An event is active on every UTC day from its start date to its end date, both inclusive.
        /// Its arenas come from the referenced arena profiles.
        /// </summary>
        [Serializable]
        public class Event
        {
            [SerializeField]
            private ArenaProfile[] _arenaProfiles = new ArenaProfile[0];
            [SerializeField]
            private int _dayStart = 1;
            [SerializeField]
            private int _monthStart = 1;
            [SerializeField]
            private int _yearStart = 2015;
            [SerializeField]
            private int _dayEnd = 1;
            [SerializeField]
            private int _monthEnd = 1;
            [SerializeField]
            private int _yearEnd = 2020;
            public string NameKey;
            public string IconSpriteName;
            /// <summary>
            /// Builds a new array on every access.
            /// </summary>
            public Arena[] Arenas => _arenaProfiles.Select(p => p.Arena).ToArray();
            /// <summary>
            /// An invalid start date becomes DateTime.MinValue, so the lower bound always passes.
            /// </summary>
            private DateTime StartDate => GetDate(_dayStart, _monthStart, _yearStart)?? DateTime.MinValue;

            /// <summary>
            /// An invalid end date also becomes DateTime.MinValue, which keeps the event from ever
            /// being active.
            /// </summary>
            private DateTime EndDate => GetDate(_dayEnd, _monthEnd, _yearEnd)?? DateTime.MinValue;

            /// <summary>
            /// Compares calendar dates only, so the end day counts in full.
            /// </summary>
            public bool IsActive
            {
                get
                {
                    var utcNow = TimeUtility.UtcNow.Date;
                    return utcNow >= StartDate && utcNow <= EndDate;
                }
            }

            public Arena ActiveArena
            {
                get
                {
                    if (!IsActive)
                    {
                        return null;
                    }

                    var arenas = Arenas;
                    if (arenas.Length == 0)
                    {
                        return null;
                    }

                    // Rotates by whole days since the start. For example, three arenas with a
                    // start ten days ago give index 10 % 3 = 1. IsActive has already ensured that
                    // today is not before the start.
                    var day = (int)(TimeUtility.UtcNow.Date - StartDate).TotalDays;
                    return arenas[day % arenas.Length];
                }
            }

            /// <summary>
            /// Logs bad dates without stopping, then validates every arena even when a date failed.
            /// </summary>
            public void Validate()
            {
                if (GetDate(_dayStart, _monthStart, _yearStart) == null)
                {
                    Debug.LogError("Error in start date in Event ");
                }

                if (GetDate(_dayEnd, _monthEnd, _yearEnd) == null)
                {
                    Debug.LogError("Error in end date in Event ");
                }

                foreach (var arena in Arenas)
                {
                    arena.Validate();
                }
            }
        }
    }
}
