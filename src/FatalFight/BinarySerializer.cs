/*
 * Turns an object graph into bytes and back. SerializeToBytes writes the header and then hands the
 * root object to WriteValue. WriteValue recurses into keys, values, items and fields.
 * DeserializeBytes checks the header and calls ReadValue, which has to take the same branches in
 * the same order to stay in step with the bytes. Each value is stored as a presence flag, then its
 * assembly-qualified type name, then its payload. SerializedFields is used on both sides, so the
 * writer and the reader agree on which fields an object has.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

namespace FatalFight
{
    /// <summary>
    /// Binary format of the saves written before the JSON one: a header, then each value with its
    /// type name. Objects keep the fields the JSON serializer keeps (public or [SerializeField],
    /// neither [XmlIgnore] nor [NonSerialized]), written by name.
    /// </summary>
    public class BinarySerializer : ISerializer
    {
        private static readonly byte[] Header = Encoding.ASCII.GetBytes("FFBIN1");

        public T DeserializeBytes<T>(byte[] data)
        {
            // Null input, input shorter than the header, or input with a different prefix is
            // rejected before anything is read.
            if (data == null || data.Length < Header.Length || !data.Take(Header.Length).SequenceEqual(Header))
            {
                throw new InvalidDataException("Data is not in the binary save format");
            }

            // The stream starts right after the header. Strings are read as UTF-8 to match the
            // writer.
            using (var reader = new BinaryReader(new MemoryStream(data, Header.Length, data.Length - Header.Length), Encoding.UTF8))
            {
                return (T) ReadValue(reader);
            }
        }

        public byte[] SerializeToBytes<T>(T obj)
        {
            using (var stream = new MemoryStream())
            {
                // Disposing the writer flushes it before ToArray runs, and ToArray still works on
                // a MemoryStream that has been closed.
                using (var writer = new BinaryWriter(stream, Encoding.UTF8))
                {
                    writer.Write(Header);
                    WriteValue(writer, obj);
                }

                return stream.ToArray();
            }
        }

        private static void WriteValue(BinaryWriter writer, object value)
        {
            // A null value takes one false byte and has no type name after it, so ReadValue gives
            // back null without reading further.
            if (value == null)
            {
                writer.Write(false);
                return;
            }

            writer.Write(true);
            Type type = value.GetType();
            // The reader finds the type again with Type.GetType. If a type is renamed or moved
            // after a save was written, loading that save fails with "Unknown type".
            writer.Write(type.AssemblyQualifiedName);

            if (type.IsEnum)
            {
                // Every enum is stored as a 64-bit integer, whatever its underlying type, and
                // Enum.ToObject turns it back into the enum type.
                writer.Write(Convert.ToInt64(value));
            }
            else if (type == typeof(string))
            {
                writer.Write((string) value);
            }
            else if (type == typeof(bool))
            {
                writer.Write((bool) value);
            }
            else if (type == typeof(int))
            {
                writer.Write((int) value);
            }
            else if (type == typeof(long))
            {
                writer.Write((long) value);
            }
            else if (type == typeof(float))
            {
                writer.Write((float) value);
            }
            else if (type == typeof(double))
            {
                writer.Write((double) value);
            }
            else if (type.IsPrimitive || type == typeof(decimal))
            {
                // Any other primitive, such as byte, short or char, and decimal are written as
                // invariant-culture text, so 1.5m becomes "1.5" whatever the device's locale is.
                writer.Write(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (type == typeof(DateTime))
            {
                // ToBinary keeps the DateTimeKind along with the ticks.
                writer.Write(((DateTime) value).ToBinary());
            }
            else if (type == typeof(TimeSpan))
            {
                writer.Write(((TimeSpan) value).Ticks);
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
            {
                // The pair is written as key then value, with no count.
                WriteValue(writer, type.GetProperty("Key").GetValue(value));
                WriteValue(writer, type.GetProperty("Value").GetValue(value));
            }
            else if (value is IDictionary)
            {
                var dictionary = (IDictionary) value;
                // A dictionary is its count followed by that many key, value pairs, one after the
                // other.
                writer.Write(dictionary.Count);
                foreach (DictionaryEntry entry in dictionary)
                {
                    WriteValue(writer, entry.Key);
                    WriteValue(writer, entry.Value);
                }
            }
            else if (value is IList)
            {
                var list = (IList) value;
                // Arrays count as IList and take this path; the reader builds them again from the
                // element type and the count.
                writer.Write(list.Count);
                foreach (object item in list)
                {
                    WriteValue(writer, item);
                }
            }
            else
            {
                List<FieldInfo> fields = SerializedFields(type).ToList();
                // Any other object is its field count followed by name, value pairs. The order
                // does not matter, because the reader matches fields by name.
                writer.Write(fields.Count);
                foreach (FieldInfo field in fields)
                {
                    writer.Write(field.Name);
                    WriteValue(writer, field.GetValue(value));
                }
            }
        }

        private static object ReadValue(BinaryReader reader)
        {
            if (!reader.ReadBoolean())
            {
                return null;
            }

            string typeName = reader.ReadString();
            Type type = Type.GetType(typeName);
            if (type == null)
            {
                throw new InvalidDataException("Unknown type in binary save: " + typeName);
            }

            // These branches follow WriteValue's order. If one path is read differently from how
            // it was written, every byte after it is misread.
            if (type.IsEnum)
            {
                return Enum.ToObject(type, reader.ReadInt64());
            }

            if (type == typeof(string))
            {
                return reader.ReadString();
            }

            if (type == typeof(bool))
            {
                return reader.ReadBoolean();
            }

            if (type == typeof(int))
            {
                return reader.ReadInt32();
            }

            if (type == typeof(long))
            {
                return reader.ReadInt64();
            }

            if (type == typeof(float))
            {
                return reader.ReadSingle();
            }

            if (type == typeof(double))
            {
                return reader.ReadDouble();
            }

            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(reader.ReadString(), type, System.Globalization.CultureInfo.InvariantCulture);
            }

            if (type == typeof(DateTime))
            {
                return DateTime.FromBinary(reader.ReadInt64());
            }

            if (type == typeof(TimeSpan))
            {
                return new TimeSpan(reader.ReadInt64());
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
            {
                object key = ReadValue(reader);
                object value = ReadValue(reader);
                // The pair is built through its (key, value) constructor.
                return Activator.CreateInstance(type, key, value);
            }

            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                // The dictionary type needs a public parameterless constructor.
                var dictionary = (IDictionary) Activator.CreateInstance(type);
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    object key = ReadValue(reader);
                    dictionary[key] = ReadValue(reader);
                }

                return dictionary;
            }

            // Arrays are checked before IList because Activator cannot make an array without a
            // length; the length is the count that was stored.
            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), reader.ReadInt32());
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(ReadValue(reader), i);
                }

                return array;
            }

            if (typeof(IList).IsAssignableFrom(type))
            {
                // A list type is created empty through its parameterless constructor and then
                // filled with Add.
                var list = (IList) Activator.CreateInstance(type);
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    list.Add(ReadValue(reader));
                }

                return list;
            }

            // A type without a parameterless constructor is made without one; the caller's
            // OnDeserialized then makes any collection the save lacks.
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            object obj = constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
            Dictionary<string, FieldInfo> fields = SerializedFields(type).ToDictionary(f => f.Name);
            int fieldCount = reader.ReadInt32();
            for (int i = 0; i < fieldCount; i++)
            {
                string name = reader.ReadString();
                // The value is read even when no field has its name, so the stream stays in step.
                // Fields that have been dropped are skipped, and fields the save lacks keep the
                // values the constructor gave them.
                object value = ReadValue(reader);
                FieldInfo field;
                if (fields.TryGetValue(name, out field))
                {
                    field.SetValue(obj, value);
                }
            }

            return obj;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Walks from the type up to object, most derived first. DeclaredOnly lists each field
            // once, and private fields of base classes are reached only through this walk.
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A field is kept if it is public or marked [SerializeField], and it is left
                    // out if it carries [XmlIgnore] or [NonSerialized].
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                        && !field.IsDefined(typeof(XmlIgnoreAttribute), true)
                        && !field.IsDefined(typeof(NonSerializedAttribute), true))
                    {
                        yield return field;
                    }
                }
            }
        }
    }
}
