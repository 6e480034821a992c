/*
 * Saves sanity state, refreshing it from live objects just before serialization. The record is
 * created if absent. When SanityModule is present, its current value and the activated totem keys
 * are copied in before the base JSON conversion; otherwise the stored values are written
 * unchanged.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.CreaturesSystem;
using UnityEngine;

namespace TrustYourDoctor.Core.SanitySystem
{
    public class SanitySaveModule : SaveModule
    {
        [SerializeField] private SanitySaveDTO saveData;

        public SanitySaveDTO SaveData => saveData;

        public override void Start()
        {
            if (saveData == null)
                saveData = new SanitySaveDTO();
        }

        public override string GetJsonSaveData()
        {
            if (saveData == null)
                saveData = new SanitySaveDTO();

            if (GameModulesHandler.GameModules.TryGetModule(out SanityModule sanity))
            {
                saveData.sanityValue = sanity.SanityValue;
                saveData.activeTotems = TotemsController.Instance.GetActivatedTotemKeys;
            }

            return base.GetJsonSaveData();
        }
    }
}
