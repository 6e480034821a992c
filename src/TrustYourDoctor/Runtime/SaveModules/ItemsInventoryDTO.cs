/*
 * A serializable list of inventory item names, filled from the doctor's items at save time or
 * seeded with two starting items for a new game.
 */
using System;
using System.Linq;
using MiteZa.Core;
using MiteZa.Extensions;
using TrustYourDoctor.Core.GameItems;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [Serializable]
    public class ItemsInventoryDTO
    {
        public string[] items;
        
        public void Serialize()
        {
            // Overwrites any earlier list with the current item names from the doctor's inventory.
            items = Singleton<GameInventories>.Instance.doctorItems.GetAllItemNames.ToArray();
            // Logs the names being saved.
            items.DebugCollection("Items in inventory to be saved: ");
        }

        public static ItemsInventoryDTO New()
        {
            ItemsInventoryDTO ItemsInventoryDTO = new ItemsInventoryDTO();
            ItemsInventoryDTO.items = new[] { "BrokenTachometer", "small_syringe" };
            return ItemsInventoryDTO;
        }
    }
}
