/*
 * Asset holding the edge width, compared against mouse pixel coordinates, that counts as hovering
 * a screen side.
 */
using UnityEngine;

namespace TrustYourDoctor.Runtime.MouseGameplay
{
    
    [CreateAssetMenu(fileName = "New MouseGameplayParameters", menuName = "Game/Mouse Gameplay Parameters")]
    public class MouseGameplayParameters : ScriptableObject
    {
        public float borderWidth;
    }
}
