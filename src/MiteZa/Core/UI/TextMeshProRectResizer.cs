/*
 * Grows a RectTransform's height to match the TextMeshPro text's preferred height. It checks every
 * frame and acts only when that height changes. The height found on Awake is a floor: preferred
 * heights below it leave the rect as is. If either component is missing, the resizer removes
 * itself.
 */
using TMPro;
using UnityEngine;

namespace MiteZa.Core.UI
{
    public class TextMeshProRectResizer : MonoBehaviour
    {
        TextMeshProUGUI textComponent;
        RectTransform rt;
        
        float preferredHeight;
        float defaultHeight;
        
        void Awake()
        {
            if (!TryGetComponent(out textComponent) ||
                !TryGetComponent(out rt))
            {
                Destroy(this);
                return;
            }

            defaultHeight = rt.sizeDelta.y;
        }

        void Update()
        {
            var newPreferredHeight = textComponent.preferredHeight;
            if (newPreferredHeight != preferredHeight)
            {
                preferredHeight = newPreferredHeight;
                if (preferredHeight >= defaultHeight)
                {
                    rt.sizeDelta = new Vector2(rt.sizeDelta.x, preferredHeight);
                }
            }
        }
    }
}
