/*
 * Observable events built on multicast delegates: listeners run in the order added, and a Call
 * with no listeners does nothing. Views get only the listening side, without Call.
 */
using System;

namespace Evledex.MVC
{
	public interface IViewEvent
	{
		void AddListener(Action listener);
		void RemoveListener(Action listener);
	}

	public interface IViewEvent<T>
	{
		void AddListener(Action<T> listener);
	}

	public class ModelEvent : IViewEvent
	{
		Action listeners;

		public void AddListener(Action listener) {
			listeners += listener;
		}

		/// <summary>
		/// Delegate removal drops the last added copy of that listener, so one added twice still
		/// runs once.
		/// </summary>
		public void RemoveListener(Action listener) {
			listeners -= listener;
		}

		public void Call() {
			listeners?.Invoke();
		}
	}

	public class ModelEvent<T> : IViewEvent<T>
	{
		Action<T> listeners;

		public void AddListener(Action<T> listener) {
			listeners += listener;
		}

		public void Call(T val) {
			listeners?.Invoke(val);
		}
	}
}
