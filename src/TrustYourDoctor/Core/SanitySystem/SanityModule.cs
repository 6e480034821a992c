/*
 * Owns the player's sanity, clamped to 0 to 100, and the laudanum effect. Start loads the saved
 * value, then subscribes to laudanum use and day-state changes. Each Tick advances the active
 * laudanum effect and ends it once its Tick returns false. Sanity placed in sanityValueBuffer is
 * applied only when the day reaches its conclusion state.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.UsableItems;
using UnityEngine;

namespace TrustYourDoctor.Core.SanitySystem
{
    /// <summary>
    /// Holds the player's sanity value and the laudanum effect
    /// </summary>
    public class SanityModule: GameModule
    {
        private float _sanityValue = 0;
        public float SanityValue
        {
            get => _sanityValue;
            // Private, so outside code changes sanity only through AddSanityValueDirect or the
            // buffer. Example: 95 plus 10 stores 100.
            private set
            {
                if (_sanityValue == value)
                    return;
                
                _sanityValue = Mathf.Clamp(value, 0, 100f);
                
                GameModulesHandler.GameModules.GetModule<EventGameModule>().SanityEventBus.InvokeSanityIncreased(_sanityValue);
            }
        }

        private LaudanumEffect laudanumEffect = null;
        /// <summary>
        /// Other code, such as the manipulator creature, reads this to suppress anomalies while
        /// laudanum is on.
        /// </summary>
        public bool IsLaudanumEffectActive => laudanumEffect != null;

        /// <summary>
        /// Accumulates pending change that OnDayStateChanged adds and then resets to zero.
        /// </summary>
        public float sanityValueBuffer = 0f;

        public void AddSanityValueDirect(float argSanityChange)
        {
            SanityValue += argSanityChange;
        }

        public override void Start()
        {
            Load();

            var eventsBus = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            
            eventsBus.InteractableEventBus.OnDrankLaudanum += OnLaudanumUsed;
            eventsBus.DayFlowEventsBus.OnDayStateChanged += OnDayStateChanged;
        }

        /// <summary>
        /// Применим накопленную санити при завершении дня
        /// </summary>
        /// <param name="argDayState"></param>
        private void OnDayStateChanged(DayState argDayState)
        {
            if (argDayState is not DayConclusionState)
                return;

            SanityValue += sanityValueBuffer;
            sanityValueBuffer = 0f;
        }

        public override void End()
        {
            EndLaudanumEffect();
        }

        public override void Tick()
        {
            base.Tick();

            if (laudanumEffect == null)
                return;

            if (!laudanumEffect.Tick())
                EndLaudanumEffect();
        }

        /// <summary>
        /// A second dose while the effect runs is ignored by BeginLaudanumEffect rather than
        /// restarting it.
        /// </summary>
        private void OnLaudanumUsed() => BeginLaudanumEffect();

        private void Load()
        {
            var saveData = SaveUtils.SaveData.GetModule<SanitySaveModule>().SaveData;

            if (saveData == null)
                return;

            // Writes the field directly, so loading raises no sanity event. Without save data the
            // field keeps 0.
            _sanityValue = saveData.sanityValue;
        }

        private void BeginLaudanumEffect()
        {
            if (laudanumEffect != null)
                return;
            
            laudanumEffect = new LaudanumEffect(useEffectTimer: true);
            laudanumEffect.StartEffect();
        }

        private void EndLaudanumEffect()
        {
            if (laudanumEffect == null)
                return;
            
            laudanumEffect.EndEffect();
            laudanumEffect = null;
        }
    }
}
