/*
 * Observable values: SetValue stores the value and then notifies every listener, even when the
 * value is unchanged, while Init re-sends the current value without changing it. Views see the
 * read-only IViewField side, and the typed subclasses only fix T.
 */
using System;

namespace Evledex.MVC
{
	public interface IViewField<T>
	{
		T Value { get; }
		void AddListener(Action<T> listener);
	}

	public class ModelField<T> : IViewField<T>
	{
		ModelEvent<T> onChanged = new ModelEvent<T>();

		public T Value { get; private set; }

		public void AddListener(Action<T> listener) {
			onChanged.AddListener(listener);
		}

		public void SetValue(T val) {
			Value = val;
			Init();
		}

		public void Init() {
			onChanged.Call(Value);
		}
	}

	// the name labels a field where it is declared; nothing reads it
	public class ModelStringField : ModelField<string>
	{
		public ModelStringField(string name) {}
	}

	public class ModelIntField : ModelField<int>
	{
		public ModelIntField(string name) {}
	}

	public class ModelFloatField : ModelField<float>
	{
		public ModelFloatField(string name) {}
	}
}
