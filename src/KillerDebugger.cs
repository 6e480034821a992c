/*
 * Copies the value of active KillerCreatures into a serialized field so it can be watched in the
 * inspector. While enabled, it listens to creature activation on the event bus. It subscribes to
 * each activated killer's value changes and unsubscribes on deactivation. If several killers are
 * active, the field holds whichever reported last.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

public class KillerDebugger : MonoBehaviour
{
    [SerializeField] private float killerValue;
    
    private void OnEnable()
    {
        var em = GameModulesHandler.GameModules.GetModule<EventGameModule>();
        em.CreaturesEventBus.OnCreatureActivated += OnCreatureActivated;
        em.CreaturesEventBus.OnCreatureDectivated += OnCreatureDeactivated;
    }
    private void OnDisable()
    {
        var em = GameModulesHandler.GameModules.GetModule<EventGameModule>();
        
        // Mirrors OnEnable, so the bus holds no handlers of a disabled component.
        em.CreaturesEventBus.OnCreatureActivated -= OnCreatureActivated;
        em.CreaturesEventBus.OnCreatureDectivated -= OnCreatureDeactivated;
    }

    private void OnCreatureActivated(Creature argCreature)
    {
        if (argCreature is not KillerCreature killerCreature)
        {
            return;
        }
        // Other creature types are ignored; only KillerCreature exposes the value feed.
        killerCreature.OnValueChanged += OnKillerValueChanged;
    }

    private void OnKillerValueChanged(float argKillerValue)
    {
        killerValue = argKillerValue;
    }

    private void OnCreatureDeactivated(Creature argCreature)
    {
        if (argCreature is not KillerCreature killerCreature)
        {
            return;
        }
        killerCreature.OnValueChanged -= OnKillerValueChanged;
        // Reset so the field does not keep showing the last value of a creature that is gone.
        killerValue = 0;
    }
    
    
}
