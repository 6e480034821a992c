/*
 * On Start, wires the Button on this GameObject to show or hide the UIModule widget named
 * windowKey, depending on openButton.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using UnityEngine;
using UnityEngine.UI;

public class UIButton : MonoBehaviour{
	private Button button;
	[SerializeField] private bool openButton;
	[SerializeField] private string windowKey;
	
	private void Start(){
		button = GetComponent<Button>();

		// The choice is fixed when the listener is added, so changing openButton after Start has
		// no effect.
		if (openButton) {
			button.onClick.AddListener(() => {
				OpenWidget(windowKey);
			});
		}else {
			button.onClick.AddListener(() =>
			{
				CloseWidget(windowKey);
			});
			
		}
	}

	private void OpenWidget(string argKey){
		GameModulesHandler.GameModules.GetModule<UIModule>().ShowWidget(argKey);
	}

	private void CloseWidget(string argKey){
		GameModulesHandler.GameModules.GetModule<UIModule>().HideWidget(argKey);
	}
}
