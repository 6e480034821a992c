/*
 * Endless mode that keeps base scoring unchanged and only adds its own UI widget at Start.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Runtime.EventsBus;

namespace TrustYourDoctor.Runtime.Modes
{
    public class NightmareModule : EndlessBaseModule
    {
        public override void Start()
        {
            base.Start();
            
            GameModulesHandler.GlobalModules.GetModule<UIModule>().ShowWidget("NightmareModeUI");
        }
    }
}
