/*
 * Data asset, created from the editor's asset menu, holding endless-mode content in three arrays:
 * morning subroutines, general events and treatment events.
 */
using TrustYourDoctor.Core.Subroutines;
using UnityEngine;

namespace TrustYourDoctor.Core.EndlessMode
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Data/Endless/EndlessEvents")]
    public class EndlessEventsDatabase : ScriptableObject
    {
        public SubroutineBase[] morningEvents;
        public EndlessEventData[] events;
        public EndlessEventData[] treatmentEvents;
    }
}
