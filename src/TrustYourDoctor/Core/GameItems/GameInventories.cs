/*
 * Places the doctor's items and restores the saved inventory. Start fills the items container and
 * the medicines from the save module. Items are added by key or by info: the key is looked up
 * case-insensitively in the static item list, a matching point is taken from the container, and a
 * prefab instance is spawned there and dropped into place. The focused variant moves the camera to
 * the point, places the item, waits, moves the camera back and then calls onEnd. RemoveDoctorItem
 * does the reverse and destroys whatever sits on the item's point.
 */
using System.Linq;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using DG.Tweening;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.StaticData;
using UnityEngine;
using UnityEngine.Serialization;

namespace TrustYourDoctor.Core.GameItems
{
    public class GameInventories : Singleton<GameInventories>
    {
        public GameItemsContainer doctorItems;
        public TreatmentMedicines medicines;

        [FormerlySerializedAs("toolsToolbox")] public TrustYourDoctor.Runtime.InterationSystem.ToolBox toolBox;

        /// <summary>
        /// Each part of the save is loaded only when present, so a save without inventory data
        /// leaves the serialized container and medicines as they are.
        /// </summary>
        private void Start()
        {
            var inventoryModule = SaveUtils.SaveData.GetModule<InventorySaveModule>();
            if (inventoryModule != null)
            {
                var itemData = inventoryModule.ItemsData;
                if (itemData != null)
                {
                    doctorItems.FillContainer(itemData.items);
                }

                var medicinesData = inventoryModule.MedicinesData;
                if (medicinesData != null)
                {
                    medicines.Load(medicinesData);
                }
            }
        }

