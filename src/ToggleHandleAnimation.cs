/*
 * Slides a toggle's handle graphic to one of two anchored positions over 0.1 seconds whenever the
 * toggle's value changes. If no toggle is assigned, it looks for one on a parent.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ToggleHandleAnimation : MonoBehaviour
{
    [SerializeField] private Toggle toggle;
    [SerializeField] private Graphic graphic;
    [SerializeField] private Vector2 onPosition;
    [SerializeField] private Vector2 offPosition;
    
    private void Start()
    {
        if (toggle == null)
        {
            toggle = GetComponentInParent<Toggle>();
        }
        
        toggle.onValueChanged.AddListener(OnToggleChanged);
    }
    
    private void OnToggleChanged(bool value)
    {
        graphic.DOKill();
        graphic.rectTransform.DOAnchorPos(toggle.isOn ? onPosition : offPosition, .1f);
    }
}
