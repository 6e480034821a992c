/*
 * Serializable entry pairing a string key and integer layer with a widget prefab.
 */
using System;

namespace MiteZa.Core.UI
{
    [Serializable]
    public struct WidgetInfo
    {
        public string key;
        public int layer;
        public Widget widgetPrefab;
    }
}
