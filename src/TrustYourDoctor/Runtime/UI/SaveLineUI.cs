/*
 * Sizes a line image and picks its sprite by whether the line has any height.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
	public class SaveLineUI : MonoBehaviour
	{
		[SerializeField] private Image image;

		[SerializeField] private Sprite sameLineSprite;
		[SerializeField] private Sprite notSameLineSprite;

		public void SetRect(Vector2 position, Vector2 size)
		{
			image.rectTransform.anchoredPosition = position;
			// Negates the height, so a size of (100, 40) becomes sizeDelta (100, -40).
			image.rectTransform.sizeDelta = new Vector2(size.x, -size.y);
		}

		public void ConfigureLine()
		{
			// Zero height marks a same-line connector, which moves up 3 and becomes 6 tall, so a
			// second call would see height 6 and pick the other sprite.
			if (image.rectTransform.sizeDelta.y == 0)
			{
				image.sprite = sameLineSprite;
				image.rectTransform.anchoredPosition += Vector2.up*3;
				image.rectTransform.sizeDelta = new Vector2(image.rectTransform.sizeDelta.x, 6);
			}
			else
			{
				image.sprite = notSameLineSprite;
			}
		}
	}
}
