/*
 * Holds a fixed, inspector-assigned array of GameItemPoint slots and answers queries about what is
 * placed in them: free-slot counts, lookups by item key or GameItemInfo, and typed lists of placed
 * items. Start wires each point's ItemClicked event back to this container and sets the point's
 * Container, so a click on a placed UsableItem starts its use when its condition allows.
 * FillContainer spawns items into the points whose filter key is requested, and Clear destroys
 * them. GetItemPoint picks a slot for an item, preferring a point filtered to that item over the
 * first unfiltered one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using TrustYourDoctor.Runtime.StaticData;
using UnityEngine;

namespace TrustYourDoctor.Core.GameItems
{
    public class GameItemsContainer : MonoBehaviour
    {
        [SerializeField]
        private GameItemPoint[] gameItemPoints;

        /// <summary>
        /// Computed on every read by scanning all points; nothing is cached, so the value always
        /// reflects current contents.
        /// </summary>
        public int FreeCount => gameItemPoints.Count(x => x.IsFree);
        
        public bool HasItem(string argName)
        {
            foreach (var gameItemPoint in gameItemPoints)
            {
                // The name match here is case-sensitive, unlike TryGetGameItem; free points are
                // skipped, so PlacedItemName is only read when an item is placed.
                if (!gameItemPoint.IsFree && gameItemPoint.PlacedItemName == argName)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasItemAll(string argName)
        {
            // The key is resolved case-insensitively against the static item list, and an unknown
            // key yields false.
            var gameItemInfo = StaticData.gameItems.FirstOrDefault(gi => gi.itemKey.Equals(argName, StringComparison.OrdinalIgnoreCase));
            if (gameItemInfo == null)
            {
                return false;
            }

            // True when every point filtered to this item holds an instance of it; with no such
            // points, All over an empty sequence returns true.
            return gameItemPoints.Where(p => p.FilterItem == gameItemInfo).All(p => p.PlacedItem && p.PlacedItem.gameItemInfo == gameItemInfo);
        }
        
        /// <summary>
        /// Lazily evaluated, so each enumeration sees the points' contents at that moment.
        /// </summary>
        public IEnumerable<string> GetAllItemNames => gameItemPoints.Where(ip => !ip.IsFree).Select(ip => ip.PlacedItemName);

        private void Start()
        {
            foreach (var gameItemPoint in gameItemPoints)
            {
                // Each iteration gets its own foreach variable, so every handler passes its own
                // point to OnGameItemPointItemClicked.
                gameItemPoint.ItemClicked += gameItem => OnGameItemPointItemClicked(gameItem, gameItemPoint);
                gameItemPoint.Container = this;
            }
        }

        public void Clear()
        {
            foreach (var gameItemPoint in gameItemPoints)
            {
                gameItemPoint.DestroyItem();
            }
        }
        
        public void FillContainer(params string[] argItems)
        {
            if (argItems.IsNullOrEmpty())
            {
                return;
            }
            
            foreach (var itemPoint in gameItemPoints)
            {
                // A point spawns when its filter key is among the requested keys; a key listed
                // twice still spawns each matching point only once.
                if (argItems.Contains(itemPoint.FilterItem.itemKey))
                {
                    itemPoint.SpawnItem();
                }
            }
        }
        
        public GameItemPoint GetItemPoint(string argName, bool findFree = true)
        {
            // First throws InvalidOperationException when no static item has exactly this key,
            // compared case-sensitively.
            return GetItemPoint(StaticData.gameItems.First(x => x.itemKey == argName), findFree);
        }
        
        public GameItemPoint GetItemPoint(GameItem argGameItem, bool findFree = true)
        {
            return GetItemPoint(argGameItem.gameItemInfo, findFree);
        }

        /// <summary>
        /// Scans in array order: the first point filtered to the item's Id wins and ends the scan,
        /// otherwise the first unfiltered point seen is the fallback. Example: points [unfiltered
        /// A, filtered to another item B, filtered to this item C] return C; without C they return
        /// A. With findFree, occupied points are skipped, and null comes back when nothing fits.
        /// </summary>
        public GameItemPoint GetItemPoint(GameItemInfo argItemInfo, bool findFree = true)
        {
            GameItemPoint filterPoint = null;
            GameItemPoint genericPoint = null;
            foreach (var itemPoint in gameItemPoints)
            {
                var point = itemPoint;
                if (findFree && !point.IsFree)
                {
                    continue;
                }
                
                if (point.FilterItem)
                {
                    if (point.FilterItem.Id != argItemInfo.Id)
                    {
                        continue;
                    }
                    
                    filterPoint = point;
                    break;
                }
                
                // Only the first unfiltered point is kept, so later unfiltered points never
                // replace it.
                if (!genericPoint)
                {
                    genericPoint = point;
                }
            }

            if (filterPoint)
            {
                return filterPoint;
            }

            if (genericPoint)
            {
                return genericPoint;
            }

            return null;
        }

        private void OnGameItemPointItemClicked(GameItem argGameItem, GameItemPoint argPoint)
        {
            // Only UsableItem clicks do anything; other GameItem types are ignored here.
            if (argGameItem is UsableItem usableItem)
            {
                if(!usableItem.CanInteract())
                {
                    return;
                }
                
                usableItem.StartUseItem();
            }
        }
        
        public bool TryGetGameItem(string gameItemName, out GameItem outGameItem)
        {
            foreach (var gameItemPoint in gameItemPoints)
            {
                // Occupied points are compared case-insensitively, and the first match in array
                // order is returned.
                if (!gameItemPoint.IsFree && gameItemPoint.PlacedItemName.Equals(gameItemName, StringComparison.OrdinalIgnoreCase))
                {
                    outGameItem = gameItemPoint.PlacedItem;
                    return true;
                }
            }

            outGameItem = null;
            return false;
        }
        
        public (int slotCount, int itemCount) GetItemSlotsAndCount(string argItemKey)
        {
            int slotCount = 0;
            int itemCount = 0;
            
            foreach (var point in gameItemPoints)
            {
                // Counts the slots filtered to this key and how many of them hold an item; e.g.
                // three matching points with one filled gives (3, 1).
                if (point.FilterItem.itemKey == argItemKey)
                {
                    slotCount++;
                    if (point.PlacedItem)
                    {
                        itemCount++;
                    }
                }
            }
            
            return (slotCount, itemCount);
        }
        
        public T[] GetAllGameItems<T>() where T : GameItem
        {
            // OfType keeps only placed items of type T and drops the others.
            return gameItemPoints.Where(p => !p.IsFree).Select(p => p.PlacedItem).OfType<T>().ToArray();
        }

        [ContextMenu("Set Ids")]
        public void SetIds()
        {
            foreach (var gameItemPoint in gameItemPoints)
            {
                // Every Id is cleared to -1 before any is reassigned, so GetUniqueId runs on an
                // array that holds no earlier ids.
                gameItemPoint.Id = -1;
            }

            foreach (var gameItemPoint in gameItemPoints)
            {
                gameItemPoint.Id = gameItemPoints.GetUniqueId();
            }
        }
    }
}
