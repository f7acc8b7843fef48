// Stand-in for Unity's UnityEngine.Component: a part of a GameObject, with the GameObject's lookups.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		private GameObject _gameObject;
		internal bool awoken;

		internal void Attach(GameObject go)
		{
			_gameObject = go;
		}

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform transform
		{
			get { return _gameObject != null ? _gameObject.transform : null; }
		}

		public string tag
		{
			get { return _gameObject.tag; }
			// Any string is stored as the tag here; Unity throws when the tag is not defined in
			// the project's tag list.
			set { _gameObject.tag = value; }
		}

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return _gameObject.GetComponents<T>();
		}

		public void GetComponents<T>(List<T> results)
		{
			_gameObject.GetComponents(results);
		}

		public T GetComponentInChildren<T>()
		{
			return _gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return _gameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return _gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return _gameObject.GetComponentInParent<T>();
		}
	}
}
