// Stand-in for Unity's UnityEngine.GameObject: components, activation with Awake/OnEnable/OnDisable,
// layers and tags, and lookup by name among the scene's active objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;
		// A prefab asset loaded from Resources: it is not part of any scene and runs no messages.
		internal bool isPrefabAsset;
		private bool _activeSelf = true;
		private Transform _transform;

		/// <summary>
		/// Layer and tag are plain fields in this stub and take any value; Unity refuses a layer
		/// outside 0 to 31 and throws for a tag not defined in its tag manager.
		/// </summary>
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool prefabAsset)
		{
			this.name = name;
			isPrefabAsset = prefabAsset;
			_transform = new Transform();
			_transform.Attach(this);
			components.Add(_transform);
			if (!prefabAsset)
			{
				EngineLoop.Register(this);
			}
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isPrefabAsset)
				{
					return false;
				}
				for (var t = _transform; t != null; t = t.parent)
				{
					if (!t.gameObject._activeSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value || destroyed)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			bool isActive = activeInHierarchy;
			if (!wasActive && isActive)
			{
				Lifecycle.Activate(this);
			}
			else if (wasActive && !isActive)
			{
				Lifecycle.Deactivate(this);
			}
		}

		internal void SetActiveWithoutMessages(bool value)
		{
			_activeSelf = value;
		}

		public bool CompareTag(string value)
		{
			return tag == value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Neither DisallowMultipleComponent nor RequireComponent is checked here; Unity returns
		/// null for a second component whose type disallows multiples, and first adds the
		/// components that RequireComponent names.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			var component = AddComponentWithoutMessages(componentType);
			if (activeInHierarchy)
			{
				Lifecycle.Awake(component);
				Lifecycle.EnableIfActive(component);
			}
			return component;
		}

		internal Component AddComponentWithoutMessages(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType.IsInstanceOfType(_transform))
				{
					return _transform;
				}
				var replacement = (Transform)Activator.CreateInstance(componentType, true);
				replacement.Attach(this);
				replacement.TakeOver(_transform);
				components[components.IndexOf(_transform)] = replacement;
				_transform = replacement;
				return replacement;
			}
			var component = (Component)Activator.CreateInstance(componentType, true);
			SerializedFields.InitCollections(component);
			component.Attach(this);
			components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var result = new List<T>();
			CollectInChildren(this, includeInactive, result);
			return result.ToArray();
		}

		private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
		{
			if (!includeInactive && !go.activeInHierarchy && !go.isPrefabAsset)
			{
				return;
			}
			foreach (var c in go.components)
			{
				if (!c.destroyed && c is T t)
				{
					result.Add(t);
				}
			}
			foreach (var child in go.transform.children)
			{
				if (includeInactive || child.gameObject._activeSelf)
				{
					CollectInChildren(child.gameObject, includeInactive, result);
				}
			}
		}

		public T GetComponentInParent<T>()
		{
			for (var t = _transform; t != null; t = t.parent)
			{
				if (t.gameObject.activeInHierarchy || t.gameObject.isPrefabAsset)
				{
					var c = t.gameObject.GetComponent<T>();
					if (c != null)
					{
						return c;
					}
				}
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (var go in EngineLoop.SceneObjects())
			{
				if (go.transform.parent == null && go.activeInHierarchy && go.name == path[0])
				{
					var t = path.Length == 1 ? go.transform : go.transform.Find(string.Join("/", path.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy)
					{
						return t.gameObject;
					}
				}
			}
			if (path.Length == 1)
			{
				return EngineLoop.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
			}
			return null;
		}
	}
}
