/*
 * Drives the stethoscope's audio cue. When the drop target under the dragged stethoscope changes,
 * DragTargetChange cancels the running pulse and sound. For non-body-part targets it resets the
 * cue shader. Otherwise it takes the sound and noise settings from the hovered part's symptom, or
 * from the part's data when it has none, and starts a looping pulse. Each pulse plays the sound
 * once and scales the cue from its 0.01 default to 0.2 over the sound's length. Every tween uses
 * dtSync as its target, so one Kill stops them.
 */
using MiteZa.Extensions;
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Runtime.InterationSystem;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Minigames.Stethoscope
{
    [RequireComponent(typeof(DragTarget))]
    public class StethoscopeView : MonoBehaviour, IDragEventReceiver
    {
        [Header("Shader")]
        [SerializeField] private Renderer audioCueRenderer;
        [SerializeField] private float noisiness = 1.2f;
        private Material mat;
        [SerializeField] private float waveDuration = 1.8f;

        private int prop_Noisiness = Shader.PropertyToID("_Noisiness");
        private int prop_NoisePower = Shader.PropertyToID("_NoisePower");
        private int prop_FinalPower = Shader.PropertyToID("_FinalEffectPower");
        private int prop_Color = Shader.PropertyToID("_Color");
        
        private StethoscopeBodyPart currentHover;
        private StethoscopeSymptom currentHoverSymptom;

        [System.NonSerialized] private Camera cam;

        private EventInstance soundInstance;
        private EventReference soundRef;

        /// <summary>
        /// Private object used only as a tween target, so killing it cancels exactly this view's
        /// pulse.
        /// </summary>
        private object dtSync;
        
        private void Awake()
        {
            // Renderer.material gives this renderer its own material instance, so the shader
            // changes here stay local to it.
            mat = audioCueRenderer.material;
            mat.SetFloat(prop_FinalPower, 0);
            dtSync = new object();
            SetDefaultSize();
        }

        private void SetDefaultSize()
        {
            audioCueRenderer.transform.localScale = Vector3.one * 0.01f;
        }

        private void OnDestroy()
        {
            DOTween.Kill(dtSync);
        }

        public void Init(Camera minigameCamera)
        {
            cam = minigameCamera;
        }

        public void DragTargetChange(DropTarget oldTarget, DropTarget newTarget)
        {
            // Killing the tween runs its OnKill, which snaps the cue back to default size before
            // the new target is applied.
            DOTween.Kill(dtSync);
            Stop();

            // A null or non-body-part target clears the hover and turns the effect off with zero
            // final power and a white color.
            if (newTarget == null || newTarget as StethoscopeBodyPart is null)
            {
                currentHover = null;
                currentHoverSymptom = null;
                mat.SetFloat(prop_FinalPower, 0);
                mat.SetColor(prop_Color, Color.white);
            }
            else
            {
                currentHover = newTarget as StethoscopeBodyPart;
                // A part with a symptom uses that symptom's noise power and sound. A part without
                // one gets zero noisiness and the body part's own sound.
                if (currentHover.Symptom)
                {
                    currentHoverSymptom = currentHover.Symptom;
                    mat.SetFloat(prop_Noisiness, noisiness);
                    mat.SetFloat(prop_NoisePower, currentHoverSymptom.NoisePower);
                    soundRef = currentHoverSymptom.symptomSound;
                }
                else
                {
                    currentHoverSymptom = null;
                    mat.SetFloat(prop_Noisiness, 0);
                    soundRef = currentHover.Data.sound;
                }
                
                currentHover.Show();

                DoWaves();
            }

            // The previous body part is hidden only after the new one has been shown.
            if (oldTarget is StethoscopeBodyPart oldBodyPart)
            {
                oldBodyPart.Hide();
            }
        }

        private void DoWaves()
        {
            var duration = Play();

            SetDefaultSize();
            // OnComplete calls DoWaves again, so the pulse repeats from scale 0.01 until the tween
            // is killed.
            audioCueRenderer.transform.DOScale(0.2f, duration).SetTarget(dtSync).SetEase(Ease.OutCubic).OnKill(SetDefaultSize).OnComplete(DoWaves);
        }

        public void OnDrag()
        {
        }

        private void Stop()
        {
            soundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }

        private float Play()
        {
            soundInstance = RuntimeManager.CreateInstance(soundRef);
            // Places the 3D sound at the hovered body part.
            soundInstance.set3DAttributes(RuntimeUtils.To3DAttributes(currentHover.transform.position));
            soundInstance.start();
            EventDescription eventDescription;
            soundInstance.getDescription(out eventDescription);
            eventDescription.getLength(out var length);
            // Release marks the instance to be freed once it stops; playback goes on until then.
            soundInstance.release();

            // FMOD gives the length in milliseconds, so 2400 becomes a 2.4 s pulse.
            return length * 0.001f;
        }

        public void OnBeginDrag()
        {
        }

        public void OnDropFailed()
        {
        }

        public void OnDrop(DropTarget target)
        {
        }
    }
}
