/*
 * Picks a random fishman for the shared gameplay base class. A record qualifies only when its
 * character is not dead, did not already visit today, and matches the requested transform level. A
 * level of zero or below accepts any transform level.
 */
using System.Linq;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Runtime.SaveModules;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
namespace TrustYourDoctor.Core.NewFishmanSystem
{
    public class ClassicFishmanModule : FishmanGameplayModule
    {
        /// <summary>
        /// Minimum number of days since the character's last visit. With 1, a character who visited
        /// today (a difference of 0) is skipped, and one seen yesterday (a difference of 1)
        /// qualifies.
        /// </summary>
        protected const int LastVisitDayDiff = 1;
        protected override bool GetAvailableFishmen(int requiredTransformLevel, out int outCharacterID,
            out FishmanData outFishmanData)
        {
            CharactersSaveModule charactersSaveModule = SaveUtils.SaveData.GetModule<CharactersSaveModule>();
            GlobalGameVariablesModule module = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            int currentDay = module.GetCurrentDay();

            var fishmen = fishmanRecords.Where(
                    f => !charactersSaveModule.IsDead(f.Key)
                         && currentDay - charactersSaveModule.LastVisitDay(f.Key) >= LastVisitDayDiff
                         && (requiredTransformLevel <= 0 || f.Value.transformLevel == requiredTransformLevel))
                .ToArray();

            // When nothing qualifies, both outputs are reset and false is returned, so callers
            // must check the result before using the outputs.
            if (fishmen.Length == 0)
            {
                outCharacterID = 0;
                outFishmanData = null;
                return false;
            }


            // The array is known to be non-empty here, so a pair is always picked.
            var randomPair = fishmen.RandomElement();
            outFishmanData = randomPair.Value;
            outCharacterID = randomPair.Key;
            return true;
        }
    }
}
