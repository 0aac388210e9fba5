// Stand-in for Unity's bridge to Android's Java classes (there is no Android here):
// each call is logged with its arguments, and an object shows the calls it was given.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string className;
		readonly List<string> calls = new List<string>();

		public AndroidJavaObject(string className) {
			this.className = className;
		}

		public T Call<T>(string methodName, params object[] args) {
			Call(methodName, args);
			// Gives this object back if it is a T; Unity returns the Java result.
			return this is T self ? self : default;
		}

		public void Call(string methodName, params object[] args) {
			var call = methodName + "(" + string.Join(", ", args) + ")";
			calls.Add(call);
			Debug.Log(className + "." + call);
		}

		public override string ToString() {
			return className + " { " + string.Join("; ", calls) + " }";
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) {}

		public T CallStatic<T>(string methodName, params object[] args) {
			return Call<T>(methodName, args);
		}

		// a static field: a string names itself, an object is a new one of that name
		public T GetStatic<T>(string fieldName) {
			return typeof(T) == typeof(string) ? (T)(object)fieldName : (T)(object)new AndroidJavaObject(fieldName);
		}
	}
}
