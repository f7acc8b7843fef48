/*
 * ISerializer built on Newtonsoft.Json, shared through a lazily created Instance and one static
 * settings object. The byte methods go through UTF-16 text (Encoding.Unicode), so they read and
 * write UTF-16 bytes and not UTF-8. The settings write full type names for every object, read
 * dates in either ISO or JavaScript Date form, and serialize only the fields chosen by
 * FieldsOnlyResolver. Parse errors are logged and marked handled instead of being thrown.
 */
using System;
using UniversalLib;
using UnityEngine;
using System.Text;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using System.Xml.Serialization;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Converters;

namespace FatalFight
{
    public class JsonSerializer : ISerializer
    {
        /// <summary>
        /// TypeNameHandling.All writes and reads a $type entry for every object, so renaming or
        /// moving a serialized type stops old data from loading into it.
        /// </summary>
        private static Newtonsoft.Json.JsonSerializerSettings _settings = new Newtonsoft.Json.JsonSerializerSettings
        {
            TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All,
            Error = JsonErrorHandler,
            Converters = new JsonConverter[] { new UniversalDateTimeConverter() },
            ContractResolver = new FieldsOnlyResolver()
        };

        private static JsonSerializer _instance;
        public static JsonSerializer Instance { get { return _instance ?? (_instance = new JsonSerializer()); } }

        public T DeserializeText<T>(string text)
        {
            // hack hack hack this should go in later versions
            text = text.Replace("FatalFightUniversalLib", "UniversalLib");
            
            return JsonConvert.DeserializeObject<T>(text, _settings);
        }

        public string SerializeText<T>(T obj)
        {
            // The text form is indented, while SerializeToBytes uses Formatting.None.
            return JsonConvert.SerializeObject(obj, Formatting.Indented, _settings);
        }

        public T DeserializeBytes<T>(byte[] data)
        {
            // Expects UTF-16 bytes as written by SerializeToBytes; UTF-8 input would decode to the
            // wrong characters.
            string stringData = Encoding.Unicode.GetString(data, 0, data.Length);
            return DeserializeText<T>(stringData);
        }

        public byte[] SerializeToBytes<T>(T obj)
        {
            string text = JsonConvert.SerializeObject(obj, Formatting.None, _settings);
            return Encoding.Unicode.GetBytes(text);
        }

        private static void JsonErrorHandler(object sender, ErrorEventArgs errorEventArgs)
        {
            // Setting Handled makes Newtonsoft skip the failing member and continue, so bad input
            // can produce an object with some fields left at their defaults instead of an
            // exception.
            Debug.LogError("Json error in RpcMessageUtility: " + errorEventArgs.ErrorContext.Error);
            errorEventArgs.ErrorContext.Handled = true;
        }

        private class UniversalDateTimeConverter : DateTimeConverterBase
        {
            private readonly DateTimeConverterBase _jsConverter = new JavaScriptDateTimeConverter();
            private readonly DateTimeConverterBase _isoConverter = new IsoDateTimeConverter { Culture = System.Globalization.CultureInfo.InvariantCulture, DateTimeFormat = "o" };

            public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
            {
                // Dates are always written in the round-trip "o" ISO format with invariant
                // culture.
                _isoConverter.WriteJson(writer, value, serializer);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
            {
                // A JSON constructor token named Date goes to the JavaScript converter, and every
                // other token goes to the ISO converter.
                var converter = reader.TokenType == Newtonsoft.Json.JsonToken.StartConstructor && string.Compare(reader.Value.ToString(), "Date", StringComparison.Ordinal) == 0
                    ? _jsConverter
                    : _isoConverter;
                return converter.ReadJson(reader, objectType, existingValue, serializer);
            }
        }
        private class FieldsOnlyResolver : DefaultContractResolver
        {
            public FieldsOnlyResolver()
            {
                // Adds non-public members to the reflection search, so private fields marked
                // SerializeField are seen.
                DefaultMembersSearchFlags |= BindingFlags.NonPublic;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                // Properties stay in the contract, but ShouldSerialize affects only writing, so
                // they are never written yet can still be filled when reading.
                property.ShouldSerialize = o => ShouldSerialize(member);
                return property;
            }

            private static bool ShouldSerialize(MemberInfo memberInfo)
            {
                var field = memberInfo as FieldInfo;
                if (field == null)
                {
                    return false;
                }

                // A field is written when it is public or has SerializeField and carries neither
                // XmlIgnore nor NonSerialized. For example, a private [SerializeField] field is
                // written, and a public [NonSerialized] field is not.
                return (field.IsPublic || field.GetCustomAttributes(typeof(SerializeField), true).Count() != 0)
                    && field.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Count() == 0
                    && field.GetCustomAttributes(typeof(NonSerializedAttribute), true).Count() == 0;
            }
        }
    }
}
