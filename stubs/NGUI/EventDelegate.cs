// Stand-in for NGUI's EventDelegate: a serialized call of a script's method by name (with optional
// parameters), as the prefabs wire buttons, toggles and tweens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class EventDelegate
{
	// One argument of the call: the object itself, or the field or property named by 'field' on it.
	[Serializable]
	public class Parameter
	{
		public Object obj;
		public string field;

		public object value
		{
			get
			{
				if (obj == null)
				{
					return null;
				}
				if (string.IsNullOrEmpty(this.field))
				{
					return obj;
				}
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				for (var t = obj.GetType(); t != null; t = t.BaseType)
				{
					var f = t.GetField(this.field, flags | BindingFlags.DeclaredOnly);
					if (f != null)
					{
						return f.GetValue(obj);
					}
					var p = t.GetProperty(this.field, flags | BindingFlags.DeclaredOnly);
					if (p != null && p.CanRead)
					{
						return p.GetValue(obj, null);
					}
				}
				return null;
			}
		}
	}

	[SerializeField]
	private MonoBehaviour mTarget;
	[SerializeField]
	private string mMethodName;
	[SerializeField]
	private Parameter[] mParameters = new Parameter[0];

	// Calls the method; false when there is nothing to call.
	public bool Execute()
	{
		if (mTarget == null || string.IsNullOrEmpty(mMethodName))
		{
			return false;
		}
		int count = mParameters == null ? 0 : mParameters.Length;
		MethodInfo method = FindMethod(mTarget.GetType(), mMethodName, count);
		if (method == null)
		{
			Debug.LogError("Could not find method '" + mMethodName + "' with " + count + " parameters on " + mTarget.GetType());
			return false;
		}
		var types = method.GetParameters();
		var args = new object[count];
		for (int i = 0; i < count; i++)
		{
			args[i] = Convert(mParameters[i] == null ? null : mParameters[i].value, types[i].ParameterType);
		}
		object result = method.Invoke(mTarget, count == 0 ? null : args);
		if (result is IEnumerator routine)
		{
			mTarget.StartCoroutine(routine);
		}
		return true;
	}

	private static MethodInfo FindMethod(Type type, string name, int parameterCount)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (var method in t.GetMethods(flags))
			{
				if (method.Name == name && method.GetParameters().Length == parameterCount)
				{
					return method;
				}
			}
		}
		return null;
	}

	// A GameObject argument stands for its component of the wanted type, and a component for its
	// GameObject or a sibling component, as the inspector lets one drop either.
	private static object Convert(object value, Type wanted)
	{
		if (value == null || wanted.IsInstanceOfType(value))
		{
			return value;
		}
		var go = value as GameObject ?? (value as Component)?.gameObject;
		if (go != null)
		{
			if (wanted == typeof(GameObject))
			{
				return go;
			}
			if (typeof(Component).IsAssignableFrom(wanted))
			{
				return go.GetComponent(wanted);
			}
		}
		if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(wanted))
		{
			return System.Convert.ChangeType(value, wanted);
		}
		return value;
	}

	// Runs every delegate of the list; an exception in one is logged and the rest still run.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; i++)
		{
			var del = list[i];
			if (del == null)
			{
				continue;
			}
			try
			{
				del.Execute();
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
