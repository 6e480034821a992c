using Cysharp.Threading.Tasks;
using MiteZa.GameModules;
using MiteZa.SceneManagement;
using TrustYourDoctor.Core.InputSystem;

namespace TrustYourDoctor.MainMenu
{
    /// <summary>
    /// Hard-resets the input module and reports full progress only after one frame has passed.
    /// </summary>
    public class FlushInputs : Action
    {
        private float _progress;
       
        public override float Progress => _progress;

        // Upon beginning of every scene we want to flush inputs as otherwise we got pressed inputs from previous scenes that didn't complete within the single frame
        public override async UniTask Start()
        {
            // Make sure we don't get any input events from prev scene before moving to another
            GameModulesHandler.GlobalModules.GetModule<InputModule>().HardReset();

            await UniTask.Yield();
            _progress = 1;
        }
    }
}
