// Stand-in for the Unity engine's behaviours and player loop (there is no Unity here).
// Scene is the host's part: it loads behaviours as a scene does and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {}

	public class WaitForSeconds
	{
		internal readonly double until;

		public WaitForSeconds(float seconds) {
			// This stub fixes the deadline when the object is made, so a reused WaitForSeconds no
			// longer waits once that time has passed; Unity starts the wait afresh each time the
			// object is yielded.
			until = Scene.Now + seconds;
		}
	}

	public class MonoBehaviour
	{
		internal Scene scene;

		public Coroutine StartCoroutine(IEnumerator routine) {
			var coroutine = new Coroutine(routine);
			if(coroutine.Step()) {
				scene.coroutines.Add(coroutine);
			}
			return coroutine;
		}

		public void Invoke(string methodName, float time) {
			InvokeRepeating(methodName, time, float.PositiveInfinity);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			scene.invokes.Add(new Scene.Invoke { behaviour = this, method = methodName, next = Scene.Now + time, rate = repeatRate });
		}

		public void CancelInvoke(string methodName) {
			scene.invokes.RemoveAll(i => i.behaviour == this && i.method == methodName);
		}
	}

	public class Coroutine
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;

		internal Coroutine(IEnumerator routine) {
			stack.Push(routine);
		}

		// runs to the next yield that waits; false once the routine has ended
		internal bool Step() {
			while(stack.Count > 0) {
				if(waitingFor is WaitForSeconds wait && Scene.Now < wait.until || waitingFor is AsyncOperation operation && !operation.isDone) {
					return true;
				}
				waitingFor = null;
				var top = stack.Peek();
				if(!top.MoveNext()) {
					stack.Pop();
				} else if(top.Current is IEnumerator nested) {
					stack.Push(nested);
				} else {
					waitingFor = top.Current;
					return true;
				}
			}
			return false;
		}
	}

	public class Scene
	{
		internal class Invoke
		{
			public MonoBehaviour behaviour;
			public string method;
			public double next;
			public float rate;
		}

		const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		static readonly Stopwatch clock = Stopwatch.StartNew();
		internal static double Now => clock.Elapsed.TotalSeconds;

		readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Invoke> invokes = new List<Invoke>();

		public bool Busy => coroutines.Count > 0;

		// creates a behaviour and sets its serialized fields by name; "unit.use" reaches into a [Serializable] field
		public T Add<T>(params (string name, object value)[] fields) where T : MonoBehaviour, new() {
			var behaviour = new T { scene = this };
			foreach(var (name, value) in fields) {
				Set(behaviour, name.Split('.'), value);
			}
			behaviours.Add(behaviour);
			return behaviour;
		}

		public void Play() {
			foreach(var behaviour in behaviours) {
				Call(behaviour, "Awake");
				Call(behaviour, "OnEnable");
			}
			foreach(var behaviour in behaviours) {
				if(Call(behaviour, "Start") is IEnumerator routine) {
					behaviour.StartCoroutine(routine);
				}
			}
		}

		/// <summary>
		/// A frame here only fires due invokes and steps coroutines; unlike Unity, no Update or
		/// other per-frame message reaches the behaviours.
		/// </summary>
		public void Frame() {
			foreach(var invoke in invokes.Where(i => i.next <= Now).ToList()) {
				invoke.next += invoke.rate;
				Call(invoke.behaviour, invoke.method);
			}
			invokes.RemoveAll(i => double.IsPositiveInfinity(i.next));
			foreach(var coroutine in coroutines.ToList()) {
				if(!coroutine.Step()) {
					coroutines.Remove(coroutine);
				}
			}
		}

		static void Set(object target, string[] path, object value) {
			var field = Field(target.GetType(), path[0]);
			if(path.Length > 1) {
				var inner = field.GetValue(target) ?? Activator.CreateInstance(field.FieldType, true);
				Set(inner, path[1..], value);
				value = inner;
			}
			field.SetValue(target, value);
		}

		static FieldInfo Field(Type type, string name) {
			return type.GetField(name, Declared) ?? Field(type.BaseType ?? throw new MissingFieldException(name), name);
		}

		static object Call(MonoBehaviour behaviour, string name) {
			for(var type = behaviour.GetType(); type != null; type = type.BaseType) {
				var method = type.GetMethod(name, Declared);
				if(method != null) {
					return method.Invoke(behaviour, null);
				}
			}
			return null;
		}
	}
}
