/*
 * Holds at most one GameItem and ties it to the scene. The point parents the item, relays its
 * clicks through ItemClicked, and reports every change of occupant through OnItemChanged. Items
 * arrive through PlaceItem or SpawnItem and leave through TakeItem or DestroyItem, and each of
 * these keeps the Clicked subscription in step with the occupant.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Core.GameItems
{
    [SelectionBase]
    public class GameItemPoint : MonoBehaviour, IGetId
    {
        [field: SerializeField, GUIDisable] public int Id { get; set; }

        public event Action<GameItem> ItemClicked;
        public event Action<GameItem> OnItemChanged;

        [SerializeField] private GameItemInfo itemFilter;

        [SerializeField] private Transform parentContainer;

        [SerializeField] private GameItem _childItem;

        [SerializeField] private CameraFocusPoint itemPlaceLookPoint;

        [NonSerialized] public GameItemsContainer Container;

        public GameItemInfo FilterItem => itemFilter;
        public bool IsFree => !_childItem;
        /// <summary>
        /// Returns the literal text "null" when empty, so callers always get a non-null string.
        /// </summary>
        public string PlacedItemName => _childItem ? _childItem.gameItemInfo.itemKey : "null";
        public GameItem PlacedItem
        {
            get => _childItem;
            private set
            {
                _childItem = value;
                OnItemChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// A serialized look point wins; otherwise a CameraFocusPoint on the same GameObject is
        /// used, and false means neither exists.
        /// </summary>
        public bool GetPlacementLookPoint(out CameraFocusPoint outPoint)
        {
            if (itemPlaceLookPoint)
            {
                outPoint = itemPlaceLookPoint;
                return true;
            }

            return TryGetComponent(out outPoint);
        }

        /// <summary>
        /// An empty point with no filter takes any item; with a filter set, only items whose info
        /// Id equals the filter's Id fit.
        /// </summary>
        public bool CanPlaceItem(GameItem argItem) =>
            !_childItem && ((itemFilter && argItem.gameItemInfo.Id == itemFilter.Id) || !itemFilter);

        /// <summary>
        /// OnItemChanged fires through the setter before the item is reparented, so listeners see
        /// the new item still at its old transform.
        /// </summary>
        public void PlaceItem(GameItem argItem)
        {
            PlacedItem = argItem;
            argItem.transform.SetParent(parentContainer ? parentContainer : transform);
            _childItem.transform.localPosition = Vector3.zero;
            _childItem.Clicked += OnItemClicked;
            _childItem.itemPoint = this;
        }

        /// <summary>
        /// Unlike DestroyItem, this has no empty check, and the item's itemPoint back-reference is
        /// left set.
        /// </summary>
        public void TakeItem()
        {
            _childItem.transform.SetParent(null);
            _childItem.Clicked -= OnItemClicked;
            PlacedItem = null;
        }

        private void OnItemClicked(GameItem argItem) => ItemClicked?.Invoke(argItem);

        public void DestroyItem()
        {
            if (!_childItem) return;
            _childItem.Clicked -= OnItemClicked;
            Destroy(_childItem.gameObject);
            PlacedItem = null;
        }

        /// <summary>
        /// Only fills an empty point that has a filter. It calls OnContinue rather than OnPlaced,
        /// so the spawned item skips the placement sound.
        /// </summary>
        public void SpawnItem()
        {
            if (_childItem || !itemFilter) return;
            var item = Instantiate(itemFilter.prefab, transform);
            PlaceItem(item);
            item.OnContinue();
        }
    }
}
