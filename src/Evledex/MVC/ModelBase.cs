/*
 * Base for models: each owns a fresh TData, and its Start coroutine runs the subclass's Init to
 * its end before raising OnInitialized.
 */
using System.Collections;
using UnityEngine;

namespace Evledex.MVC
{
	public abstract class ModelBase<TData> : MonoBehaviour where TData : new()
	{
		protected TData data = new TData();
		ModelEvent onInitialized = new ModelEvent();

		public IViewEvent OnInitialized {
			get {
				return onInitialized;
			}
		}

		protected abstract IEnumerator Init();

		IEnumerator Start() {
			yield return Init();
			onInitialized.Call();
		}
	}
}
