/*
 * Holds a UI Button and its TextMeshPro label for other code.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TrustYourDoctor.Runtime.UI
{
	public class CheatButton : MonoBehaviour
	{
		public Button button;
		public TextMeshProUGUI label;
	}
}
