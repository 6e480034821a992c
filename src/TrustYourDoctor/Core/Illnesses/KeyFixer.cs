/*
 * Only stores a pair of old and new key strings.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.Illnesses
{
    public class KeyFixer : MonoBehaviour
    {
        public string oldKey, newKey;
    }
}
