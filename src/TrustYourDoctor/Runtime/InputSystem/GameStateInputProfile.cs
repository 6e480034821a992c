/*
 * Switches between the desktop and gamepad gameplay subprofiles according to the current input
 * regime, and forwards each tick to whichever one is active. Initiate applies the current regime
 * at once, then follows regime changes. Suspend deactivates the active subprofile and stops
 * listening. Both subprofiles are created lazily and reused, so their constructor subscriptions
 * happen once per profile instance.
 */
using MiteZa;
using MiteZa.Core;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.MouseGameplay;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;
using UnityEngine.InputSystem;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;

namespace TrustYourDoctor.Runtime.InputSystem
{
    public class GameStateInputProfile : InputProfile
    {
        private DesktopGameplaySubprofile _desktopSubprofile;
        private GamepadGameplaySubprofile _gamepadSubprofile;
        private InputSubprofile _activeSubprofile;

        public override bool KeepCached => true;

        /// <summary>
        /// Built on first use and kept afterwards, so switching regimes back and forth reuses the
        /// same instance.
        /// </summary>
        private DesktopGameplaySubprofile DesktopSubprofile =>
            _desktopSubprofile ?? (_desktopSubprofile = new DesktopGameplaySubprofile());

        private GamepadGameplaySubprofile GamepadSubprofile =>
            _gamepadSubprofile ?? (_gamepadSubprofile = new GamepadGameplaySubprofile());

        private InputSubprofile ActiveSubprofile
        {
            get => _activeSubprofile;
            // Deactivates the old subprofile before activating the new one; assigning the current
            // instance does nothing, so repeated regime events do not reactivate it, and assigning
            // null only deactivates.
            set
            {
                if (_activeSubprofile == value)
                    return;

                _activeSubprofile?.Deactivate();
                _activeSubprofile = value;
                _activeSubprofile?.Activate();
            }
        }

        public override void Initiate()
        {
            base.Initiate();
            var manager = GetInputModule().InputRegimeManager;
            // Applied before subscribing, so the starting regime takes effect even if no change
            // event ever arrives.
            OnInputRegimeChanged(manager.CurrentInputRegime);
            manager.OnInputRegimeChanged += OnInputRegimeChanged;
        }

        public override void Suspend()
        {
            base.Suspend();
            ActiveSubprofile = null;
            GetInputModule().InputRegimeManager.OnInputRegimeChanged -= OnInputRegimeChanged;
        }

        public override void Tick()
        {
            base.Tick();
            _activeSubprofile?.Update();
        }

        public void OnInputRegimeChanged(InputRegime argNewRegime)
        {
            switch(argNewRegime)
            {
                case InputRegime.Desktop:
                    ActiveSubprofile = DesktopSubprofile;
                    break;
                case InputRegime.Gamepad:
                    ActiveSubprofile = GamepadSubprofile;
                    break;
                default:
                    Debug.LogError($"Input regime {argNewRegime} is not supported in {nameof(GameStateInputProfile)}");
                    // An unsupported regime leaves no gameplay subprofile active.
                    ActiveSubprofile = null;
                    break;
            }
        }
    }
}
