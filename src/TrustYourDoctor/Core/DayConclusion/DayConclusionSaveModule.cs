/*
 * Save data listing the Ids of non-repeatable day-end stuffs already shown.
 */
using System.Collections.Generic;
using MiteZa.SaveSystem;

namespace TrustYourDoctor.Core.DayConclusion
{
    public class DayConclusionSaveModule : SaveModule
    {
        public List<int> calledStuffs = new();
    }
}
