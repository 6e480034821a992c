/*
 * Stethoscope diagnosis tool: always allowed, it starts the "Stethoscope" minigame and passes null
 * rather than the base class's empty string as its custom widget.
 */
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Runtime.DiagnosisTools;
using TrustYourDoctor.Runtime.InterationSystem;
using TrustYourDoctor.Runtime.Usables;
using UnityEngine;

namespace TrustYourDoctor.Runtime.DiagnosisTools
{
    public class Stethoscope : DiagnosisMinigameTool
    {
        public override string UniqueName => "Stethoscope";

        protected override string MinigameToStart => "Stethoscope";

        protected override string CustomWidget => null;

        protected override bool IsAllowed() => true;
    }
}
