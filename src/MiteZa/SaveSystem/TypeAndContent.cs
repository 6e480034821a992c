/*
 * Serializable pair of two strings: a name and its content.
 */
using System;

namespace MiteZa.SaveSystem
{
    [Serializable]
    public struct TypeAndContent
    {
        public string name;
        public string content;
    }
}
