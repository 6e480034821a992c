/*
 * Base component for the root object of each minigame scene. MinigameModule finds it after loading
 * and calls OnDataSet, which by default switches input to MinigameDefaultInput. The camera falls
 * back to the camera module's camera and caches it, and unloading is forwarded to MinigameModule.
 */
using MiteZa.GameModules;
using UnityEngine;
using UnityEngine.Serialization;
using TrustYourDoctor.Core.InputSystem;

namespace TrustYourDoctor.Core.Minigames
{
    public abstract class MinigameManager : MonoBehaviour
    {
        [field: SerializeField]
        public bool HasExplicitCloseButton { get; private set; }

        [FormerlySerializedAs("MinigameCamera")] [SerializeField]
        private Camera _minigameCamera;

        public virtual void OnDataSet(MinigameContext context)
        {
            SetupInput();
        }

        public Camera MinigameCamera
        {
            get
            {
                // Unity's null check also treats a destroyed camera as missing, so the fallback
                // replaces it.
                if (!_minigameCamera)
                    _minigameCamera = GameModulesHandler.GameModules.GetModule<CameraModule>().Camera;
            
                return _minigameCamera;
            }
        }
        protected virtual void SetupInput()
        {
            GameModulesHandler.GlobalModules.GetModule<InputModule>().SetInputProfile<MinigameDefaultInput>();
        }

        public virtual void BeginUnloadMinigame()
        {
            GameModulesHandler.GameModules.GetModule<MinigameModule>().BeginUnloadMinigame();
        }
    }
}
