/*
 * Keeps one totem per creature under this object and shows or hides each one by creature key. On
 * Start it collects the child totems and sets each one visible if its key is in the saved sanity
 * data's active list. GiveTotem shows a hidden totem with a short drop-in animation and a sound,
 * and RemoveTotem hides a visible one. The totems' active state is the only record of which are
 * given, and GetActivatedTotemKeys reads it back. The component removes itself at Start when the
 * creatures module is absent.
 */
using MiteZa.Core;
using MiteZa.GameModules;
using MiteZa.Extensions;
using DG.Tweening;
using TrustYourDoctor.Core.SanitySystem;
using MiteZa.SaveSystem;
using System.Linq;
using UnityEngine;

namespace TrustYourDoctor.CreaturesSystem
{
    public class TotemsController : Singleton<TotemsController>
    {
        /// <summary>
        /// Filled once in Start from child objects, so totems added to the hierarchy later are not
        /// tracked.
        /// </summary>
        private Totem[] totems;
        /// <summary>
        /// Derives the given keys from each totem's activeSelf flag, so hiding a totem by other
        /// means also drops its key.
        /// </summary>
        public string[] GetActivatedTotemKeys => totems.Where(t => t.gameObject.activeSelf).Select(t => t.CreatureInfo.creatureKey).ToArray();
        private void Start()
        {
            // Without the creatures module the component is destroyed before totems are gathered
            // and the saved state is applied.
            if (!GameModulesHandler.GameModules.TryGetModule(out CreaturesModule creaturesModule))
            {
                Destroy(this);
                return;
            }

            totems = GetComponentsInChildren<Totem>();
            LoadTotems();
        }

        private void LoadTotems()
        {
            SanitySaveDTO sanitySave = SaveUtils.SaveData.GetModule<SanitySaveModule>().SaveData;

            // With no save data or an empty list, every totem starts hidden.
            if (sanitySave == null || sanitySave.activeTotems.IsNullOrEmpty())
            {
                foreach (Totem totem in totems)
                {
                    totem.gameObject.SetActive(false);
                }
                return;
            }

            foreach (Totem totem in totems)
            {
                // Each totem is shown only when its creature key appears in the saved list.
                totem.gameObject.SetActive(sanitySave.activeTotems.Contains(totem.CreatureInfo.creatureKey));
            }
        }

        public void GiveTotem(CreatureInfo argRelatedCreature)
        {
            GiveTotem(argRelatedCreature.creatureKey);
        }
        public void GiveTotem(string argRelatedCreatureKey)
        {
            foreach (var totem in totems)
            {
                // Skips totems that are already shown, so giving a totem twice does not replay the
                // animation or sound.
                if (totem.gameObject.activeSelf)
                    continue;
                if (totem.CreatureInfo.creatureKey != argRelatedCreatureKey)
                    continue;

                totem.gameObject.SetActive(true);
                // The first child is lifted one unit above its resting local y and tweened back
                // down over 0.5 s. For example, a resting y of 0.2 starts at 1.2. Local x and z
                // are set to 0.
                var y = totem.transform.GetChild(0).transform.localPosition.y;
                totem.transform.GetChild(0).localPosition = new Vector3(0f, y + 1f, 0f);
                totem.transform.GetChild(0).DOLocalMoveY(y, 0.5f).OnComplete(() =>
                {
                    // The sound plays only when one is assigned, once the drop finishes, at the
                    // controller's position rather than the totem's.
                    if (placementSound.IsNull == false)
                    {
                        AudioManager.instance.PlayOneShot(placementSound, transform.position);
                    }
                });
            }
        }
        public void RemoveTotem(CreatureInfo argCreatureInfo)
        {
            RemoveTotem(argCreatureInfo.creatureKey);
        }
        public void RemoveTotem(string argRelatedCreatureKey)
        {
            foreach (var totem in totems)
            {
                if (!totem.gameObject.activeSelf)
                    continue;
                if (totem.CreatureInfo.creatureKey != argRelatedCreatureKey)
                    continue;

                totem.gameObject.SetActive(false);
            }
        }
        public Totem GetTotem(CreatureInfo creature)
        {
            // Returns the first totem whose key matches, or null if none does, whether or not it
            // is shown.
            return totems.FirstOrDefault(t => t.CreatureInfo.creatureKey == creature.creatureKey);
        }

        #region placement totems sound
        [SerializeField] private FMODUnity.EventReference placementSound;
        #endregion
    }
}
