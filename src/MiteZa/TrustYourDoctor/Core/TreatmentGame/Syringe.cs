/*
 * Drives a syringe game item: dose requests from fill-collider clicks, number keys and TryAddDose
 * are filtered by the fixed target and the auto-fill count, capped by the medicine's maximum and
 * passed to the current SyringeMedicine coroutine, whose total-dose event moves the handle and
 * plays fill or empty sounds. StartUse plays the activation animation, which sets the medicine and
 * then triggers an auto-fill; Inject builds the medicine before the inject animation empties the
 * syringe; EndUse empties and clears it. StartMix, EndMix and SetMedicine switch between a single
 * liquid medicine and a MixedSyringeMedicine, and LiquidFactory supplies pooled liquid objects.
 */
using System;
using System.Linq;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [System.Serializable]
    public class LiquidFactory
    {
        [SerializeField] private com.MiteZa.Misc.Pool<SyringeLiquid> liquidsPool;
        
        /// <summary>
        /// Takes the next pooled liquid, resets its local position and links it to the medicine
        /// through Liquid before returning it.
        /// </summary>
        public SyringeLiquid Create(LiquidSyringeMedicine argLiquidMedicine)
        {
            var liquid = liquidsPool.GetNext();
            liquid.transform.localPosition = Vector3.zero;
            argLiquidMedicine.Liquid = liquid;
                
            return liquid;
        }
    }
    
    public class Syringe : global::TrustYourDoctor.Core.GameItems.GameItem
    {
        /// <summary>
        /// Handle move time per dose step: a change of 4 doses animates over 0.12 s.
        /// </summary>
        public const float HandleAnimationOneDoseDuration = 0.03f;
        public event System.Action<int> OnFillValueChanged;
        
        public bool canMixMedicines;
        /// <summary>
        /// -1 means no fixed target; otherwise TrySetDose accepts only this value or 0, and
        /// TryAddDose jumps straight to it or to empty.
        /// </summary>
        [GUIDisable]
        public int syringeFillValueTarget = -1;
        [Space(20)]
        public SyringeFillCollider[] syringeFillColliders;
        public Transform handleTransform;
        
        private bool _isInteractable;
        /// <summary>
        /// 0 turns auto-fill off; otherwise a dose request of -1 and any TryAddDose step fill to
        /// this count.
        /// </summary>
        [SerializeField]
        private int autoFillCount = 0;

        [Header("Liquid")] [SerializeField] private LiquidFactory liquidFactory;
        
        [Header("Animations")] 
        public DoTweenAnimationController animationController;

        [GUIDisable]
        public bool isInjecting = false;
        [GUIDisable, SerializeField] 
        private MedicineComponent currentMedicine;
        [GUIDisable, SerializeField, SerializeReference] 
        public SyringeMedicine SyringeMedicine;
        public MedicineComponent CurrentMedicine => currentMedicine;
        
        public event System.Action<bool> OnMixModeChange;
        
        private void Start()
        {
            foreach (var fillCollider in syringeFillColliders)
            {
                fillCollider.OnClick += OnColliderClick;
            }
            
            // The handler is attached to the SyringeMedicine instance assigned when Start runs.
            SyringeMedicine.OnTotalDoseChanged += OnTotalDoseChanged;
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus.OnNumberDown += OnNumberClick;
        }

        protected void OnDestroy()
        {
            foreach (var fillCollider in syringeFillColliders)
            {
                fillCollider.OnClick -= OnColliderClick;
            }
            
            SyringeMedicine.OnTotalDoseChanged -= OnTotalDoseChanged;
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus.OnNumberDown -= OnNumberClick;
        }

        /// <summary>
        /// A mixable component joins an active mixed medicine as a new entry; otherwise the old
        /// medicine is disposed and replaced by a single one for the component.
        /// </summary>
        public void SetMedicine(LiquidMedicineComponent argMedicineComponent)
        {
            currentMedicine = argMedicineComponent;

            var newSyringeMedicine
                = ComponentToSyringeMedicine(argMedicineComponent);

            newSyringeMedicine.liquidFactory = liquidFactory;

            if (argMedicineComponent.isMixable && this.SyringeMedicine is MixedSyringeMedicine mixedMedicine)
            {
               mixedMedicine.AddMedicine(newSyringeMedicine);

                return;
            }
            
            this.SyringeMedicine?.Dispose();

            SetNewSyringeMedicine(newSyringeMedicine);
        }

        void SetNewSyringeMedicine(SyringeMedicine argSyringeMedicine)
        {
            this.SyringeMedicine = argSyringeMedicine;
            this.SyringeMedicine.liquidFactory = liquidFactory;
        }

        /// <summary>
        /// Maps the component's runtime type to its syringe medicine, binding it to the module's
        /// active syringe rather than to this instance; other component types give null.
        /// </summary>
        public static LiquidSyringeMedicine ComponentToSyringeMedicine(LiquidMedicineComponent argMedicineComponent)
        {
            var syringeModule = GameModulesHandler.GameModules.GetModule<SyringeModule>();
            if (argMedicineComponent is MainMedicineComponent mainComponent)
            {
                var result = new CategorySyringeMedicine();

                result.medicineComponent = mainComponent;
                result.syringe = syringeModule.ActiveSyringe;
                
                return result;
            }
            
            if (argMedicineComponent is CultMedicineComponent cult)
            {
                var result = new CultSyringeMedicine();

                result.medicineComponent = cult;
                result.syringe = syringeModule.ActiveSyringe;

                return result;
            }

            if (argMedicineComponent is PanaceaMedicineComponent panacea)
            {
                var result = new PanaceaSyringeMedicine();

                result.medicineComponent = panacea;
                result.syringe = syringeModule.ActiveSyringe;
                
                return result;
            }

            return null;
        }

        private void OnNumberClick(int argNumber)
        {
            // A number key acts like a click on the collider with the same value index; keys
            // without one are ignored.
            var colliderInstance = syringeFillColliders.FirstOrDefault(x => x.ValueIndex == argNumber);

            if (!colliderInstance)
            {
                return;
            }
            
            OnColliderClick(colliderInstance);
        }
        private void OnColliderClick(SyringeFillCollider argFillCollider)
        {
            TrySetDose(argFillCollider.ValueIndex);
        }


        /// <summary>
        /// Turns a relative step into an absolute dose. With no target or auto-fill, a dosage of 3
        /// plus 2 requests 5; with autoFillCount 6, any positive step requests 6 and any negative
        /// one requests 0. Auto-fill is applied after the target, so it wins when both are set.
        /// </summary>
        public void TryAddDose(int argDoseChange)
        {
            if (SyringeMedicine == null || !_isInteractable || currentMedicine == null)
            {
                return;
            }
            
            var currentDosage = SyringeMedicine.DosageOf(currentMedicine);

            if (syringeFillValueTarget != -1)
            {
                if (argDoseChange > 0)
                {
                    argDoseChange = syringeFillValueTarget - currentDosage;
                }
                else
                {
                    argDoseChange = -currentDosage;
                }
            }

            if (autoFillCount != 0)
            {
                if (argDoseChange > 0)
                {
                    argDoseChange = autoFillCount - currentDosage;
                }
                else
                {
                    argDoseChange = -currentDosage;
                }
            }

            if (argDoseChange == 0)
            {
                return;
            }
            
            TrySetDose_Internal(currentDosage + argDoseChange);
        }

        public void TrySetDose(int argDose)
        {
            // && binds tighter than ||, so with a target set only the target or 0 passes.
            if (SyringeMedicine == null || !_isInteractable || syringeFillValueTarget != -1 && argDose != syringeFillValueTarget && argDose != 0)
            {
                return;
            }

            TrySetDose_Internal(argDose);
        }

        private void TrySetDose_Internal(int argDose)
        {
            // -1 asks for the auto-fill amount and does nothing when auto-fill is off.
            if (argDose == -1)
            {
                argDose = autoFillCount;

                if (autoFillCount == 0)
                {
                    return;
                }
            }

            // Keeps the request within 0..argDose, so the medicine's maximum only lowers it: a
            // maximum of 6 with a request of 9 fills 6, and with a request of 2 fills 2.
            var fillDose =
                Mathf.Clamp(SyringeMedicine.GetMaximumDose(currentMedicine), 0, argDose);

            // A single liquid medicine gets its liquid initialized here; the mixed one does this
            // inside its own SetDose.
            if (SyringeMedicine is LiquidSyringeMedicine liquidMedicine)
            {
                liquidMedicine.InitializeLiquid(currentMedicine);
            }
            
            StartCoroutine(SyringeMedicine.SetDose(currentMedicine, fillDose));
        }

        public void DoEmpty()
        {
            StartCoroutine(SyringeMedicine.DoEmpty(currentMedicine));
        }
        
        public void DoEmptyAll(System.Action argOnEmptyDone = null)
        {
            if (SyringeMedicine == null)
            {
                return;
            }

            // Input is locked while emptying and restored to its earlier state once the coroutine
            // reports completion.
            var old = _isInteractable;
            _isInteractable = false;
            StartCoroutine(SyringeMedicine.DoEmptyAll(() =>
            {
                _isInteractable = old;
                argOnEmptyDone?.Invoke();
            }));
        }

        private void OnTotalDoseChanged(int argTotalDose, int argDoseDelta)
        {
            if (SyringeMedicine == null)
            {
                return;
            }
            
            OnFillValueChanged?.Invoke(argTotalDose);
            
            
            // Stops any running handle tween so a new change restarts the move from wherever the
            // handle is.
            handleTransform.DOKill();
            var totalDose = SyringeMedicine.TotalDose;
            // The handle is parented under the collider whose value index equals the total dose,
            // falling back to LastOf when none matches, then slides to its origin over 0.03 s per
            // dose changed, e.g. a delta of -3 takes 0.09 s.
            var colliderInstance = syringeFillColliders.FirstOrDefault(x => x.ValueIndex == totalDose);
            if (!colliderInstance)
            {
                colliderInstance = syringeFillColliders.LastOf();
            }
            
            handleTransform.SetParent(colliderInstance.transform);
            handleTransform.DOLocalMove(Vector3.zero, HandleAnimationOneDoseDuration * Mathf.Abs(argDoseDelta));

            // The sign of the delta picks the fill or empty sound; a zero delta plays none.
            if (argDoseDelta > 0)
            {
                AudioManager.instance.PlayOneShot(AudioManager.instance.references.needleFill, transform.position);
            }
            else if (argDoseDelta < 0)
            {
                AudioManager.instance.PlayOneShot(AudioManager.instance.references.needleEmpty, transform.position);
            }
        }

        public bool CanInject()
        {
            return SyringeMedicine != null && SyringeMedicine.TotalDose > 0;
        }

        public void Inject(IPatient patient)
        {
            isInjecting = true;
            GameModulesHandler.GameModules.GetModule<CameraModule>().FocusCamera(FixedCamera.FocusPointsType.Default);
            // The medicine is built before the animation, because the inject animation empties the
            // syringe before InjectedAction applies it to the patient.
            var medicine = SyringeMedicine.CreateMedicine();
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InteractableEventBus.InvokeOnStartToInject();

            SyringeInjectAnimation.AnimationContext context = new SyringeInjectAnimation.AnimationContext
            {
                InjectedAction = () =>
                {
                    patient.TreatmentModel.UseMedicine(medicine, false);

                    isInjecting = false;
                }
            };
            
            // Once the inject animation ends, the syringe returns via deactivation and drops its
            // medicine state.
            DoTweenAnimationController.DoTweenAnimationCallback wasteSyringeCallback =
                new DoTweenAnimationController.DoTweenAnimationCallback
                {
                    startAction = null,
                    endAction = () =>
                    {
                        animationController.Play("deactivation");
                        currentMedicine = null;
                        SyringeMedicine = null;
                    }
                };
            
            animationController.PlayWithContext("inject", context, wasteSyringeCallback);
        }

        public void StartUse(LiquidMedicineComponent argLiquidMedicine)
        {
            // Input is enabled before activation; the animation itself calls SetMedicine, and the
            // success callback then requests the auto-fill amount with -1.
            _isInteractable = true;
            
            var activationContext = new SyringeActivationAnimation.AnimationContext()
            {
                medicineComponent = argLiquidMedicine,
                successfullEndCallback = () =>
                {
                    TrySetDose_Internal(-1);
                    _isInteractable = true;
                }
            };
            
            animationController.PlayWithContext("activation", activationContext, default);
        }
        
        public void EndUse(System.Action argOnEnd = null)
        {
            // Emptying starts with the deactivation animation and clears SyringeMedicine when it
            // finishes; argOnEnd follows the animation's end, which is not tied to the emptying.
            _isInteractable = false;
            
            var deactivationCallback = new DoTweenAnimationController.DoTweenAnimationCallback
            {
                startAction = () =>
                {
                    DoEmptyAll(() =>
                    {
                        SyringeMedicine = null;
                    });
                },
                endAction = () =>
                {
                    argOnEnd?.Invoke();
                }
            };
            
            animationController.Play("deactivation", deactivationCallback);
        }

        public void StartMix()
        {
            // An existing single liquid medicine becomes the first entry, keeping its dose; any
            // other medicine is replaced by an empty mixed one.
            if (this.SyringeMedicine is LiquidSyringeMedicine liquidSyringeMedicine)
            {
                var mixedMedicine = new MixedSyringeMedicine(liquidSyringeMedicine);
                SetNewSyringeMedicine(mixedMedicine);
            }
            else
            {
                var mixedMedicine = new MixedSyringeMedicine();
                SetNewSyringeMedicine(mixedMedicine);
            }
            
            OnMixModeChange?.Invoke(true);
        }

        public void EndMix()
        {
            // Every entry is emptied with input locked, then a fresh single medicine for
            // currentMedicine replaces the mixed one; OnMixModeChange(false) fires right away,
            // before the emptying completes.
            if (this.SyringeMedicine is MixedSyringeMedicine mixedMedicine)
            {
                _isInteractable = false;
                
                StartCoroutine(mixedMedicine.DoEmptyAll(() =>
                {
                    _isInteractable = true;
                    this.SyringeMedicine = ComponentToSyringeMedicine(currentMedicine as LiquidMedicineComponent);
                    this.SyringeMedicine.liquidFactory = liquidFactory;
                }));
                
                OnMixModeChange?.Invoke(false);
            }
        }

        public void ToggleMixMode()
        {
            if (this.SyringeMedicine is MixedSyringeMedicine)
            {
                EndMix();
            }
            else
            {
                // Mix mode starts only when the global mix_medicine flag is set and this syringe
                // allows mixing; leaving it has no condition.
                if (GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().HasFlags("mix_medicine"))
                {
                    if (canMixMedicines)
                    {
                        StartMix();
                    }
                }
            }
        }
    }
}
