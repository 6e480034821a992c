/*
 * Empty PropertyAttribute that marks serialized fields and carries no data.
 */
using UnityEngine;

public class GUIDisableAttribute : PropertyAttribute{}
