/*
 * Gives the doctor an item through the inventory's focus animation and waits for its completion
 * callback. It ends at once if no item is assigned.
 */
using System;
using System.Collections;
using MiteZa.Core;
using TrustYourDoctor.Core.GameItems;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class GiveItemWithFocus : ProgrammableEventSequence
    {
        [SerializeField] private GameItemInfo item;
        /// <summary>
        /// Forwarded to AddDoctorItemWithFocus together with the return-to-original-focus flag.
        /// </summary>
        [SerializeField] private float waitBeforeUnfocus = 0.4f;
        [SerializeField] private bool returnCamToOriginalFocusPoint = true;
        
        public override IEnumerator E_Seq()
        {
            // Unity's object truth test fails for both null and destroyed assets, so nothing is
            // given in either case.
            if (!item) yield break;
            
            bool itemGiven = false;
            
            Singleton<GameInventories>.Instance.AddDoctorItemWithFocus(item, () =>
            {
                itemGiven = true;
            }, waitBeforeUnfocus, returnCamToOriginalFocusPoint);

            yield return new WaitUntil(() => itemGiven);
        }
    }
}
