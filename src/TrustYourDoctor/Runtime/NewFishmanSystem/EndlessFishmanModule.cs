/*
 * Chooses an eligible fishman at random for endless modes, using save data about each character's
 * last visit and the current patient count.
 */
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.Runtime.SaveModules;

namespace TrustYourDoctor.Runtime.NewFishmanSystem
{
    public class EndlessFishmanModule : FishmanGameplayModule
    {
        protected override bool GetAvailableFishmen(int requiredTransformLevel, out int outCharacterID, out FishmanData outFishmanData)
        {
            // Without the endless save module nothing is eligible, and the outputs are zero and
            // null.
            if (SaveUtils.SaveData.GetModule<EndlessBaseSaveModule>() == null)
            {
                outCharacterID = 0;
                outFishmanData = null;
                return false;
            }

            EndlessBaseSaveModule charactersSaveModule = SaveUtils.SaveData.GetModule<EndlessBaseSaveModule>();
            EndlessBaseModule infinityModule = GameModulesHandler.GameModules.GetModule<EndlessBaseModule>();
            int currentVisitNumber = infinityModule.TotalPatients;

            // A character is eligible only if it has visit info, scored above -3 last time, was
            // last seen at least five patients ago, and matches the transform level when a level
            // above zero is required. With 12 patients, a last index of 7 qualifies and 8 does
            // not.
            var possibleFishmen = fishmanRecords.Where(f =>
            {
                var temp = charactersSaveModule.GetVisitInfo(f.Key);
                return temp != null &&
                       temp.lastVisitScore > -3 &&
                       (currentVisitNumber - temp.lastVisitIndex) >= 5 &&
                       (requiredTransformLevel <= 0 || f.Value.transformLevel == requiredTransformLevel);
            }).ToArray();
            
            if (possibleFishmen.Length == 0)
            {
                outCharacterID = 0;
                outFishmanData = null;
                return false;
            }
            
            var fishmanEntry = possibleFishmen.RandomElement();
            outFishmanData = fishmanEntry.Value;
            outCharacterID = fishmanEntry.Key;
            return true;
        }
    }

}
