/*
 * Clickable door that becomes interactable when a visitor knocks and closes that window again when
 * it is clicked. A knock event starts a coroutine that sets _canInteractBase and spawns four knock
 * marks with a door punch tween. A click, from the mouse or the door shortcut event, raises a
 * door-interacted event on the interactable bus and stops the knock coroutine. SwitchDoorState is
 * a separate toggle that swaps the door visual, the open and close sounds, the ambiance parameter
 * and the opened or closed events.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Unity.Mathematics;

namespace TrustYourDoctor.Runtime.Clickable
{
    public class InteractableDoor : Interactable
    {
        [SerializeField]
        private KnockAnimation knockPrefab;

        public GameObject door;
        private bool _isOpen;
        private bool _isKnocking;
        private Coroutine _knockCoroutine;
        /// <summary>
        /// Number of knock sounds, marks and punches per knock event, spaced 0.2 s apart, so one
        /// knock sequence lasts about 0.8 s.
        /// </summary>
        private const int MaxKnockCount = 4;
        /// <summary>
        /// Only gate for clicks: set true when a knock sequence starts and false when the door is
        /// clicked, so clicks before any knock do nothing.
        /// </summary>
        private bool _canInteractBase; 
        
        /// <summary>
        /// Routed through CanInteract so the base MouseDown and the shortcut subscription share one
        /// gate.
        /// </summary>
        public override bool IsInteractable => CanInteract();
        
        void Start()
        {
            var eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventGameModule.VisitorEventBus.OnDoorKnocked += OnDoorKnocked;
            // Removed in OnDestroy, like the knock handler.
            eventGameModule.InputsEventBus.OnClickedDoorShortcut += MouseDown;
        }

        void OnDestroy()
        {
            GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.OnDoorKnocked -= OnDoorKnocked;
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus.OnClickedDoorShortcut -= MouseDown;
        }
        
        /// <summary>
        /// Flips the open state first, then branches on the new value: closing sets the ambiance
        /// parameter to 0 and raises DoorClosed, opening sets it to 0.7 and raises DoorOpened.
        /// </summary>
        public void SwitchDoorState()
        {
            var eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            _isOpen = !_isOpen;

            if (!_isOpen)
            {
                AudioManager.instance.TransitionManager.GetSound(AudioManager.instance.references.dayAmbiance, false, false, false, true).audioInstance.setParameterByName("Parameter 1", 0f);
                AudioManager.instance.PlayOneShot(AudioManager.instance.references.doorClose, transform.position);
                eventGameModule.VisitorEventBus.InvokeDoorClosed();
            }
            else
            {
                AudioManager.instance.TransitionManager.GetSound(AudioManager.instance.references.dayAmbiance, false, false, false, true).audioInstance.setParameterByName("Parameter 1", 0.7f);
                AudioManager.instance.PlayOneShot(AudioManager.instance.references.doorOpen, transform.position);
                eventGameModule.VisitorEventBus.InvokeDoorOpened();
            }

            // The door object is visible only while closed.
            door.SetActive(!_isOpen);
        }

        /// <summary>
        /// Interaction is enabled after one frame, at the start of the knocks, so the player may
        /// click before all four have played; the click stops the remaining ones.
        /// </summary>
        IEnumerator E_KnockAnimation()
        {
            yield return null;
            _canInteractBase = true;
            for (var i = 0; i < MaxKnockCount; i++)
            {
                AudioManager.instance.PlayOneShot(AudioManager.instance.references.doorKnock, transform.position);

                var position = door.transform.position;
                // Random.Range with int bounds excludes the upper one, so x moves right by 0.5 to
                // 1.4. Marks climb with each knock: y offsets are 0.4, 0.9, 1.4 and 1.9 for i = 0
                // to 3, and z is one unit less than the door's.
                var knockPosition = new Vector3(position.x + UnityEngine.Random.Range(5, 15) * 0.1f, position.y + i * 0.5f + 0.4f, position.z - 1);
                PlayOneKnock(knockPosition);
                
                door.transform.DOPunchPosition(Vector3.forward * 0.25f, 0.2f, 1);
                
                yield return new WaitForSeconds(0.2f);
            }
        }

        private void PlayOneKnock(Vector3 knockPosition)
        {
            // Each mark is its own instance and destroys itself in the second callback passed to
            // PlayAnimation, so finished marks do not accumulate.
            var knockAnimation = Instantiate(knockPrefab, knockPosition, quaternion.identity);
            knockAnimation.PlayAnimation(null, () =>
            {
                Destroy(knockAnimation.gameObject);
            });
        }

        void OnDoorKnocked()
        {
            // A new knock overwrites the stored handle without stopping an earlier coroutine, so
            // only the latest can be stopped by a click.
            _knockCoroutine = StartCoroutine(E_KnockAnimation());
        }

        IEnumerator EOnKnock()
        {
            yield return new WaitForSeconds(1);
            _canInteractBase = true;
        }

        /// <summary>
        /// TryGetModule keeps the click from failing when the event module is absent; the gate is
        /// still closed and the knocks still stopped.
        /// </summary>
        protected override void OnClick()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var moduleEventGameModule))
                moduleEventGameModule.InteractableEventBus.InvokeDoorInteracted();
            
            _canInteractBase = false;

            // The handle is null until the first knock; StopCoroutine on an already finished
            // coroutine is harmless.
            if (_knockCoroutine != null)
            {
                StopCoroutine(_knockCoroutine);
            }
        }

        public override bool CanInteract()
        {
            return _canInteractBase;
        }
    }
}
