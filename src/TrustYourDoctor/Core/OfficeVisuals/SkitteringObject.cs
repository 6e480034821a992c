/*
 * Animates an insect that runs along one of its paths when the office visuals module tells it to.
 * Awake registers it with that module and hides it. When it honours arachnophobia mode, Awake also
 * ties Enabled to that setting, and OnDestroy undoes both steps. BeginMove claims a path, shows
 * the object and starts E_Move, whose stored handle is what marks it as moving. A run ends at the
 * path's end or on a click through MouseDown, and either way OnReached frees the path.
 */
namespace TrustYourDoctor.Core.OfficeVisuals
{
    using System.Collections;
    using System.Collections.Generic;
    using FMODUnity;
    using MiteZa.GameModules;
    using InputSystem;
    using Settings;
    using UnityEngine;

    public class SkitteringObject : MonoBehaviour, IDartsRaycastMouseDownListener
    {
        private enum InsectType
        {
            Tarakan,
            Spider
        }

        [SerializeField]
        protected Animator animator;
        [SerializeField]
        public Path[] traversiblePaths;
        [SerializeField]
        protected List<EventReference> moveSound;
        [SerializeField]
        protected float minMoveSpeed;
        [SerializeField]
        protected float maxMoveSpeed;
        [SerializeField]
        protected bool disabledInArachnophobiaMode;
        [SerializeField]
        private InsectType insectType;

        protected float moveSpeed;
        protected Path movePath;

        protected Coroutine animationRoutine;

        public bool Enabled { get; private set; } = true;
        public bool IsMoving => animationRoutine != null;

        /// <summary>
        /// Sets the threshold for the per-frame sound roll in E_Move, and Awake picks it from the
        /// insect type.
        /// </summary>
        private int minPossibility;

        protected virtual void Awake()
        {
            if (GameModulesHandler.GameModules.TryGetModule<OfficeVisualsGameModule>(out var module))
            {
                module.Register(this);
            }
            else
            {
                // Without the module no run would ever start, so the object is removed. Returning
                // here also skips the settings subscription.
                Destroy(gameObject);
                return;
            }
            if (insectType == InsectType.Tarakan) minPossibility = 8;
            else minPossibility = 9;

            gameObject.SetActive(false);
            if (disabledInArachnophobiaMode)
            {
                var settingsModule = GameModulesHandler.GlobalModules.GetModule<SettingsGameModule>();
                settingsModule.Model.Arachnophobia.onValueChanged += OnArachnophobiaSettingChanged;
                // Applies the current setting at once instead of waiting for a change.
                OnArachnophobiaSettingChanged(settingsModule.Model.Arachnophobia);
            }
        }

        private void OnArachnophobiaSettingChanged(bool argIsOn)
        {
            Enabled = !argIsOn;
        }

        private void OnDestroy()
        {
            if (GameModulesHandler.GameModules.TryGetModule<OfficeVisualsGameModule>(out var module))
            {
                module.Remove(this);
            }

            if (GameModulesHandler.GlobalModules.TryGetModule<SettingsGameModule>(out var settingsModule))
            {
                settingsModule.Model.Arachnophobia.onValueChanged -= OnArachnophobiaSettingChanged;
            }
        }

        public virtual void MouseDown()
        {
            if (!IsMoving)
                return;

            // Stopping the routine and clearing its handle ends the run where it stands, and
            // IsMoving is already false when OnDisturbed runs.
            StopCoroutine(animationRoutine);
            animationRoutine = null;

            OnDisturbed();
        }

        public virtual void BeginMove(Path movePath)
        {
            this.movePath = movePath;
            movePath.occupied = true;
            moveSpeed = Random.Range(minMoveSpeed, maxMoveSpeed);
            // The object must be active before StartCoroutine, as Unity cannot start a coroutine
            // on an inactive object.
            gameObject.SetActive(true);
            animationRoutine = StartCoroutine(E_Move());
        }

        protected virtual void OnDisturbed()
        {
            OnReached();
        }

        protected virtual void OnReached()
        {
            if (movePath != null && movePath.path)
            {
                movePath.occupied = false;
            }

            animator.SetBool("Moving", false);
        }

        protected virtual IEnumerator E_Move()
        {
            animator.SetBool("Moving", true);

            float dist = 0f;
            float pathLen = movePath.path.path.length;

            while (dist < pathLen)
            {
                // Integer Random.Range excludes its maximum, so rolls run from 1 to 9. At a
                // threshold of 8 only a 9 passes, one chance in nine per frame, and at 9 no roll
                // passes.
                if (Random.Range(1, 10) > minPossibility)
                {
                    var sound = Random.Range(0, moveSound.Count);
                    AudioManager.instance.PlayOneShot(moveSound[sound], transform.position);
                }
       
                // Loop wraps distances past the end back to the start, but the while loop stops
                // once dist reaches the path length.
                transform.SetPositionAndRotation(movePath.path.path.GetPointAtDistance(dist, PathCreation.EndOfPathInstruction.Loop), movePath.path.path.GetRotationAtDistance(dist, PathCreation.EndOfPathInstruction.Loop));
                dist += Time.deltaTime * moveSpeed;
                yield return null;
            }

            if (!IsMoving)
                yield break;

            OnReached();

            animationRoutine = null;
        }
    }
}
