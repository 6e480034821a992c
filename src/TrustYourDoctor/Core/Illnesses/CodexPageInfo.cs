/*
 * Base for one codex page: it holds the page's context and, on first access to PageTexture or
 * View, builds a page camera from a Resources prefab that renders the subclass's widget prefab
 * into a texture. Input calls are forwarded to that camera only once it exists. Dispose frees just
 * the texture, while FlushInstances destroys widget, texture and camera so that the next access
 * builds them again.
 */
using System;
using Cysharp.Threading.Tasks;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.UI.CodexPageWidgets;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TrustYourDoctor.Core.Illnesses
{
    public abstract class CodexPageInfo : IDisposable
    {
        public abstract class PageContext
        {
            public int Page;
            public string Key;
        }
        
        public PageContext pageContext;
        
        protected abstract Widget PageUIPrefab { get; }
        private CodexPageWidget _view;
        private RenderTexture   _renderTexture;

        public RenderTexture PageTexture
        {
            get
            {
                // Unity's object bool check treats a destroyed texture as missing, so after
                // FlushInstances this access rebuilds everything.
                if (_renderTexture)
                {
                    return _renderTexture;
                }
                Initialize();
                return _renderTexture;
            }
        }

        public CodexPageWidget View
        {
            get
            {
                if (_view)
                {
                    return _view;
                }
                Initialize();
                return _view;
            }
        }

        public CodexPageCamera _codexPageCamera;

        public void SetContext(PageContext argContext)
        {
            pageContext = argContext;
        }

        private void Initialize() {           
            var codexCameraPrefab = Resources.Load<CodexPageCamera>("Prefabs/CodexPageCamera");
            // pageContext must be set before the first access. Each page camera is placed 25 units
            // higher per page index, e.g. page 3 sits at (-20, 75, 0).
            _codexPageCamera = Object.Instantiate(codexCameraPrefab, new Vector3(-20, pageContext.Page * 25, 0), Quaternion.identity);
            _codexPageCamera.gameObject.name = pageContext.Page.ToString();
            (_renderTexture, _view) = _codexPageCamera.CreateNewPageTexture(PageUIPrefab, pageContext);
        }

        #region Input

        public void StartInput()
        {
            if (_codexPageCamera)
            {
                _codexPageCamera.ActivateInput();
            }
        }

        public void EndInput()
        {
            if (_codexPageCamera)
            {
                _codexPageCamera.DeactivateInput();
            }
        }

        public void UpdatePointerPosition(Vector2 textureCoordinates)
        {
            if (_codexPageCamera)
            {
                _codexPageCamera.UpdateEventData(textureCoordinates);
            }
        }

        #endregion
        
        /// <summary>
        /// Destroys only the render texture; the camera and widget objects remain until
        /// FlushInstances.
        /// </summary>
        public void Dispose()
        {
            Object.Destroy(_renderTexture);
        }

        public void FlushInstances() {
            if (_view) {
                Object.Destroy(_view.gameObject);
                _view = null;
            }
            
            if (_renderTexture) {
                Object.Destroy(_renderTexture);
                _renderTexture = null;
            }

            if (_codexPageCamera) {
                Object.Destroy(_codexPageCamera.gameObject);
                _codexPageCamera = null;
            }
        }
    }
}
