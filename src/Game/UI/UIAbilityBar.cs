using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Hands out ability bar buttons to the button sets, and keeps the ones they give back for reuse.
	/// </summary>
	public class UIAbilityBar : SingletonBehavior<UIAbilityBar>
	{
		public const int SpellCounterSlots = 3;

		private readonly List<UIAbilityBarButton> m_pool = new List<UIAbilityBarButton>();

		/// <summary>
		/// Reuses a pooled button of the kind that the action needs, or builds one, and parents it to
		/// the set's ParentObject.
		/// </summary>
		public UIAbilityBarButton AllocateButton(UIAbilityBarButtonSet owner, AbilityBarButtonType action, object target)
		{
			System.Type type = action == AbilityBarButtonType.SubmenuSpells ? typeof(UIAbilityBarButtonSubmenuSpells)
				: action.ToString().StartsWith("Submenu") ? typeof(UIAbilityBarSubmenuButton) : typeof(UIAbilityBarButton);
			UIAbilityBarButton button = m_pool.Find(pooled => pooled.GetType() == type);
			if (button != null)
			{
				m_pool.Remove(button);
			}
			else
			{
				button = Build(type);
			}
			button.transform.SetParent(owner.ParentObject.transform);
			button.gameObject.SetActive(true);
			return button;
		}

		public void PoolButton(UIAbilityBarButton button)
		{
			button.gameObject.SetActive(false);
			button.transform.SetParent(transform);
			// Back to how a freshly built button is, so the next use starts clean.
			button.CountLabel.text = string.Empty;
			button.CountLabel.alpha = 1;
			button.SetIsRadio(false);
			m_pool.Add(button);
		}

		private static T Widget<T>(GameObject parent, string name) where T : Component, new()
		{
			GameObject widget = new GameObject(name);
			widget.transform.SetParent(parent.transform);
			return widget.AddComponent<T>();
		}

		// What a button's prefab would hold, built in code.
		private UIAbilityBarButton Build(System.Type type)
		{
			GameObject gameObject = new GameObject("ActionBarButton");
			gameObject.SetActive(false);
			UIAbilityBarButton button;
			if (type == typeof(UIAbilityBarButtonSubmenuSpells))
			{
				UIAbilityBarButtonSubmenuSpells spells = gameObject.AddComponent<UIAbilityBarButtonSubmenuSpells>();
				spells.Counters = new GameObject[SpellCounterSlots];
				spells.Backgrounds = new UIWidget[SpellCounterSlots];
				spells.Labels = new TMPro.TextMeshPro[SpellCounterSlots];
				for (int i = 0; i < SpellCounterSlots; ++i)
				{
					spells.Backgrounds[i] = Widget<UISprite>(gameObject, "Counter");
					spells.Counters[i] = spells.Backgrounds[i].gameObject;
					spells.Labels[i] = spells.Counters[i].AddComponent<TMPro.TextMeshPro>();
				}
				button = spells;
			}
			else
			{
				button = type == typeof(UIAbilityBarSubmenuButton) ? gameObject.AddComponent<UIAbilityBarSubmenuButton>() : gameObject.AddComponent<UIAbilityBarButton>();
			}
			button.Icon = Widget<UISprite>(gameObject, "Icon");
			button.CountLabel = Widget<UILabel>(gameObject, "Count");
			button.HotkeyLabel = Widget<UILabel>(gameObject, "Hotkey");
			return button;
		}
	}
}
