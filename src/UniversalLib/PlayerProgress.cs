/*
 * Extends the shared progress with device-side player state and with reading of the older XML save
 * format. The currency properties are views of the base class's consumable dictionary, so they go
 * through its key and always read plain numbers, encoded store or not. DeserializeXml reads the
 * root with XmlSerializer while skipping dictionaries and key-value lists, runs OnDeserialized,
 * and then fills the level results by hand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace UniversalLib
{
    /// <summary>
    /// The whole saved state of a player. Lives, amulets and stamina are consumables too, so
    /// LivesCount and GetConsumable(ConsumableType.Live) are one value.
    /// </summary>
    [Serializable]
    public class PlayerProgress : PlayerProgressBase
    {
        /// <summary>
        /// SkillSlots is this base plus ExternalSkillSlots, so AddExternalSkillSlot can raise it
        /// from 3 to at most 5. Only that method caps the count; a value set directly or loaded
        /// from a save is used as it is.
        /// </summary>
        private const int BaseSkillSlots = 3;
        private const int MaxExternalSkillSlots = 2;

        public string PlayerId;

        public int GloryAmount;
        public int ExternalSkillSlots;

        public bool InfinityLives;
        public bool GameRated;

        public DateTime LastLiveUpdateTime;
        public DateTime LastStaminaUpdateTime;

        public List<string> OpenedSkills = new List<string>();

        /// <summary>
        /// Skill names in slot order.
        /// </summary>
        public List<string> SelectedSkillsModifiable = new List<string>();

        public List<string> InvitedFacebookFriendsIds = new List<string>();
        public List<ProductType> RestoredProducts = new List<ProductType>();
        public List<KeyValuePair<ArenaStats, int>> ArenaStatistics = new List<KeyValuePair<ArenaStats, int>>();

        public PlayerProgress()
        {
        }

        public PlayerProgress(string playerId)
        {
            PlayerId = playerId;
        }

        public int LivesCount
        {
            get { return GetConsumable(ConsumableType.Live); }
            set { SetConsumable(ConsumableType.Live, value); }
        }

        public int ExtraAmulets
        {
            get { return GetConsumable(ConsumableType.Amulet); }
            set { SetConsumable(ConsumableType.Amulet, value); }
        }

        public int StaminaAmount
        {
            get { return GetConsumable(ConsumableType.Stamina); }
            set { SetConsumable(ConsumableType.Stamina, value); }
        }

        public int ExtraStaminaAmount
        {
            get { return GetConsumable(ConsumableType.ExtraStamina); }
            set { SetConsumable(ConsumableType.ExtraStamina, value); }
        }

        public int SkillSlots
        {
            get { return BaseSkillSlots + ExternalSkillSlots; }
        }

        /// <summary>
        /// Sum of the best scores of all levels.
        /// </summary>
        public int Score
        {
            // Null level entries are skipped: with levels scoring 120 and 80 plus one null entry,
            // the total is 200. The int Sum is checked, so a total past int.MaxValue throws
            // OverflowException.
            get { return Progress.Values.Where(l => l != null).Sum(l => l.Score); }
        }

        public void AddExternalSkillSlot()
        {
            // Capped at two: from 2 a further call leaves 2, and SkillSlots stays at 5.
            ExternalSkillSlots = Math.Min(ExternalSkillSlots + 1, MaxExternalSkillSlots);
        }

        /// <summary>
        /// Levels without a result are not saved or sent.
        /// </summary>
        public void OnSerializing()
        {
            RemoveEmptyLevels();
        }

        public override void OnDeserialized()
        {
            // The base makes Progress, the shop items and the consumables. The lists below belong
            // to this class and get empty ones when a save lacks them.
            base.OnDeserialized();

            if (OpenedSkills == null)
            {
                OpenedSkills = new List<string>();
            }

            if (SelectedSkillsModifiable == null)
            {
                SelectedSkillsModifiable = new List<string>();
            }

            if (InvitedFacebookFriendsIds == null)
            {
                InvitedFacebookFriendsIds = new List<string>();
            }

            if (RestoredProducts == null)
            {
                RestoredProducts = new List<ProductType>();
            }

            if (ArenaStatistics == null)
            {
                ArenaStatistics = new List<KeyValuePair<ArenaStats, int>>();
            }
        }

        /// <summary>
        /// Reads a save of the XML format used before the JSON one. Its root holds the plain values
        /// and the currency properties; the level results sit under a Progress element, one
        /// LevelProgressData element a level.
        /// </summary>
        public static PlayerProgress DeserializeXml(string xml)
        {
            XDocument document = XDocument.Parse(xml);

            PlayerProgress progress;
            // With no root attribute given, XmlSerializer expects the root element to be named
            // after the type, PlayerProgress.
            var serializer = new XmlSerializer(typeof(PlayerProgress), LegacyXmlOverrides());
            using (var reader = document.CreateReader())
            {
                progress = (PlayerProgress) serializer.Deserialize(reader);
            }

            // Runs before the level loop, so the levels added below never pass through
            // RemoveEmptyLevels; the null check before each add keeps them non-null.
            progress.OnDeserialized();

            // XDocument.Parse throws on input without a root element, so Root is set here. A save
            // without a Progress element simply gets no levels.
            XElement levels = document.Root.Element("Progress");
            if (levels != null)
            {
                foreach (XElement level in levels.Elements())
                {
                    // Each child's own element name is used as the root, so level elements of any
                    // name are read. A new serializer is built for every element.
                    var levelSerializer = new XmlSerializer(typeof(LevelProgressData), new XmlRootAttribute(level.Name.LocalName));
                    using (var reader = level.CreateReader())
                    {
                        var data = (LevelProgressData) levelSerializer.Deserialize(reader);
                        if (data != null && data.LevelName != null)
                        {
                            // Keyed by the LevelName inside the element, not by the element name.
                            // A later element with the same LevelName overwrites an earlier one,
                            // and elements without a LevelName are dropped.
                            progress.Progress[data.LevelName] = data;
                        }
                    }
                }
            }

            return progress;
        }

        /// <summary>
        /// XmlSerializer cannot read dictionaries or key-value pairs, and the consumables are
        /// read through the currency properties, so these members are left to the code above.
        /// </summary>
        private static XmlAttributeOverrides LegacyXmlOverrides()
        {
            var overrides = new XmlAttributeOverrides();
            // DeclaredOnly makes each type report only its own members, so the base and the
            // derived class are both walked. CustomizationShopItems is serialized as a nested
            // object, so its members get the same check.
            foreach (Type type in new[] { typeof(PlayerProgressBase), typeof(PlayerProgress), typeof(CustomizationShopItems) })
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                IEnumerable<MemberInfo> members = type.GetFields(flags).Cast<MemberInfo>().Concat(type.GetProperties(flags));
                foreach (MemberInfo member in members)
                {
                    Type memberType = member is FieldInfo ? ((FieldInfo) member).FieldType : ((PropertyInfo) member).PropertyType;
                    // True for a generic type whose first type argument is a KeyValuePair, such as
                    // List<KeyValuePair<ArenaStats, int>>. A Dictionary is caught by the
                    // IDictionary test instead.
                    bool keyValuePairs = memberType.IsGenericType && memberType.GetGenericArguments()[0].IsGenericType
                        && memberType.GetGenericArguments()[0].GetGenericTypeDefinition() == typeof(KeyValuePair<,>);
                    // Ignoring ConsumablesKey keeps it at 0 while the currency setters run, so the
                    // amounts read from XML are stored plain.
                    if (typeof(IDictionary).IsAssignableFrom(memberType) || keyValuePairs || member.Name == "ConsumablesKey")
                    {
                        overrides.Add(type, member.Name, new XmlAttributes { XmlIgnore = true });
                    }
                }
            }

            return overrides;
        }
    }
}
