using System;
using UnityEngine;

/// <summary>
/// Property attribute that carries a list of banned types and a flag saying whether types derived
/// from them are banned too.
/// </summary>
public class BannedTypesAttribute : PropertyAttribute
{
    public readonly Type[] BannedTypes = new Type[0];

    public readonly bool banInheritors;

    public BannedTypesAttribute(bool banInheritors = true, params Type[] bannedTypes)
    {
        this.banInheritors = banInheritors;
        // Because of params, passing no types gives an empty array.
        BannedTypes = bannedTypes;
    }
}

/// <summary>
/// Property attribute with no data that only marks a field.
/// </summary>
public class PolymorphEditorAttribute : PropertyAttribute
{
    public PolymorphEditorAttribute()
    {
     
    }
}
