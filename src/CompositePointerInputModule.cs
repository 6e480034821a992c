/*
 * Acts as the EventSystem's input module and passes each Process call on to a standalone Input
 * System module and a BookInputModule. The book module is processed on every call but acts only
 * once it is configured, while the standalone module runs only when the flag says the book module
 * is not in charge. ActivateBookInputModule gives the book module its camera, canvas, raycaster
 * and event data and stops standalone input. Pause and Unpause switch between the two while
 * keeping those references, and DeactivateBookInputModule also clears them.
 */
using MiteZa.GameModules;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using TrustYourDoctor.Core.InputSystem;

	public class CompositePointerInputModule : PointerInputModule
    {

        public InputSystemUIInputModule standaloneInput;
        public BookInputModule bookInputModule;

        private bool isStandaloneActive = true;

        public InputActionReference moveInput;
        public InputActionReference moveInputWithoutSticks;

        protected override void Start()
        {
            base.Start();
            // Registers itself on InputModule so other code can reach these switching methods.
            GameModulesHandler.GlobalModules.GetModule<InputModule>().CompositeInput = this;
            standaloneInput.ActivateModule();
        }

        public override void Process()
        {
            bookInputModule.Process();

            if (isStandaloneActive)
                standaloneInput.Process();

        }

        public override void DeactivateModule()
        {

            if ((bool)bookInputModule)
            {
                bookInputModule.DeactivateModule();
            }
            standaloneInput.DeactivateModule();
        }

        public void ActivateBookInputModule(PointerEventData argPointerEventData, Camera argCamera, RectTransform argCanvasRectTransform, GraphicRaycaster argRaycaster)
        {
            isStandaloneActive = false;
            bookInputModule.ActivateModule();
            bookInputModule.raycaster = argRaycaster;
            bookInputModule.uiCamera = argCamera;
            bookInputModule.canvasRectTransform = argCanvasRectTransform;
            bookInputModule.PointerEventData = argPointerEventData;
        }

        public void DeactivateBookInputModule()
        {
            isStandaloneActive = true;
            // Deactivates before clearing the references, because the book module's cleanup sends
            // its closing events through the event data.
            bookInputModule.DeactivateModule();
            bookInputModule.raycaster = null;
            bookInputModule.uiCamera = null;
            bookInputModule.canvasRectTransform = null;
            bookInputModule.PointerEventData = null;
        }

        public void PauseBookInputModule()
        {
            isStandaloneActive = true;
            // The references stay assigned, so UnpauseBookInputModule resumes with the same
            // camera, raycaster and event data.
            bookInputModule.DeactivateModule();
        }

        public void UnpauseBookInputModule()
        {
            isStandaloneActive = false;
            bookInputModule.ActivateModule();
        }

        public void SetJoystickNavigationActive(bool active)
        {
            if(active)
                standaloneInput.move = moveInput;
            else
                standaloneInput.move = moveInputWithoutSticks;
        }

        public void EnableNavigationEvents(bool enabled)
        {
            // eventSystem is the EventSystem this module belongs to.
            eventSystem.sendNavigationEvents = enabled;
        }
    }
