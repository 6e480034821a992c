/*
 * Item data asset that extends GameItemInfo with a command stored by reference, run when the item
 * is used, and an optional condition that must evaluate true first.
 */
using MibeFen.com.MiteZa.Common.Miscellaneous;
using TrustYourDoctor.GameConditions;
using UnityEngine;

namespace TrustYourDoctor.Core.GameItems.UsableItems
{
    [CreateAssetMenu(fileName = "New Usable Game Item", menuName = "TrustYourDoctor/Data/Usable Game Item")]
    public class UsableItemInfo : GameItemInfo
    {
        [SerializeReference]
        [PolymorphEditor]
        public ICommand useItemCommand;

        [SerializeReference]
        [PolymorphEditor]
        public ICondition useItemCondition;
    }
}
