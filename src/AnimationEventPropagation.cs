using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Postav na stejný objekt jako animátor. Umožňuje přeposílat události z animace.
/// </summary>
[DisallowMultipleComponent]
public class AnimationEventPropagation : MonoBehaviour
{
    
    /// <summary>
    /// Names are matched exactly. With duplicate names, only the first entry is invoked or receives
    /// callbacks.
    /// </summary>
    [SerializeField]
    public List<NamedEvent> namedEvents = new();

    
    [System.Serializable]
    public class NamedEvent
    {
        public string name;
        public UnityEvent @event;
        
        public NamedEvent() { }

        /// <summary>
        /// Creates the UnityEvent so listeners can be added right away. The parameterless
        /// constructor leaves it to serialization.
        /// </summary>
        public NamedEvent(string name)
        {
            this.name = name;
            this.@event = new UnityEvent();
        }
    }

    [SerializeField] 
    public UnityEvent @event;

    /// <summary>
    /// Pošle událost bez názvu
    /// </summary>
    public void DoSendEvent()
    {
        @event.Invoke();
    }

    /// <summary>
    /// Pokusí se najít správnou událost na základě <paramref name="evName"/> a pokud ji najde, zavolá ji
    /// </summary>
    /// <param name="evName">Název události</param>
    public void DoSendNamedEvent(string evName)
    {
        var namedEvent = namedEvents.FirstOrDefault(e => e.name == evName);
        // An unknown name is ignored without any error.
        namedEvent?.@event.Invoke();
    }

    /// <summary>
    /// Pokusí se najít správnou událost na základě <paramref name="eventName"/>, a pokud ji najde, přiřadí <paramref name="action"/>
    /// </summary>
    /// <param name="eventName">Název události</param>
    /// <param name="action">Přidávaná logika</param>
    public void AddNamedCallback(string eventName, UnityAction action)
    {
        var namedEvent = namedEvents.FirstOrDefault(e => e.name == eventName);
        // A listener for an unknown name is dropped; call EnsureEvent first so it attaches.
        namedEvent?.@event.AddListener(action);
    }

    /// <summary>
    /// Ujistí se, že existuje událost s daným názvem
    /// </summary>
    /// <param name="eventName">Název události</param>
    public void EnsureEvent(string eventName)
    {
        // Adds at most one entry per name, so calling it again with the same name changes nothing.
        if (namedEvents.IsNullOrEmpty() || !namedEvents.Any(e => e.name == eventName))
        {
            namedEvents.Add(new NamedEvent(eventName));
        }
    }
}
