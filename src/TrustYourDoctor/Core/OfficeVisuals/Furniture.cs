/*
 * Lets a scene object join the office visuals module's furniture list while it exists, exposing a
 * key and the object to act on.
 */
namespace TrustYourDoctor.Core.OfficeVisuals
{
    using MiteZa.GameModules;
    using UnityEngine;

    public class Furniture : MonoBehaviour
    {
        [SerializeField]
        private string key;
        [SerializeField]
        private GameObject main;

        public string Key => key;

        /// <summary>
        /// Falls back to this object when no main is assigned or it has been destroyed.
        /// </summary>
        public GameObject Main => main ? main : gameObject;

        private void Awake()
        {
            var module = GameModulesHandler.GameModules.GetModule<OfficeVisualsGameModule>();
            module.furniture.Add(this);
        }

        private void OnDestroy()
        {
            if (GameModulesHandler.GameModules.TryGetModule<OfficeVisualsGameModule>(out var module))
            {
                module.furniture.Remove(this);
            }
        }
    }
}
