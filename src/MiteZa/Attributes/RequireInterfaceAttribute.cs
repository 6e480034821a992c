/*
 * Unity PropertyAttribute that carries a Type in requiredType for whatever reads a field's
 * attributes to check against.
 */
using System;
using UnityEngine;

namespace MiteZa.Attributes
{
    public class RequireInterfaceAttribute : PropertyAttribute
    {
        public Type requiredType { get; }

        public RequireInterfaceAttribute(Type type)
        {
            requiredType = type;
        }
    }
}
