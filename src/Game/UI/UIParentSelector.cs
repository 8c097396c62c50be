using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Holds the object that the UI under it shows; a change of selection notifies every listener
	/// under it.
	/// </summary>
	public class UIParentSelector<T> : MonoBehaviour where T : class
	{
		private T m_selectedObject;

		public T SelectedObject
		{
			get { return m_selectedObject; }
			set
			{
				m_selectedObject = value;
				foreach (UIParentSelectorListener<T> listener in GetComponentsInChildren<UIParentSelectorListener<T>>())
				{
					listener.OnSelectionChanged(value);
				}
			}
		}
	}

	/// <summary>
	/// A UI component that follows the nearest selector above it.
	/// </summary>
	public class UIParentSelectorListener<T> : OnyxBehavior where T : class
	{
		public UIParentSelector<T> ParentSelector
		{
			get { return GetComponentInParent<UIParentSelector<T>>(); }
		}

		internal void OnSelectionChanged(T selection)
		{
			NotifySelectionChanged(selection);
		}

		protected virtual void NotifySelectionChanged(T selection)
		{
		}
	}
}
