/*
 * Camera focus point shared by several observers: it can be focused only while observers exist,
 * focusing notifies all of them with the first one chosen, and unfocusing notifies them with null.
 */
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;

namespace TrustYourDoctor.Runtime.ListPaper
{
    public class MultiObjectsFocusPoint : CameraFocusPoint
    {
        private CameraModule CameraModule => GameModulesHandler.GameModules.GetModule<CameraModule>();
        public override bool CanFocus => !CameraModule.GetObservers(this).IsNullOrEmpty();

        public override void OnFocus()
        {
            base.OnFocus();
            var observers = CameraModule.GetObservers(this);
            if (observers.IsNullOrEmpty())
            {
                return;
            }
            
            // FirstOrDefault takes whatever comes first in the order GetObservers returns.
            var observer = observers.FirstOrDefault();
            CameraModule.NotifyMultiFocusPointObservers(this, observer);
        }

        public override void OnUnfocus()
        {
            base.OnUnfocus();
            CameraModule.NotifyMultiFocusPointObservers(this, null);
        }
    }
}
