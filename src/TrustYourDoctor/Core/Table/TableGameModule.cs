/*
 * An empty component with no fields or behaviour of its own.
 */
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Table
{
    public class TableGameModule : MonoBehaviour
    {
    }
}
