/*
 * Data-free marker attribute that can be applied only to fields.
 */
using System;

namespace MiteZa.TrustYourDoctor.Core.Illnesses.EditorOnly
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideFromCalendarDrawerAttribute : Attribute
    {
    }
}
