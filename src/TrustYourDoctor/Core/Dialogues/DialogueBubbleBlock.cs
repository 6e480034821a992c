/*
 * Anchors a spawned bubble block to the previous one. The hook is moved onto the previous block's
 * latch point, the bubble moves with it and keeps the same offset, and the connector is reparented
 * under the previous bubble. The context-menu entry does the same in the editor, using the
 * preceding sibling.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.Dialogues
{
    public class DialogueBubbleBlock : MonoBehaviour
    {
        [SerializeField] private Transform latchPoint;
        [SerializeField] private RectTransform hook;
        [SerializeField] public DialogueBubble bubble;

        public void AnchorTo(DialogueBubbleBlock previous)
        {
            if (!previous || !previous.latchPoint || !hook) return;
            RectTransform bubbleTransform = bubble.transform as RectTransform;

            // The offset is captured before the hook moves and applied again afterwards, so the
            // bubble follows the hook.
            Vector2 relativeAnchoredPosition = bubbleTransform.anchoredPosition - hook.anchoredPosition;
            hook.transform.position = previous.latchPoint.position;
            bubbleTransform.anchoredPosition = hook.anchoredPosition + relativeAnchoredPosition;

            if(bubble.connector)
            {
                bubble.connector.transform.SetParent(previous.bubble.transform);
                // As first sibling, the connector is drawn behind the previous bubble's other
                // children.
                bubble.connector.transform.SetAsFirstSibling();
            }
        }

        [ContextMenu("Anchor to previous bubble")]
        void Editor_AnchorTo()
        {
            int sibling = transform.GetSiblingIndex();
            if(sibling > 0 && transform.parent)
            {
                if(transform.parent.GetChild(sibling - 1).TryGetComponent(out DialogueBubbleBlock bubbleBlock))
                {
                    AnchorTo(bubbleBlock);
                }
            }
        }
    }
}
