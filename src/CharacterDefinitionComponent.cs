/*
 * Puts a CharacterDefinition on a GameObject so its references are set in the inspector.
 */
using UnityEngine;

public class CharacterDefinitionComponent : MonoBehaviour
{
    #region members

    public CharacterDefinition characterDefinition;

    #endregion
}
