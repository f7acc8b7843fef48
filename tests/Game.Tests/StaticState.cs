/*
 * Resets static fields between tests. The first Restore call runs the static constructors of every
 * non-generic type in the engine's and the game's assemblies. It then records each readable
 * non-constant static field's value, along with the items of arrays and of collections that have a
 * parameterless Clear. Each later call puts those items back into the same collection objects and
 * writes the saved value back into each field that is not readonly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Game.Tests
{
	// Puts the static state of the game and of the stand-in engine back as it was before the first test:
	// every static field gets its first value again, and a collection held there gets its first content.
	internal static class StaticState
	{
		private class Saved
		{
			public FieldInfo Field;
			public object Value;
			public object[] Content;
		}

		private static List<Saved> _saved;

		private static IEnumerable<Type> Types(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				// When some types fail to load, this keeps only the ones that did.
				return e.Types.Where(t => t != null);
			}
		}

		private static void Snapshot()
		{
			var assemblies = new[] { typeof(UnityEngine.Object).Assembly, typeof(global::GameLoader).Assembly };
			// Open generic types are skipped, since their static fields can't be read.
			var types = assemblies.SelectMany(Types).Where(t => !t.ContainsGenericParameters).ToList();
			foreach (var type in types)
			{
				try
				{
					// Running initializers first means the snapshot holds initialized values. A
					// type whose initializer throws is passed over here, and its fields then fail
					// GetValue and are skipped.
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				}
				catch (TypeInitializationException)
				{
				}
			}
			_saved = new List<Saved>();
			foreach (var type in types)
			{
				foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Constants have no storage to put back.
					if (field.IsLiteral)
					{
						continue;
					}
					object value;
					try
					{
						value = field.GetValue(null);
					}
					catch (Exception)
					{
						continue;
					}
					_saved.Add(new Saved { Field = field, Value = value, Content = Content(value) });
				}
			}
		}

		private static object[] Content(object value)
		{
			if (value is Array array)
			{
				return array.Cast<object>().ToArray();
			}
			if (value == null || value is string || !(value is IEnumerable enumerable))
			{
				return null;
			}
			// A collection without a parameterless Clear can't be refilled, so only its reference
			// is kept.
			return ClearMethod(value) == null ? null : enumerable.Cast<object>().ToArray();
		}

		private static MethodInfo ClearMethod(object collection)
		{
			return collection.GetType().GetMethod("Clear", Type.EmptyTypes);
		}

		private static void Refill(object collection, object[] content)
		{
			if (collection is Array array)
			{
				// An array keeps its length, so its saved items are copied back into the same
				// array.
				Array.Copy(content, array, content.Length);
				return;
			}
			ClearMethod(collection).Invoke(collection, null);
			if (content.Length == 0)
			{
				return;
			}
			if (collection is IDictionary dictionary)
			{
				foreach (var item in content)
				{
					var type = item.GetType();
					// The items were enumerated as boxed key-value pairs, so Key and Value are
					// read by reflection.
					dictionary[type.GetProperty("Key").GetValue(item)] = type.GetProperty("Value").GetValue(item);
				}
				return;
			}
			// Uses the first one-parameter Add the collection's type exposes.
			var add = collection.GetType().GetMethods().First(m => m.Name == "Add" && m.GetParameters().Length == 1);
			foreach (var item in content)
			{
				add.Invoke(collection, new[] { item });
			}
		}

		public static void Restore()
		{
			if (_saved == null)
			{
				Snapshot();
				return;
			}
			foreach (var saved in _saved)
			{
				if (saved.Content != null)
				{
					Refill(saved.Value, saved.Content);
				}
				// A readonly field can't be reassigned, so only its content refill takes effect.
				if (!saved.Field.IsInitOnly)
				{
					saved.Field.SetValue(null, saved.Value);
				}
			}
		}
	}
}
