/*
 * Saves the player's items and medicines, taking a snapshot of both from the game inventories just
 * before the JSON is produced.
 */
using System;
using MiteZa.Core;
using MiteZa.Extensions;
using TrustYourDoctor.Core.GameItems;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [Serializable]
    public class InventorySaveModule : MiteZa.SaveSystem.SaveModule
    {
        [SerializeField] 
        private ItemsInventoryDTO itemsData;

        [SerializeField] 
        private MedicinesDTO medicinesData;

        public MedicinesDTO MedicinesData => medicinesData;
        public ItemsInventoryDTO ItemsData => itemsData;

        public override void New()
        {
            base.New();
            // A new game starts with the default item list from ItemsInventoryDTO.New and an empty
            // medicines DTO.
            itemsData = ItemsInventoryDTO.New();
            medicinesData = new MedicinesDTO();
        }

        public override string GetJsonSaveData()
        {
            MedicinesData.Serialize();

            // Creates the DTO if it is missing; Serialize then replaces its list with the live
            // items either way.
            if(itemsData == null)
                itemsData = new ItemsInventoryDTO();
            itemsData.Serialize();
            return base.GetJsonSaveData();
        }
    }
}
