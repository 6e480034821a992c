/*
 * Serializable bundle of scene references that describe one character's rig, for assignment in the
 * Unity inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterDefinition
{
    #region members

    public Animator animator;
    public GameObject cloth, eyes;
    public Transform syringePoint;
    public Material[] spineMaterials;

    #endregion
}
