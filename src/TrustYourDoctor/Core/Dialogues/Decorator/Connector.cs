/*
 * Drives two UI images from one value, so both sides always show the same fill; Unity keeps
 * fillAmount within 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;
namespace TrustYourDoctor.Core.Dialogues.Decorator
{
    public class Connector : MonoBehaviour
	{
        [SerializeField] private Image left;
		[SerializeField] private Image right;

		public void SetFill(float fill)
		{
			left.fillAmount = fill;
			right.fillAmount = fill;
		}
	}
}
