// Part of the stand-in engine: reads the JSON form of assets, prefabs and scenes with Unity's
// serialization rules (public and [SerializeField] fields; "$type" names the class; a reference to
// another asset is its Resources path; "#Child/Path" points into the same prefab, "#/Root/Path" into the
// same scene; "...:TypeName" picks one component of that object). A prefab lists its GameObject tree: "name", "active", "layer", "tag", "localPosition",
// "localEulerAngles", "localScale", "components" (each with "$type") and "children".
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	internal static class AssetLoader
	{
		private static readonly Dictionary<string, Type> TypesByName = new Dictionary<string, Type>();

		private class Context
		{
			public string Source;
			public readonly List<GameObject> Roots = new List<GameObject>();
			public readonly List<KeyValuePair<Component, JObject>> Pending = new List<KeyValuePair<Component, JObject>>();
			public GameObject CurrentRoot;
		}

		private static bool _referencesLoaded;

		// Loads the program's assemblies (those beside it), so that their types can be named in assets.
		private static void LoadReferences()
		{
			_referencesLoaded = true;
			var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).Select(a => a.GetName().Name));
			foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				if (loaded.Contains(name))
				{
					continue;
				}
				try
				{
					Assembly.Load(new AssemblyName(name));
				}
				catch (Exception e) when (e is IOException || e is BadImageFormatException)
				{
				}
			}
		}

		internal static Type FindType(string name)
		{
			if (TypesByName.TryGetValue(name, out var cached))
			{
				return cached;
			}
			if (!_referencesLoaded)
			{
				LoadReferences();
			}
			Type found = null;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				found = assembly.GetType(name, false);
				if (found != null)
				{
					break;
				}
			}
			if (found == null)
			{
				var candidates = AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => !a.IsDynamic)
					.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
					.Where(t => t.Name == name || t.FullName.Replace('+', '.') == name)
					.ToList();
				found = candidates.FirstOrDefault(t => t.Assembly.GetName().Name == "Game") ?? candidates.FirstOrDefault();
			}
			TypesByName[name] = found;
			return found;
		}

		private static bool IsPrefab(JObject json)
		{
			var type = (string)json["$type"];
			return type == "GameObject" || type == "UnityEngine.GameObject" || json["components"] != null || json["children"] != null;
		}

		// created sees a data asset before its fields are set, so assets that refer to each other load
		// (as in Unity).
		internal static Object LoadAssetFile(string file, string assetName, Action<Object> created = null)
		{
			var json = JObject.Parse(File.ReadAllText(file));
			var context = new Context { Source = file };
			if (IsPrefab(json))
			{
				var go = BuildTree(json, null, assetName, context);
				FinishTrees(context);
				go.name = assetName;
				return go;
			}
			var asset = CreateAsset(json, typeof(Object), context, created);
			if (asset != null)
			{
				asset.name = assetName;
				if (asset is ScriptableObject so)
				{
					Lifecycle.SendAsset(so, "Awake");
					Lifecycle.SendAsset(so, "OnEnable");
				}
			}
			return asset;
		}

		// Builds a scene's root objects from a scene file ({"objects": [prefab-form objects]}), sets their
		// fields, then activates them, so that every Awake runs after all fields are set.
		internal static List<GameObject> BuildScene(string file)
		{
			var json = JObject.Parse(File.ReadAllText(file));
			var context = new Context { Source = file };
			foreach (JObject objectJson in (JArray)json["objects"])
			{
				BuildTree(objectJson, null, "GameObject", context);
			}
			FinishTrees(context);
			foreach (var root in context.Roots)
			{
				MakeSceneObject(root);
			}
			foreach (var root in context.Roots)
			{
				if (root.activeSelf)
				{
					Lifecycle.Activate(root);
				}
			}
			return context.Roots;
		}

		private static void MakeSceneObject(GameObject go)
		{
			go.isPrefabAsset = false;
			EngineLoop.Register(go);
			foreach (var child in go.transform.children)
			{
				MakeSceneObject(child.gameObject);
			}
		}

		private static GameObject BuildTree(JObject json, Transform parent, string defaultName, Context context)
		{
			var go = new GameObject((string)json["name"] ?? defaultName, true);
			if (parent == null)
			{
				context.Roots.Add(go);
			}
			else
			{
				go.transform.SetParent(parent, false);
			}
			if (json["active"] != null && !(bool)json["active"])
			{
				go.SetActiveWithoutMessages(false);
			}
			if (json["layer"] != null)
			{
				go.layer = (int)json["layer"];
			}
			if (json["tag"] != null)
			{
				go.tag = (string)json["tag"];
			}
			var transformJson = new JObject();
			foreach (var key in new[] { "localPosition", "localEulerAngles", "localScale" })
			{
				if (json[key] != null)
				{
					transformJson[key] = json[key];
				}
			}
			if (transformJson.Count > 0)
			{
				context.Pending.Add(new KeyValuePair<Component, JObject>(go.transform, transformJson));
			}
			if (json["components"] is JArray components)
			{
				foreach (JObject componentJson in components)
				{
					var typeName = (string)componentJson["$type"];
					var type = typeName == null ? null : FindType(typeName);
					if (type == null || !typeof(Component).IsAssignableFrom(type))
					{
						Debug.LogError("Unknown component type '" + typeName + "' in " + context.Source);
						continue;
					}
					var component = go.AddComponentWithoutMessages(type);
					context.Pending.Add(new KeyValuePair<Component, JObject>(component, componentJson));
				}
			}
			if (json["children"] is JArray children)
			{
				foreach (JObject childJson in children)
				{
					BuildTree(childJson, go.transform, "GameObject", context);
				}
			}
			return go;
		}

		private static void FinishTrees(Context context)
		{
			foreach (var pair in context.Pending)
			{
				context.CurrentRoot = pair.Key.transform.root.gameObject;
				Populate(pair.Key, pair.Value, context);
			}
			foreach (var root in context.Roots)
			{
				Blanks.Fill(root);
			}
		}

		private static Object CreateAsset(JObject json, Type expected, Context context, Action<Object> created = null)
		{
			var typeName = (string)json["$type"];
			var type = typeName == null ? expected : FindType(typeName);
			if (type == null || type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
			{
				Debug.LogError("Unknown asset type '" + typeName + "' in " + context.Source);
				return null;
			}
			var asset = (Object)Activator.CreateInstance(type, true);
			created?.Invoke(asset);
			Populate(asset, json, context);
			return asset;
		}

		private static void Populate(object target, JObject json, Context context)
		{
			var type = target.GetType();
			foreach (var property in json.Properties())
			{
				if (property.Name == "$type")
				{
					continue;
				}
				if (property.Name == "name" && target is Object asset && !(target is Component))
				{
					asset.name = (string)property.Value;
					continue;
				}
				var field = SerializedFields.FindField(type, property.Name);
				if (field != null)
				{
					field.SetValue(target, Convert(property.Value, field.FieldType, context));
					continue;
				}
				// Unity's serializer fills only fields, but here a key with no matching serialized
				// field falls back to a writable public property of the same name.
				var setter = type.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public);
				if (setter != null && setter.CanWrite)
				{
					setter.SetValue(target, Convert(property.Value, setter.PropertyType, context));
					continue;
				}
				// An unmatched key is logged as a warning here, while Unity drops unknown
				// serialized data without a message.
				Debug.LogWarning("No serialized field '" + property.Name + "' on " + type.FullName + " in " + context.Source);
			}
			// As in Unity, a serialized array or list that the data leaves out is empty, not null.
			SerializedFields.InitCollections(target);
		}

		private static object Convert(JToken token, Type type, Context context)
		{
			if (token == null || token.Type == JTokenType.Null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (token.Type == JTokenType.String)
				{
					return Reference((string)token, type, context);
				}
				if (token is JObject inline)
				{
					if (IsPrefab(inline))
					{
						Debug.LogError("A prefab cannot stand inline in " + context.Source);
						return null;
					}
					return CreateAsset(inline, type, context);
				}
			}
			if (type.IsEnum)
			{
				return token.Type == JTokenType.String ? Enum.Parse(type, (string)token) : Enum.ToObject(type, (long)token);
			}
			if (token is JArray array)
			{
				if (type.IsArray)
				{
					var elementType = type.GetElementType();
					var result = Array.CreateInstance(elementType, array.Count);
					for (int i = 0; i < array.Count; i++)
					{
						result.SetValue(Convert(array[i], elementType, context), i);
					}
					return result;
				}
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					var elementType = type.GetGenericArguments()[0];
					var list = (IList)Activator.CreateInstance(type);
					foreach (var item in array)
					{
						list.Add(Convert(item, elementType, context));
					}
					return list;
				}
				if (type.IsValueType && type.Assembly == typeof(Object).Assembly)
				{
					return VectorLike(array, type);
				}
			}
			// A Dictionary goes to Json.NET's own conversion here, though Unity's serializer does
			// not serialize dictionaries at all.
			if (token is JObject obj && !type.IsPrimitive && type != typeof(string)
				&& !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			{
				var actual = obj["$type"] != null ? FindType((string)obj["$type"]) ?? type : type;
				object instance = actual.IsValueType || actual.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
					? RuntimeHelpers.GetUninitializedObject(actual)
					: Activator.CreateInstance(actual, true);
				Populate(instance, obj, context);
				return instance;
			}
			return token.ToObject(type);
		}

		// Vector2/3/4, Quaternion, Color, Color32 and Rect written as arrays of numbers.
		private static object VectorLike(JArray array, Type type)
		{
			object instance = Activator.CreateInstance(type);
			var fields = type == typeof(Rect)
				? new[] { "x", "y", "width", "height" }
				: new[] { "x", "y", "z", "w" };
			if (type == typeof(Color) || type == typeof(Color32))
			{
				fields = new[] { "r", "g", "b", "a" };
				if (array.Count == 3)
				{
					type.GetField("a").SetValue(instance, type == typeof(Color) ? (object)1f : (object)(byte)255);
				}
			}
			for (int i = 0; i < array.Count && i < fields.Length; i++)
			{
				var member = type.GetField(fields[i]);
				if (member != null)
				{
					member.SetValue(instance, array[i].ToObject(member.FieldType));
				}
				else
				{
					var property = type.GetProperty(fields[i]);
					property.SetValue(instance, array[i].ToObject(property.PropertyType));
				}
			}
			return instance;
		}

		private static object Reference(string path, Type type, Context context)
		{
			if (path.Length == 0)
			{
				return null;
			}
			if (path[0] == '#')
			{
				Transform found;
				string inner = path.Substring(1);
				int colon = inner.LastIndexOf(':');
				if (colon >= 0)
				{
					// "#Path:ComponentType" names one component of the object.
					type = FindType(inner.Substring(colon + 1)) ?? type;
					inner = inner.Substring(0, colon);
				}
				if (inner.StartsWith("/"))
				{
					string[] parts = inner.Substring(1).Split(new[] { '/' }, 2);
					var root = context.Roots.FirstOrDefault(r => r.name == parts[0]);
					found = root == null ? null : parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
				}
				else
				{
					found = inner.Length == 0 ? context.CurrentRoot.transform : context.CurrentRoot.transform.Find(inner);
				}
				if (found == null)
				{
					Debug.LogError("Reference '" + path + "' not found in " + context.Source);
					return null;
				}
				if (type == typeof(GameObject))
				{
					return found.gameObject;
				}
				return Resources.As(found.gameObject, type);
			}
			var asset = Resources.As(Resources.Load(path), type);
			if (asset == null)
			{
				Debug.LogError("Asset '" + path + "' (" + type.Name + ") not found, referenced from " + context.Source);
			}
			return asset;
		}
	}
}
