/*
 * Asset that lists widget and tooltip entries, looked up by key string. When several entries share
 * a key, the first in array order wins.
 */
using System;
using System.Linq;
using UnityEngine;

namespace MiteZa.Core.UI
{
    [CreateAssetMenu(fileName = "New UI Database", menuName = "MiteZa/UI/Widgets Database")]
    public class UIDatabase : ScriptableObject
    {
        public WidgetInfo[] widgetInfos = Array.Empty<WidgetInfo>();
        public TooltipInfo[] tooltipInfos = Array.Empty<TooltipInfo>();

        public WidgetInfo GetWidgetInfo(string argKey)
        {
            // First throws InvalidOperationException when no entry has the key; TryGetWidgetInfo
            // reports that case instead.
            return widgetInfos.First(x => x.key == argKey);
        }

        public TooltipInfo GetTooltipInfo(string argKey)
        {
            return tooltipInfos.First(x => x.key == argKey);
        }

        public bool TryGetWidgetInfo(string argKey, out WidgetInfo outWidgetInfo)
        {
            // On failure the out value stays default.
            outWidgetInfo = default;
            WidgetInfo[] widgets = widgetInfos.Where(x => x.key == argKey).ToArray();
            if (widgets.Count() <= 0)
            {
                return false;
            }

            WidgetInfo priority = widgetInfos.First(x => x.key == argKey);
            outWidgetInfo = priority;
            return true;
        }
    }
}
