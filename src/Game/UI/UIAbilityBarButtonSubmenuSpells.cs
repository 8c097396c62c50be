/*
 * Keeps the per-class counters on a spell-level submenu button current, refreshing them every
 * update and whenever the selection changes. Each spellcasting class of the selected character
 * fills the next counter with its colour and background, plus a count when the target level is
 * above zero: its accrued resource if it has one, otherwise its remaining casts at that level.
 * Unused counters are hidden.
 */
using Game.GameData;
using Onyx;
using Onyx.Accessibility;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	public class UIAbilityBarButtonSubmenuSpells : UIAbilityBarSubmenuButton
	{
		public GameObject[] Counters;
		public UIWidget[] Backgrounds;
		public TMPro.TextMeshPro[] Labels;

		protected override void NotifySelectionChanged(CharacterStats selection)
		{
			base.NotifySelectionChanged(selection);

			RefreshLabels();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			RefreshLabels();
		}

		private void RefreshLabels()
		{
			int index = 0;

			if (ParentSelector.SelectedObject != null)
			{
				var stats = ParentSelector.SelectedObject;
				var classes = stats.GetClasses();

				foreach (var classGD in classes)
				{
					if (DataObject.IsNullOrEmpty(classGD) || !classGD.IsSpellcaster)
					{
						continue;
					}

					// Counters, Labels and Backgrounds share this index, so each must have at
					// least as many entries as Counters.
					Counters[index].SetActive(true);

					Labels[index].color = classGD.LightColor.Color();

					if (m_targetIndex > 0)
					{
						OnyxInt count;
						if (classGD.HasAccruedResource)
						{
							count = ParentSelector.SelectedObject.GetAccruedResource(classGD);

						}
						else
						{
							count = ParentSelector.SelectedObject.GetSpellCastsRemaining(classGD, m_targetIndex);

						}
						Labels[index].text = count.ToStringObfuscate();
					}

					var nuggetIcon = classGD.GetTabNuggetIcon();
					nuggetIcon.CopyDataToSprite((UISprite)Backgrounds[index]);
					index++;

					if (index >= Counters.Length)
					{
						break;
					}
				}
			}

			for (; index < Counters.Length; ++index)
			{
				Counters[index].SetActive(false);
			}
		}
	}
}
