/*
 * Forwards dialogue scroll input from the input event bus to one Scrollbar. A key filter lets
 * several dialogues each have their own manager. It subscribes on Awake. On destroy it
 * unsubscribes only when the event module can still be found.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using DG.Tweening;
using FMODUnity;
using TMPro;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using UnityEngine.Video;

namespace MiteZa.TrustYourDoctor.Core.Illnesses
{
    public class DialogueScrollManager : MonoBehaviour
    {
        [SerializeField] string key;
        [SerializeField] Scrollbar scrollbar;

        void Awake()
        {
            GameModulesHandler.GameModules
                .GetModule<EventGameModule>()
                .InputsEventBus
                .OnScrollDialogue += onScroll;
        }

        void onScroll(string argKey, AxisEventData argEventData)
        {
            // Events carrying a different key are ignored. The comparison is exact and
            // case-sensitive.
            if (key != argKey) 
                return;
            scrollbar.OnMove(argEventData);
        }

        void OnDestroy()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var module))
            {
                module.InputsEventBus.OnScrollDialogue -= onScroll;
            }
        }
    }
}