        /// <summary>
        /// Matches itemKey ignoring case, so "Scalpel" and "scalpel" find the same asset; a miss is
        /// logged as an error and returns false.
        /// </summary>
        private bool ValidateDoctorItemInfo(string itemName, out GameItemInfo itemInfo)
        {
            itemInfo = StaticData.gameItems.FirstOrDefault(item =>
                item.itemKey.Equals(itemName, System.StringComparison.OrdinalIgnoreCase));
            if (!itemInfo)
            {
                Debug.LogError($"Item: {itemName} not found!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A missing point is only logged, not treated as an error, since a point may be missing
        /// just because it is occupied.
        /// </summary>
        private bool ValidateDoctorItemPoint(GameItemInfo itemInfo, out GameItemPoint itemPoint)
        {
            itemPoint = doctorItems.GetItemPoint(itemInfo, true);
            if (!itemPoint)
            {
                Debug.Log($"Item point for {itemInfo.itemKey} is not found. Check if item point is full");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when the drop is animated and false when onPlaced ran at once. Example: a
        /// placementTransform at y = 2 is moved to 3.5 and tweened back to 2 over 0.4 s, and
        /// onPlaced runs when the tween completes.
        /// </summary>
        private bool PlaceItem(GameItem item, GameItemPoint itemPoint, System.Action onPlaced)
        {
            itemPoint.PlaceItem(item);
            Debug.Log($"Item placed: {item.gameItemInfo.itemKey}, point {itemPoint.gameObject.name}");
            if (item.placementTransform)
            {
                var position = item.placementTransform.position;
                var yOrigin = position.y;
                item.placementTransform.position = position + new Vector3(0, 1.5f, 0);
                item.placementTransform
                    .DOMoveY(yOrigin, 0.4f)
                    .OnComplete(() => { onPlaced.Invoke(); });
                return true;
            }
            else
            {
                onPlaced.Invoke();
            }

            return false;
        }

        /// <summary>
        /// An unknown key does nothing beyond the error logged by the lookup.
        /// </summary>
        public void AddDoctorItemSimple(string argItemName)
        {
            if (ValidateDoctorItemInfo(argItemName, out GameItemInfo itemInfo))
            {
                AddDoctorItemSimple(itemInfo);
            }
        }

        public void AddDoctorItemSimple(GameItemInfo argItem)
        {
            if (!ValidateDoctorItemPoint(argItem, out var itemPoint)) return;
            AddDoctorItemSimple(argItem, itemPoint);
        }

        /// <summary>
        /// The prefab is spawned as a child of the point, and PlaceItem then reparents it to the
        /// point's container and resets its local position.
        /// </summary>
        private void AddDoctorItemSimple(GameItemInfo item, GameItemPoint itemPoint)
        {
            var spawnedItem = Instantiate(item.prefab, itemPoint.transform);
            PlaceItem(spawnedItem, itemPoint, spawnedItem.OnPlaced);
        }

        /// <summary>
        /// The key overload cannot pass returnToOrigin, so it always uses true; onEnd still runs
        /// when the key is unknown.
        /// </summary>
        public void AddDoctorItemWithFocus(string item, System.Action onEnd, float waitBeforeUnfocus = 0.4f)
        {
            if (ValidateDoctorItemInfo(item, out var itemInfo))
            {
                AddDoctorItemWithFocus(itemInfo, onEnd, waitBeforeUnfocus);
            }
            else
            {
                onEnd?.Invoke();
            }
        }

        /// <summary>
        /// onEnd is invoked on every path. When the point has no look point, onEnd is called right
        /// after the placement starts, without waiting for the drop animation.
        /// </summary>
        public void AddDoctorItemWithFocus(GameItemInfo item, System.Action onEnd, float waitBeforeUnfocus = 0.4f,
            bool returnToOrigin = true)
        {
            if (!ValidateDoctorItemPoint(item, out var itemPoint))
            {
                onEnd?.Invoke();
                return;
            }

            if (!itemPoint.GetPlacementLookPoint(out var focusPoint))
            {
                Debug.Log(
                    $"FocusPoint not found on {itemPoint.gameObject.name}. Adding item without focus");
                AddDoctorItemSimple(item, itemPoint);
                onEnd?.Invoke();
                return;
            }

            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();

            // The lock state and focus are captured before any camera move, so the camera can
            // return to where it was when the call began.
            var cachedIsLocked = cameraModule.isLocked;
            var cachedFocusPoint = cameraModule.CurrentFocusPoint;

            // Spawns and places the item, then calls OnPlaced and waits waitBeforeUnfocus seconds;
            // a value of 0 or less unfocuses in the same callback.
            void ContinueStuff()
            {
                var spawnedItem = Instantiate(item.prefab, itemPoint.transform);
                PlaceItem(spawnedItem, itemPoint, () =>
                {
                    spawnedItem.OnPlaced();
                    if (waitBeforeUnfocus <= 0)
                    {
                        ContinueUnfocusing();
                    }
                    else
                        this.DoAfterTime(waitBeforeUnfocus, ContinueUnfocusing);
                });
            }

            // The camera goes back only when it actually moved and returnToOrigin is set;
            // otherwise the call finishes where it is.
            void ContinueUnfocusing()
            {
                if (cachedFocusPoint != focusPoint && returnToOrigin)
                {
                    cameraModule.isLocked = false;
                    cameraModule.ForcedFocusCamera(cachedFocusPoint, ContinueFinish);
                    cameraModule.isLocked = cachedIsLocked;
                    return;
                }

                ContinueFinish();
            }

            void ContinueFinish()
            {
                onEnd?.Invoke();
            }

            // The camera is unlocked only for the duration of the ForcedFocusCamera call and then
            // relocked to its earlier state. Placement continues in that call's completion
            // callback.
            if (cachedFocusPoint != focusPoint)
            {
                cameraModule.isLocked = false;
                cameraModule.ForcedFocusCamera(
                    focusPoint,
                    ContinueStuff
                );
                cameraModule.isLocked = cachedIsLocked;
                return;
            }

            ContinueStuff();
        }

        public bool TryGetGameItem(string argItemName, out GameItem outGameItem)
            => doctorItems.TryGetGameItem(argItemName, out outGameItem);

        /// <summary>
        /// Both a missing item and an item of another type give false and a null out value.
        /// </summary>
        public bool TryGetGameItem<T>(string argItemName, out T outGameItem) where T : GameItem
        {
            outGameItem = null;
            if (!doctorItems.TryGetGameItem(argItemName, out var gameItem)) return false;
            if (gameItem is not T item) return false;
            outGameItem = item;
            return true;
        }

        /// <summary>
        /// Uses First, so a key with no matching asset throws InvalidOperationException instead of
        /// returning quietly. A key with no placed point does nothing.
        /// </summary>
        public void RemoveDoctorItem(string itemName)
        {
            var item = StaticData.gameItems.First(item =>
                item.itemKey.Equals(itemName, System.StringComparison.OrdinalIgnoreCase));
            var itemPoint = doctorItems.GetItemPoint(item, false);
            if (!itemPoint) return;
            itemPoint.DestroyItem();
        }
    }
}
