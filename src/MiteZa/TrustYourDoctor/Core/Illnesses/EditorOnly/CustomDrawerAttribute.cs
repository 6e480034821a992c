/*
 * Attribute for fields that stores a class name as a string, for code that reads the attribute.
 */
using System;
using MiteZa.Core.UI;

namespace MiteZa.TrustYourDoctor.Core.Illnesses.EditorOnly
{
    [AttributeUsage(AttributeTargets.Field)]
    public class CustomDrawerAttribute : Attribute
    {
        public readonly string className;
        
        
        public CustomDrawerAttribute(string className)
        {
            this.className = className;
        }
    }
}
