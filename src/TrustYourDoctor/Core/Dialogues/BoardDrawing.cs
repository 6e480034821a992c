/*
 * Shows a key on a board: if the static picture table has an entry for it, that entry's sprite is
 * shown at its offset and size; otherwise the key itself is shown as text.
 */
using TMPro;
using TrustYourDoctor.Runtime.StaticData;
using UnityEngine;

namespace TrustYourDoctor.Core.Dialogues
{
    public class BoardDrawing : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer picRenderer;
        [SerializeField]
        private TMP_Text textRenderer;

        public void SetVisual(string argKey)
        {
            if (Runtime.StaticData.StaticData.pictureEntries.TryGetEntry(argKey) is PictureEntries.Entry entry)
            {
                picRenderer.sprite = entry.picture;

                picRenderer.transform.localPosition = entry.offset;
                // The cast leaves z at 0, so adding Vector3.forward keeps the z scale at 1; a size
                // of (2, 3) gives a scale of (2, 3, 1).
                picRenderer.transform.localScale = Vector3.forward + (Vector3)entry.size;

                picRenderer.gameObject.SetActive(true);
                textRenderer.gameObject.SetActive(false);
            }
            else
            {
                textRenderer.text = argKey;
                picRenderer.gameObject.SetActive(false);
                textRenderer.gameObject.SetActive(true);
            }
        }
    }
}
