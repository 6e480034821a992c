/*
 * Serializable tooltip record whose only data is a string key.
 */
using System;

namespace MiteZa.Core.UI
{
    [Serializable]
    public struct TooltipInfo
    {
        public string key;
    }
}
