/*
 * Magnifier tool and the context it passes to the magnifier minigame. The tool gathers the body
 * parts that can be magnified from the visitor inside, but only when that character can undress.
 * It caches the list until the visitor leaves. It is usable only when that list is non-empty, and
 * the list goes into a MagnifierMinigameContext along with the process and the tool.
 */
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.DiagnosisTools;
using TrustYourDoctor.Runtime.InterationSystem;
using TrustYourDoctor.Runtime.Usables;
using UnityEngine;

namespace TrustYourDoctor.Runtime.DiagnosisTools
{
    public class MagnifierMinigameContext : DiagnosisMinigameContext
    {
        /// <summary>
        /// The body parts the minigame may magnify, taken as given by the tool.
        /// </summary>
        public readonly SymptomBodyPart[] bodyParts;
        
        public MagnifierMinigameContext(SymptomBodyPart[] magnifiableBodyParts, VisitorProcess visitorProcess, Magnifier magnifier) : base(visitorProcess, magnifier)
        {
            bodyParts = magnifiableBodyParts;
        }
    }

    public class Magnifier : DiagnosisMinigameTool
    {
        private bool _interrupted;
        [SerializeField] private FMODUnity.EventReference activateSound;
        private SymptomBodyPart[] _magnifiableBodyParts;
        private SymptomBodyPart[] MagnifiableBodyParts
        {
            get
            {
                // A result is cached only after a successful lookup. A failed lookup returns a new
                // empty array without caching, so the next access tries again.
                if (_magnifiableBodyParts == null)
                {
                    if (GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out VisitorProcess process) && process.CharacterView.CanUndress)
                    {
                        // Flattens the body parts of every symptom container, keeping only those
                        // flagged as magnifiable.
                        _magnifiableBodyParts = process.CharacterView.symptomContainers.SelectMany(c => c.ControlledBodyParts.Where(bp => bp.canMagnifyBodypart)).ToArray();
                    }
                    else return new SymptomBodyPart[0];
                }

                return _magnifiableBodyParts;
            }
        }

        protected override string CustomWidget => "LupaMinigame";
        
        public override string UniqueName => "Lupa";

        protected override string MinigameToStart => "Magnifier";
        
        protected override MinigameContext MinigameArgs
        {
            get
            {
                GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out VisitorProcess process);
                return new MagnifierMinigameContext(MagnifiableBodyParts, process, this);
            }
        }

        protected override bool IsAllowed()
        {
            // Use is refused when there is nothing to magnify.
            return !MagnifiableBodyParts.IsNullOrEmpty();
        }

        public override void OnForceStopped()
        {
            _interrupted = true;
        }

        private void Start()
        {
            // Subscribes in Start so the cache can be cleared when a visitor leaves.
            GameModulesHandler.GameModules.GetModule<EventsBus.EventGameModule>().VisitorEventBus.VisitorLeft += OnVisitorLeft;
        }

        private void OnVisitorLeft(IVisitor argVisitor)
        {
            // Clearing the cache makes the next access rebuild the list for the next visitor.
            _magnifiableBodyParts = null;
        }
    }
}
