/*
 * Cursor data asset holding a texture and hotspot offset for both the can-interact and
 * cannot-interact cases; GetCursorTexture returns the pair for the case asked.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.InteractionSystem
{
    [CreateAssetMenu(fileName = "New InteractionType", menuName = "TrustYourDoctor/Interactions/Interaction Type")]
    public class InteractionType : ScriptableObject
    {
        public Vector2 interactOffset = Vector2.zero;
        public Vector2 cannotInteractOffset = Vector2.zero;
        public Texture2D canInteractCursor;
        public Texture2D cannotInteractCursor;

        /// <summary>
        /// Example: false returns (cannotInteractCursor, cannotInteractOffset), and true returns
        /// the interact pair.
        /// </summary>
        public (Texture2D pointer, Vector2 offset) GetCursorTexture(bool argCanInteract)
        {
            if (!argCanInteract)
            {
                return (cannotInteractCursor, cannotInteractOffset);
            }

            return (canInteractCursor, interactOffset);
        }
        
    }
}
