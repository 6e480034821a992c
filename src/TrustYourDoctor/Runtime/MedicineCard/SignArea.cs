/*
 * Handles the signature on the card. The sign button and the sign shortcut both call ClickSign,
 * which goes on only when the card is interactable and focused and the camera is on the table. If
 * no doctor name is saved, it opens an input field under a signature input profile and saves the
 * trimmed name when editing ends. Once a name exists, the signature text is set to "Dr." plus the
 * name, and the sign-started event that drives SignAnimation is raised.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using FMODUnity;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.MedicineCard
{
    public class SignArea : MonoBehaviour
    {
        [SerializeField] private Button signButton;
        [SerializeField] private TMP_InputField signInputField;
        [SerializeField] private TMP_Text signText;

        private MedicineCardView _medicineCardView;

        public void Initialize(MedicineCardView argCardView)
        {
            _medicineCardView = argCardView;
            InitializeSignButton();
            // Listeners are removed before they are added, and the event handler is unsubscribed
            // before it is subscribed, so calling Initialize again does not make one click sign
            // twice.
            signInputField.onEndEdit.RemoveAllListeners();
            signInputField.onEndEdit.AddListener(EndDefineSign);
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus.OnClickedSignShortcut -=
                ClickSign;
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus.OnClickedSignShortcut +=
                ClickSign;
        }

        private void OnDestroy()
        {
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule argE))
            {
                argE.InputsEventBus.OnClickedSignShortcut -= ClickSign;
            }
        }

        private void InitializeSignButton()
        {
            signButton.onClick.RemoveAllListeners();
            signButton.onClick.AddListener(ClickSign);
        }

        private void ClickSign()
        {
            if (_medicineCardView.CanInteract() == false
                || _medicineCardView.IsFocused == false)
            {
                return;
            }

            if (GameModulesHandler.GameModules.TryGetModule<CameraModule>(out CameraModule argM) == false)
                return;

            if (argM.CurrentFocusType != FixedCamera.FocusPointsType.OnTable)
            {
                return;
            }

            // A saved name equal to string.Empty counts as no name, and the input field is opened
            // to get one.
            bool hasPlayerName =
                SaveUtils.SaveData.GetModule<PlayerSaveModule>().doctorName != string.Empty;

            if (hasPlayerName == false)
                StartDefineSign();
            else
                SingStarted();
        }

        private void StartDefineSign()
        {
            signButton.interactable = false;
            signInputField.gameObject.SetActive(true);
            EventGameModule eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            // Switches to the signature input profile while the player types; EndDefineSign
            // switches back to the previous profile.
            GameModulesHandler.GlobalModules.GetModule<InputModule>().SetInputProfile<SignatureInputProfile>();
            eventGameModule.InteractableEventBus.InvokeSignDefineStart();
            signInputField.Select();
        }

        private void EndDefineSign(string argSign)
        {
            signButton.interactable = true;
            signInputField.gameObject.SetActive(false);
            EventGameModule eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventGameModule.InteractableEventBus.InvokeSignDefineEnd(argSign);
            GameModulesHandler.GlobalModules.GetModule<InputModule>().SetToPreviousInputProfile();

            // The field is closed, the define-end event raised and the input profile restored
            // before this check, so they happen even for empty input. Empty or whitespace-only
            // input saves nothing, and the next click opens the field again.
            if (string.IsNullOrEmpty(argSign))
                return;

            // The trimmed value is written back into the field, for example "  abc " becomes
            // "abc", and only that trimmed name is saved.
            argSign = argSign.Trim();
            signInputField.text = argSign;
            if (string.IsNullOrWhiteSpace(argSign))
                return;

            SaveUtils.SaveData.GetModule<PlayerSaveModule>().doctorName = argSign;
            eventGameModule.InteractableEventBus.InvokeSignDefineApply(argSign);
            SingStarted();
        }

        private void SingStarted()
        {
            PlayerSaveModule argPlayerSaveModule = SaveUtils.SaveData.GetModule<PlayerSaveModule>();
            // There is no space between "Dr." and the name.
            signText.text = $"Dr." + argPlayerSaveModule.doctorName;
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InteractableEventBus.InvokeSignStarted();
        }
    }
}
