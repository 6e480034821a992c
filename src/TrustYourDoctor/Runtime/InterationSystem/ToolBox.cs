/*
 * A clickable tool box. When the current patient can be diagnosed, a click focuses the camera on
 * the character. On arrival the box shows the tools placed on its item points through a
 * ToolsContainer and undresses the character. A static list records the open containers, so
 * HideAllTools can close them all, for example when a character leaves. An open container is
 * hidden while a minigame is loaded and reopened before the minigame unloads. Item points whose
 * vile object is active are left out of interaction and of the tools shown.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core;
using MiteZa.Core.GameCursor;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.GameItems;
using TrustYourDoctor.Runtime.MedicineCard;
using TrustYourDoctor.Runtime.Usables;
using UnityEngine;

namespace TrustYourDoctor.Runtime.InterationSystem
{
    public class ToolBox : MonoBehaviour, IDartsRaycastClickListener, IDartsRaycastMouseEnterListener,
        IDartsRaycastMouseExitListener, IInteractable
    {
        [SerializeField] private ToolsContainer container;
        [SerializeField] private ToolGameItemPoint[] toolItemPoints;
        [SerializeField] private InteractionType interactionType;
        public InteractionType InteractionType => interactionType;
        
        public bool canDiagnoseCurrentPatient = true;
        /// <summary>
        /// True when at least one item point holds an item, whether or not its vile effect is
        /// active.
        /// </summary>
        public bool HasAnyTool => toolItemPoints.Any(p => p.PlacedItem);
        /// <summary>
        /// Shared by all ToolBox instances; it lists the containers opened through OnReach.
        /// </summary>
        private static List<ToolsContainer> ActiveTools = new();
        
        /// <summary>
        /// Deactivates every recorded container and empties the list, so Any becomes false.
        /// </summary>
        public static void HideAllTools()
        {
            foreach (var t in ActiveTools)
            {
                t.Active = false;
            }
            ActiveTools.Clear();
        }
        public static bool Any() => ActiveTools.Count > 0;

        private static CameraModule CamModule => GameModulesHandler.GameModules.GetModule<CameraModule>();

        private static MinigameEventsBus EventsContainer =>
            GameModulesHandler.GameModules.GetModule<EventGameModule>().MinigameEventBus;

        #region RUNTIME

        private void Awake()
        {
            // Every Awake replaces the static list with an empty one, which drops any containers
            // recorded earlier.
            ActiveTools = new List<ToolsContainer>();
            EventsContainer.OnMinigameLoaded += MinigameLoaded;
            
            GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.VisitorArrived += VisitorArrived;
        }

        private void VisitorArrived(IVisitor argVisitor)
        {
            (argVisitor as CharacterModel).OnLeave += OnCharacterLeft;
        }

        private void OnCharacterLeft()
        {
            // Does nothing when no container is open.
            if (!Any()) return;
            
            HideAllTools();
            var camModule = CamModule;
            // The lock flag is saved before focusing and written back afterwards, so returning the
            // camera to the default view leaves the lock as it was.
            var cachedLocked = camModule.isLocked;
            camModule.FocusCamera(FixedCamera.FocusPointsType.Default);
            camModule.isLocked = cachedLocked;
        }

        private void OnDestroy()
        {
            EventsContainer.OnMinigameLoaded -= MinigameLoaded;
            
            if(GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventGameModule))
                eventGameModule.VisitorEventBus.VisitorArrived -= VisitorArrived;
        }

        private void MinigameLoaded(MinigameManager mg)
        {
            // Only a container that was open gets hidden and gets the reopen handler attached.
            if (container.Active)
            {
                container.Active = false;
                EventsContainer.OnBeforeMinigameUnloaded += MinigameEnded;
            }
        }

        private void MinigameEnded(MinigameManager obj)
        {
            // The handler removes itself, so each minigame reopens the container once.
            EventsContainer.OnBeforeMinigameUnloaded -= MinigameEnded;
            container.Active = true;
        }

        public bool CanUseTools()
        {
            if (!canDiagnoseCurrentPatient)
                return false;
            
            // Tools are usable only for an inside visitor process whose character view can
            // undress; otherwise the result is false.
            if (GameModulesHandler.GameModules.GetModule<VisitorModule>()
                .TryGetInsideProcess<VisitorProcess>(out var Process))
                return Process.CharacterView.CanUndress;

            return false;
        }

        /// <summary>
        /// Runs as the camera-focus callback. It checks again on arrival and skips when the
        /// container is already open or the box is no longer interactable.
        /// </summary>
        private void OnReach()
        {
            if (ActiveTools.Contains(container) || !CanInteract()) return;

            ActiveTools.Add(container);
            // Only placed items without an active vile effect are shown.
            container.ShowTools(toolItemPoints
                .Where(p => p.PlacedItem && !p.vileObject.isActive)
                .Select(p => (p.PlacedItem as ToolItem).ToolData));
            container.Active = true;

            CharacterUtility.SetCharacterNaked();
        }

        /// <summary>
        /// Starts the vile effect on one random item point that holds an item. It does nothing when
        /// there are no points or none holds an item.
        /// </summary>
        public void StartVileEffect()
        {
            if(toolItemPoints.IsNullOrEmpty())
                return;

            var itemPoints = toolItemPoints.Where(p => p.PlacedItem).ToArray();
            if(itemPoints.IsNullOrEmpty())
                return;
            
            itemPoints.RandomElement().vileObject.StartVileEffect();
        }

        /// <summary>
        /// Ends the effect on every point. VileObject only plays its hide sequence for points that
        /// were active.
        /// </summary>
        public void EndVileEffect()
        {
            foreach (var p in toolItemPoints)
            {
                p.vileObject.EndVileEffect();
            }
        }
        
        public void MouseClick()
        {
            if (!CanInteract())
                return;
            
            var camModule = CamModule;
            var cachedLocked = camModule.isLocked;
            // The camera is unlocked for the focus call so it can move, and the previous lock
            // state is restored straight afterwards.
            camModule.isLocked = false;
            camModule.FocusCamera(FixedCamera.FocusPointsType.Character, OnReach);
            camModule.isLocked = cachedLocked;
        }

        public void MouseEnter()
        {
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().AddCursor(this);
        }

        public void MouseExit()
        {
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().CancelCursor(this);
        }

        /// <summary>
        /// Needs three things: tools must be usable, the medicine card must be placed, and at least
        /// one placed item must have no active vile effect.
        /// </summary>
        public bool CanInteract()
        {
            var canPerformInteraction = CanUseTools() && Singleton<MedicineCardView>.Instance.IsPlaced;
            if(!canPerformInteraction)
                return false;

            return toolItemPoints.Any(p => p.PlacedItem && !p.vileObject.isActive);
        }

        #endregion
    }
}
