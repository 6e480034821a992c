/*
 * A component with no members, usable only as a marker type on a GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MiteZa.Core.UI
{
    public class Tooltip: MonoBehaviour
    {
        
    }
}
