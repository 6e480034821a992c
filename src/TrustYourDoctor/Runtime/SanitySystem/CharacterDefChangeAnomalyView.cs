/*
 * A visibility anomaly that swaps the outside visitor's character definition for an alternate
 * prefab while the view is visible, and restores the original when it is hidden.
 * GetAnomalyController builds a CharacterSwitcher for the current outside visitor. SetVisible
 * switches only when the state actually changes. The controller's End kills the view, putting the
 * original look back first if it was swapped and destroying the object afterwards.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    public class CharacterDefChangeAnomalyView : VisibilityAnomalyView
    {
        [SerializeField] 
        private CharacterDefinitionComponent prefab;
        private CharacterSwitcher switcher;

        /// <summary>
        /// Tracks whether the alternate definition is applied, so SetVisible and Kill know whether
        /// a restore is needed.
        /// </summary>
        private bool isSwitched;
        /// <summary>
        /// Once set, SetVisible ignores further changes and Kill does not run again.
        /// </summary>
        private bool kill;

        public override VisibilityAnomalyProvider.Controller GetAnomalyController(VisibilityAnomalyProvider anomalyProvider)
        {
            // Without a visitor outside there is no switcher, and the view leaves the look as it is.
            bool hasVisitor = GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetOutsideProcess(out VisitorProcess visitorProcess);
            switcher = hasVisitor ? new CharacterSwitcher(visitorProcess.CharacterView, prefab) : null;
            return new Controller(anomalyProvider, this);
        }

        public override void SetVisible(bool visible)
        {
            if(kill || switcher == null)
                return;
            if(visible == isSwitched)
                return;
            isSwitched = visible;
            if (visible)
            {
                switcher.SetCharacterDefAlternate();
            }
            else
            {
                switcher.SetCharacterDefOriginal();
            }
        }

        private void Kill()
        {
            if(kill)
                return;
            kill = true;
            // When swapped, destruction waits for the restore callback so the original look is
            // back before the object goes.
            if (isSwitched)
                switcher.SetCharacterDefOriginal(() => Destroy(gameObject));
            else
                Destroy(gameObject);
        }

        private class Controller : VisibilityAnomalyProvider.Controller
        {
            public Controller(TrustYourDoctor.Core.SanitySystem.AnomalyProvider root, VisibilityAnomalyView anomalyView) : base(root, anomalyView)
            {
            }

            protected override void End()
            {
                // The base End runs first, then Kill restores the look and destroys the view.
                base.End();
                if (anomalyView)
                    (anomalyView as CharacterDefChangeAnomalyView).Kill();
            }
        }
    }
}
