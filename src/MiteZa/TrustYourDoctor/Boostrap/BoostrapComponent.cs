/*
 * Startup entry point on a GameObject. Awake makes sure a SteamManager reference exists, taking
 * one from the same GameObject when none is assigned, and calls its Awake. That runs before this
 * object's Start, which builds the bootstrap sequence and awaits it.
 */
using Cysharp.Threading.Tasks;
using MiteZa.SceneManagement;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.SceneActions;
using UnityEngine;
using UnityEngine.Rendering;

namespace MiteZa.TrustYourDoctor.Boostrap
{
    public class BoostrapComponent : MonoBehaviour
    {
        [SerializeField] private SteamManager steamManager;
        
        private void Awake()
        {
            if (steamManager == null)
            {
                steamManager = GetComponent<SteamManager>();
            }
            
            steamManager.Awake();
        }

        private async void Start()
        {
            var actionContainer = new BoostrapActionContainer();
            await actionContainer.RunTask(null);
        }
    }
}
