// Stand-in for Unity's UnityEngine.AndroidJavaObject (a Java object over JNI). There is no Android
// here: calls do nothing and return the default, except that a call for another Java object
// returns a blank one, so a chain of calls goes on without failing.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return Blank<ReturnType>();
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return Blank<FieldType>();
		}

		public void Dispose()
		{
		}

		private static T Blank<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject("java.lang.Object");
			return default(T);
		}
	}
}
