// Part of the stand-in engine: Unity's serialization rules (which fields a prefab, an asset or a clone
// carries) and the deep copy that Instantiate makes of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		private static readonly Dictionary<Type, List<FieldInfo>> FieldsByType = new Dictionary<Type, List<FieldInfo>>();

		private static bool IsEngineBase(Type type)
		{
			return type == typeof(Object) || type == typeof(Component) || type == typeof(MonoBehaviour) || type == typeof(ScriptableObject)
				|| type == typeof(object) || type == typeof(ValueType);
		}

		private static bool IsMarkedSerializable(Type type)
		{
			return type.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static bool IsSerializableType(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (type.IsArray)
			{
				// Unlike Unity, which serializes no jagged arrays or nested lists, this accepts an
				// array or list whose elements are themselves arrays or lists, so such fields
				// count as serialized here.
				return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializableType(type.GetGenericArguments()[0]);
			}
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract && !IsMarkedSerializable(type))
			{
				return false;
			}
			if (type.IsValueType && type.Assembly == typeof(Object).Assembly)
			{
				return true;
			}
			return IsMarkedSerializable(type) && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>));
		}

		internal static bool IsSerialized(FieldInfo field)
		{
			return !field.IsStatic && !field.IsInitOnly && !field.IsLiteral && !field.IsDefined(typeof(NonSerializedAttribute), false)
				&& (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
				&& IsSerializableType(field.FieldType);
		}

		// The serialized fields of a type, its base classes' included.
		internal static List<FieldInfo> Fields(Type type)
		{
			if (FieldsByType.TryGetValue(type, out var cached))
			{
				return cached;
			}
			var fields = new List<FieldInfo>();
			for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				foreach (var field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (IsSerialized(field))
					{
						fields.Add(field);
					}
				}
			}
			FieldsByType[type] = fields;
			return fields;
		}

		// As Unity's serializer does when it creates or loads an object, a serialized array or list left
		// null is made empty.
		internal static void InitCollections(object target)
		{
			foreach (var field in Fields(target.GetType()))
			{
				var fieldType = field.FieldType;
				bool isList = fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>);
				if ((fieldType.IsArray || isList) && field.GetValue(target) == null)
				{
					field.SetValue(target, fieldType.IsArray ? Array.CreateInstance(fieldType.GetElementType(), 0) : Activator.CreateInstance(fieldType));
				}
			}
		}

		internal static FieldInfo FindField(Type type, string name)
		{
			foreach (var field in Fields(type))
			{
				if (field.Name == name)
				{
					return field;
				}
			}
			return null;
		}

		internal static void CopyFields(object source, object target, IDictionary<Object, Object> map)
		{
			foreach (var field in Fields(source.GetType()))
			{
				field.SetValue(target, Copy(field.GetValue(source), map, 0));
			}
		}

		internal static object Copy(object value, IDictionary<Object, Object> map, int depth)
		{
			// A null object in a field stays null in the copy. Unity's serializer instead gives a
			// field of a plain serializable class a new default instance when it clones.
			if (value == null)
			{
				return null;
			}
			if (value is Object reference)
			{
				return map != null && map.TryGetValue(reference, out var mapped) ? mapped : reference;
			}
			var type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType)
			{
				return value;
			}
			if (depth > 10)
			{
				return null;
			}
			if (value is Array array)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value)
				{
					list.Add(Copy(item, map, depth + 1));
				}
				return list;
			}
			object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
				? RuntimeHelpers.GetUninitializedObject(type)
				: Activator.CreateInstance(type, true);
			foreach (var field in Fields(type))
			{
				field.SetValue(instance, Copy(field.GetValue(value), map, depth + 1));
			}
			return instance;
		}
	}
}
