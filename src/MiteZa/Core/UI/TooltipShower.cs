/*
 * Holds a tooltip key and display side for its GameObject, and on Start looks up an
 * ITooltipContext component on the same object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MiteZa.Core.UI
{
    public class TooltipShower : MonoBehaviour
    {
        private ITooltipContext _tooltipContext;
        public string tooltipKey;
        public ShowTooltipSide showSide;

        private void Start()
        {
            _tooltipContext = GetComponent<ITooltipContext>();
        }
    }
}
