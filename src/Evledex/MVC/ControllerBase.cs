/*
 * Base for behaviours that keep a serialized reference to their own model type.
 */
using UnityEngine;

namespace Evledex.MVC
{
	public abstract class ControllerBase<TModel, TData> : MonoBehaviour where TModel : ModelBase<TData> where TData : new()
	{
		[SerializeField] protected TModel model;
	}
}
