/*
 * Unity asset, made from the editor's Create menu, that stores bankruptcy settings: a medicine
 * threshold, hourly reputation loss and a story event for the ending.
 */
using TrustYourDoctor.StorySystem.Events;
using UnityEngine;

namespace TrustYourDoctor.Core.Bankruptcy
{
    [CreateAssetMenu(fileName = "New BankruptcyInfo", menuName = "TrustYourDoctor/Data/Bankruptcy Info")]
    public class BankruptcyInfo : ScriptableObject
    {
        public int medicineBankruptcyThreshold;
        [Tooltip("The amount of reputation will be lost for each hour of bankruptcy.")]
        public float reputationDamage;
        public StoryEvent bankruptcyEndingEvent;
    }
}
