/*
 * Base class for diagnosis tools used on symptom body parts. When the mouse hovers over the tool,
 * its visual rises by hoverHeight with a slide-out sound, and it slides back with a slide-in sound
 * when the mouse leaves. The minigame context is built from the visitor currently inside. All
 * movement is measured from the visual's world y, recorded once in Awake.
 */
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.Diagnosis;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.InterationSystem;
using TrustYourDoctor.Runtime.Usables;
using UnityEngine;

namespace TrustYourDoctor.Runtime.DiagnosisTools
{
    public abstract class DiagnosisMinigameTool : BodypartMinigameTool<SymptomBodyPart>
    {
        [SerializeField] protected DiagnosisToolData diagnosisTool;
        public override ScriptableObject ToolDataReference => diagnosisTool;

        protected override MinigameContext MinigameArgs
        {
            get
            {
                // The context is built from whatever process the lookup returns.
                GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out VisitorProcess process);
                return new DiagnosisMinigameContext(process, this);
            }
        }

        [SerializeField] private Transform visual;
        [SerializeField] protected float hoverHeight = 0.1f;
        [SerializeField] protected FMODUnity.EventReference slideOutSound;
        [SerializeField] protected FMODUnity.EventReference slideInSound;
        
        protected bool hoverActive = true;
        private float posY0;

        protected override void Awake()
        {
            base.Awake();

            // If no separate visual is assigned, the tool's own transform is moved.
            if (visual is null)
                visual = transform;
            // The rest height is captured in world space. Moving the tool's parent after Awake
            // shifts the hover baseline.
            posY0 = visual.position.y;
        }

        private void OnEnable()
        {
            // Snaps back to the rest height on enable, so a tool disabled mid-hover does not
            // reappear lifted.
            var pos = visual.position;
            pos.y = posY0;
            visual.position = pos;
        }

        private void OnDisable()
        {
            // Stops any hover tween still targeting the visual, so it does not keep running while
            // the tool is disabled.
            DOTween.Kill(visual);
        }

        public override void MouseEnter()
        {
            base.MouseEnter();
            if (hoverActive)
            {
                AudioManager.instance.PlayOneShot(slideOutSound, transform.position);
                MoveYTo(hoverHeight);
            }
        }

        public override void MouseExit()
        {
            base.MouseExit();
            if (hoverActive)
            {
                AudioManager.instance.PlayOneShot(slideInSound, transform.position);
                MoveYTo();
            }
        }
        
        /// <summary>
        /// The running tween is killed first, so quick enter and exit events do not stack tweens.
        /// The offset is taken from the rest height. For example, a rest y of 1.0 with hoverHeight
        /// 0.1 moves to 1.1 in 0.2 s, linearly.
        /// </summary>
        protected void MoveYTo(float f = 0f)
        {
            DOTween.Kill(visual);
            visual.DOMoveY(posY0 + f, 0.2f).SetEase(Ease.Linear);
        }
    }
}
