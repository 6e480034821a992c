/*
 * Small UI utilities. Stencil copies stencil and color-mask settings into the standard UI shader
 * properties of a material. FillEmptySpaceInLayout resizes its own RectTransform every frame to
 * the height its layout group's other children leave free. ToggleGroup keeps one keyed toggle on
 * and reports which key became active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace MiteZa.Core.UI
{
	[System.Serializable]
	public class Stencil
	{
		public CompareFunction stencilComp = CompareFunction.Always;
		public int stencilID;
		public StencilOp stencilOp;
		public int readMask = 255;
		public int writeMask = 255;
		public ColorWriteMask colorMask = ColorWriteMask.All;
		public bool alphaClip;

		public void Apply(ref Material mat)
		{
			mat.SetFloat("_StencilComp", (float) stencilComp);
			mat.SetFloat("_Stencil", stencilID);
			mat.SetFloat("_StencilOp", (float) stencilOp);
			mat.SetFloat("_StencilWriteMask", writeMask);
			mat.SetFloat("_StencilReadMask", readMask);
			// Mathf.Repeat wraps the mask into the 0 to 16 range, so ColorWriteMask.All (15) stays
			// 15.
			mat.SetFloat("_ColorMask", Mathf.Repeat((float) colorMask, 16f));

			if (alphaClip)
				mat.SetFloat("_UseUIAlphaClip", 1f);
			else
				mat.SetFloat("_UseUIAlphaClip", 0f);
		}
	}

	/// <summary>
	/// ExecuteAlways makes Update run in the editor too, so the size follows layout edits outside
	/// play mode.
	/// </summary>
	[ExecuteAlways]
	public class FillEmptySpaceInLayout : MonoBehaviour
	{
		[SerializeField] private HorizontalOrVerticalLayoutGroup _layoutGroup;
		[SerializeField] private RectTransform _layoutGroupRectTransform;
		[SerializeField] private RectTransform _selfRectTransform;
	
		void Start()
		{
			// Start overwrites any inspector-assigned references, and the layout group search
			// starts at this object itself.
			_selfRectTransform = GetComponent<RectTransform>();
			_layoutGroup = GetComponentInParent<HorizontalOrVerticalLayoutGroup>();
			_layoutGroupRectTransform = _layoutGroup.GetComponent<RectTransform>();
		}
	
		void Update()
		{
			// Only heights are subtracted, whatever the group's direction. Example: a 500-high
			// group with padding 10 and 10, spacing 5 and two other 100-high children leaves 500 -
			// 20 - 105 - 105 = 270.
			float newHeight = _layoutGroupRectTransform.rect.height;
			newHeight -= _layoutGroup.padding.top + _layoutGroup.padding.bottom;

			int childCount = _layoutGroupRectTransform.childCount;
			for (int i = 0; i < childCount; i++)
			{
				// childCount includes inactive children, so their height and spacing are
				// subtracted too.
				var obj = _layoutGroupRectTransform.GetChild(i) as RectTransform;
				if (obj != _selfRectTransform)
				{
					var height = obj.rect.height;
					newHeight -= height + _layoutGroup.spacing;
				}
			}
			
			// Only the height changes. The result can be negative when the other children take
			// more than the group's height.
			_selfRectTransform.sizeDelta = new Vector2(_selfRectTransform.sizeDelta.x, newHeight);
		}
	}

	/// <summary>
	/// This works similarly to Unity ToggleGroup, but won't allow for zero toggle to be activated. Always one toggle will be active.
	/// </summary>
	public class ToggleGroup : MonoBehaviour
	{
		[System.Serializable]
		public class ToggleData
		{
			public string key;
			public Toggle toggle;
		}
		
		public event System.Action<string> OnActiveToggleChanged;

		[SerializeField] private List<ToggleData> toggles;

		private string _activeToggleKey;

		private void Start()
		{
			foreach (ToggleData toggleData in toggles)
			{
				// Removes every listener already on the toggle, including ones set in the
				// inspector, so only this group's handler reacts.
				toggleData.toggle.onValueChanged.RemoveAllListeners();
				toggleData.toggle.onValueChanged.AddListener(isOn =>
				{
					if (isOn) HandleActiveToggleChanged(toggleData.key);
					else
					{
						// Turning off the active toggle is undone at once, so it stays on. Turning
						// off any other toggle is allowed.
						if (toggleData.key.Equals(_activeToggleKey))
							toggleData.toggle.isOn = true;
					}
				});
			}
		}

		private void HandleActiveToggleChanged(string activeToggleDataKey)
		{
			_activeToggleKey = activeToggleDataKey;
			// Switching the others off calls back into the listener with isOn false, which does
			// nothing for them because _activeToggleKey was already updated above.
			foreach (ToggleData toggleData in toggles.Where(toggleData => !toggleData.key.Equals(activeToggleDataKey)))
				toggleData.toggle.isOn = false;
			OnActiveToggleChanged?.Invoke(activeToggleDataKey);
		}

		public void SetActiveToggle(string key)
		{
			// The key is stored first so the off callbacks fired by the loop do not turn the old
			// toggle back on. If the new toggle was off, turning it on raises
			// OnActiveToggleChanged. A key that is not in the list switches every toggle off.
			_activeToggleKey = key;
			foreach (ToggleData toggleData in toggles)
				toggleData.toggle.isOn = toggleData.key.Equals(key);
		}
	}
}
