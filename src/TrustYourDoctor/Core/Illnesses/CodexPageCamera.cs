/*
 * Off-screen camera rig that renders one codex page's UI widget into its own RenderTexture and
 * routes book pointer input to that widget. CreateNewPageTexture builds the texture and widget and
 * renders once; after that the camera re-renders only when the codex event bus reports an update
 * for its own page. Input is switched on and off through the global InputModule, and
 * UpdateEventData feeds pointer positions given in texture space into the shared pointer event
 * data.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.UI.CodexPageWidgets;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TrustYourDoctor.Core.Illnesses
{
    public class CodexPageCamera : MonoBehaviour
    {
        [SerializeField] private Camera             unityCamera                            ;
        [SerializeField] private RectTransform      contentContainer                       ;
        [SerializeField] private RenderTexture      renderTextureTemplate                  ;
        [SerializeField] private GraphicRaycaster   graphicRaycaster                       ;
        private PointerEventData _eventData;
        /// <summary>
        /// Page index this camera renders; set in CreateNewPageTexture and matched against
        /// page-updated events.
        /// </summary>
        private int _codexPage;

        private bool _isInputActive = false;
        public bool IsInputActive => _isInputActive;
        private void OnEnable() => GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.OnPageUpdated += CodexBookEventBusOnOnPageUpdated;
        private void OnDisable() => GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.OnPageUpdated -= CodexBookEventBusOnOnPageUpdated;

        private void CodexBookEventBusOnOnPageUpdated(int argCodexPage) {
            // Each enabled page camera hears every page-updated event, so events for other pages
            // are ignored here.
            if (_codexPage != argCodexPage) {
                return;
            }

            Render();
        }

        public (RenderTexture texture, CodexPageWidget widget) CreateNewPageTexture(Widget argPrefab, CodexPageInfo.PageContext argPageContext)
        {
            RenderTexture texture = CreateNewTexture();
            texture.name = "Page:"+argPageContext.Page;
            unityCamera.targetTexture = texture;
                        
            _codexPage = argPageContext.Page;
            Widget widget = Instantiate(argPrefab, contentContainer);
            widget.ContextObject = argPageContext;
            
            // Rendered once right away so the texture has content when it is returned; later
            // renders come only through page-updated events.
            Render();

            // The `as` cast yields a null widget if the instantiated prefab is not a
            // CodexPageWidget.
            return (unityCamera.targetTexture, widget as CodexPageWidget);
        }

        private RenderTexture CreateNewTexture() => Instantiate(renderTextureTemplate);
        private void Render() => unityCamera.Render();
        public void ActivateCamera() => unityCamera.enabled = true;
        public void DeactivateCamera() => unityCamera.enabled = false;
        public void Clear() => unityCamera.targetTexture = null;

        public void ActivateInput()
        {
            graphicRaycaster.enabled = false;
            var inputProfileModule  = GameModulesHandler.GlobalModules.GetModule<InputModule>();

            // Created once and reused, so UpdateEventData moves the same object that the book
            // input module was handed.
            _eventData ??= new PointerEventData(EventSystem.current);
            inputProfileModule.CompositeInput.ActivateBookInputModule(_eventData, unityCamera, contentContainer, graphicRaycaster);
        }

        public void DeactivateInput()
        {
            graphicRaycaster.enabled = false;
            var inputProfileModule  = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputProfileModule.CompositeInput.DeactivateBookInputModule();
        }

        public void UpdateEventData(Vector2 textureCoordinates)
        {
            if (_eventData == null)
            {
                return;
            }
            // Texture coordinates are taken as 0–1 and scaled by the template's pixel size, e.g.
            // (0.5, 0.25) on a 1024×512 template gives (512, 128).
            var textureSize = new Vector2(renderTextureTemplate.width, renderTextureTemplate.height);
            Vector2 screenPosition = textureCoordinates * textureSize;
            _eventData.position = screenPosition;
        }
    }
}
