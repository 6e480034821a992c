/*
 * Defines the editor asset that lists the doctor's possible daily purchases and decides which of
 * them are offered. Every Expenditure first needs all of its conditions to evaluate true.
 * SingleExpenditure and its CountedExpenditure subclass also need their one DoctorExpenditureType
 * to report IsUsed, while MultipleExpenditure needs any of its types to. Each
 * DoctorExpenditureType reads one inventory entry through the GameInventories singleton to answer
 * IsUsed, report a (maxcount, count) pair, refill on Restock and build a label. The day conclusion
 * module filters doctorExpenditures with IsConditionsTrue and turns the survivors into models.
 */
using System.Linq;
using MiteZa.Core.Localization;
using TrustYourDoctor.Runtime.UI.Expenditures;
using UnityEngine;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using MiteZa.Core;
using MiteZa.GameModules;
using TrustYourDoctor.Core.DayTime;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.GameConditions;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TrustYourDoctor.Core.DayConclusion
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Data/DoctorCostsData", fileName = "New Doctor Cost Database")]
    public class DoctorExpenditureData : ScriptableObject
    {

        [System.Serializable]
        public class SimplifiedCostReference
        {
            public string key;
            public int cost;
        }

        public SimplifiedCostReference[] simplifiedCosts;

        [System.Serializable]
        public abstract class Expenditure
        {
            /// <summary>
            ///
            /// - NOT LOCALIZED
            /// - USED FOR EDITOR ONLY
            /// - DOES NOT DO ANYTHING INSIDE THE GAME
            /// - CHANGING THIS WONT AFFECT GAMEPLAY, YOU ARE NOT BREAKING ANYTHING.
            ///
            /// </summary>
            [SerializeField]
            public string titleForEditor;
            [Header("Localization")]
            public LocalizedField title;
            [Header("Info")]
            public Sprite icon;
            /// <summary>
            /// The day conclusion module calls SetAutoCheck only on the first offered expenditure
            /// of each non-blank group. It also drops a group from its total when that group is
            /// named in GetCheckedPrice.
            /// </summary>
            public string group;

            /// <summary>
            /// True if should not show in UI and automatically selected
            /// </summary>
            public bool isAutoCheck;

            [Header("Conditions")][Space()]
            public PolymorphList<ICondition> conditions = new PolymorphList<ICondition>();


            /// <summary>
            /// Should show this on the options if true
            /// </summary>
            public virtual bool IsConditionsTrue()
            {            
                // Stops at the first false condition, so later conditions are not evaluated. An
                // empty list yields true.
                foreach (var condition in conditions)
                {                                 
                    if (!condition.Evaluate())
                    {                      
                        return false;
                    }                           
                }
                
                return true;
            }
           
            public ExpenditureItemView overrideDefaultView = null;
        }

        [System.Serializable]
        public class SingleExpenditure : Expenditure
        {
            public DoctorExpenditureInfo expenditureInfo;

            public override bool IsConditionsTrue()
            {
                if (!base.IsConditionsTrue())
                {
                    return false;
                }

                // After the shared conditions pass, the single inventory entry must also report
                // IsUsed, or the expenditure is not offered.
                return expenditureInfo.type.IsUsed;
            }            
        }

        [System.Serializable]
        public class MultipleExpenditure : Expenditure
        {
            public DoctorExpenditureInfo[] expenditureInfos;

            /// <summary>
            /// True if the conditions are true and any of the subExpenditures is used, false otherwise
            /// </summary>
            public override bool IsConditionsTrue()
            {
                var normalConditions = base.IsConditionsTrue();
                
                if (!normalConditions)
                {
                    return false;
                }

                // One used entry is enough. An empty expenditureInfos array gives false, which
                // hides the expenditure.
                return expenditureInfos.Any(x => x.type.IsUsed);
            }          
        }

        /// <summary>
        /// Behaves exactly as SingleExpenditure here. The day conclusion module tells it apart by
        /// type and builds a CountedExpenditureModel for it.
        /// </summary>
        [System.Serializable]
        public class CountedExpenditure : SingleExpenditure
        {
            
        }
             

        [System.Serializable]
        public class DoctorExpenditureInfo
        {                  
            /// <summary>
            /// SerializeReference lets this field hold any concrete DoctorExpenditureType subclass,
            /// each with its own serialized fields.
            /// </summary>
            [SerializeReference, PolymorphEditor] 
            public DoctorExpenditureType type;
            public int price;
            public Sprite icon;
            public Color iconColor = Color.white;

            [Header("Achievements")]
            public string triggeredAchievementKey;
        }


        /// <summary>
        /// The polymorphic list lets one asset mix single, multiple and counted entries. The day
        /// conclusion module keeps this order when it builds models.
        /// </summary>
        public PolymorphList<Expenditure> doctorExpenditures = new PolymorphList<Expenditure>();
    }

        /// <summary>
        /// Each subclass answers IsUsed, Restock, GetUsageInfo and Label against one inventory
        /// entry. GetUsageInfo returns the maximum first and the current count second.
        /// </summary>
        [System.Serializable]
        public abstract class DoctorExpenditureType
        {
            public abstract bool IsUsed { get; }
            
            public abstract void Restock();

            public abstract (int maxcount, int count) GetUsageInfo();
            public abstract string Label(bool ticked);
        }

        [System.Serializable]
        public class MainMedicineRestock : DoctorExpenditureType
        {
            [SerializeField] IllnessCategory illnessCategory;
            public override bool IsUsed
            {
                get
                {
                    // Looks up the main medicine of the set category on every read, so the result
                    // follows the live inventory.
                    return Singleton<GameInventories>.Instance.medicines.GetMainMedicine(illnessCategory).IsUsed();
                }
            }

            public override (int maxcount, int count) GetUsageInfo()
            {
                var count = Singleton<GameInventories>.Instance.medicines.GetMainMedicine(illnessCategory).Count;
                var maxCount = Singleton<GameInventories>.Instance.medicines.GetMainMedicine(illnessCategory).MaxCount;
               
                // Clamping keeps the count inside 0..maxCount. A count of 7 with a maximum of 5
                // reports 5, and a negative count reports 0.
                count = Mathf.Clamp(count, 0, maxCount);
                return (maxCount, count);
            }


            public override void Restock()
            {
                Singleton<GameInventories>.Instance.medicines.GetMainMedicine(illnessCategory).Refill();
            }

            public override string Label(bool ticked)
            {
                var (maxCount, count) = GetUsageInfo();
                // A ticked option shows the full stock, 100%. Unticked, 3 of 4 gives 75, and 2 of
                // 3 truncates 66.67 to 66.
                if (ticked)
                {
                    count = maxCount;
                }
                int percentage = (int)((float)count / (float)maxCount * 100);
                return $"{percentage}%";
            }
        }

        [System.Serializable]
        public class DoseMedicineRestock : DoctorExpenditureType
        {
            [SerializeField] IllnessDose illnessDose;
            public override bool IsUsed
            {
                get
                {
                    // A missing dose medicine counts as not used, so its expenditure is not
                    // offered.
                    var m = Singleton<GameInventories>.Instance.medicines.GetDoseMedicine(illnessDose);
                    if (!m)
                    {
                        return false;
                    }
                    return m.IsUsed();
                }
            }
            public override void Restock()
            {
                Singleton<GameInventories>.Instance.medicines.GetDoseMedicine(illnessDose).Refill();
            }

            public override (int maxcount, int count) GetUsageInfo()
            {
                // The null-conditional lookups turn a missing medicine into (0, 0) instead of
                // throwing.
                var count = Singleton<GameInventories>.Instance.medicines.GetDoseMedicine(illnessDose)?.Count;
                var maxCount = Singleton<GameInventories>.Instance.medicines.GetDoseMedicine(illnessDose)?.MaxCount;
                
               
                return new(maxCount ?? default, count ?? default);
            }

            public override string Label(bool ticked)
            {
                var (maxCount, count) = GetUsageInfo();
                if (ticked)
                {
                    count = maxCount;
                }
                // Same percentage rule as the main medicine label but without clamping, so a count
                // above the maximum shows more than 100%.
                int percentage = (int)((float)count / (float)maxCount * 100);
                return $"{percentage}%";
            }
        }
        [System.Serializable]
        public class IllnessTypeMedicineRestock : DoctorExpenditureType
        {
            public IllnessHealthType illnessHealth;
            public override bool IsUsed
            {
                get
                {
                    // As in the dose version, having no medicine of this health type means not
                    // used.
                    var m = Singleton<GameInventories>.Instance.medicines.GetHealthTypeMedicine(illnessHealth);
                    if (!m)
                    {
                        return false;
                    }
                    return m.IsUsed();
                }
            }
            public override void Restock()
            {
                Singleton<GameInventories>.Instance.medicines.GetHealthTypeMedicine(illnessHealth).Refill();
            }

            public override (int maxcount, int count) GetUsageInfo()
            {
                var count = Singleton<GameInventories>.Instance.medicines.GetHealthTypeMedicine(illnessHealth)?.Count;
                var maxCount = Singleton<GameInventories>.Instance.medicines.GetHealthTypeMedicine(illnessHealth)?.MaxCount;
                
                
                // A missing medicine reports (0, 0), as in the dose version.
                return new(maxCount ?? default, count ?? default);
            }

            public override string Label(bool ticked)
            {
                var (maxCount, count) = GetUsageInfo();
                if (ticked)
                {
                    count = maxCount;
                }
                int percentage = (int)((float)count / (float)maxCount * 100);
                return $"{percentage}%";
            }
        }

        [System.Serializable]
        public class DoctorItem : DoctorExpenditureType
        {
            [SerializeField]
            private GameItemInfo itemRef;

            [SerializeField]
            private LocalizedField label;
            
            /// <summary>
            /// Offered only while the doctor lacks the item, because holding it makes IsUsed false.
            /// </summary>
            public override bool IsUsed => !Singleton<GameInventories>.Instance.doctorItems.HasItem(itemRef.itemKey);

            public override void Restock()
            {
                // Restock adds the referenced item through AddDoctorItemSimple rather than
                // refilling a stock.
                Singleton<GameInventories>.Instance.AddDoctorItemSimple(itemRef);
            }

            public override (int maxcount, int count) GetUsageInfo()
            {
                return Singleton<GameInventories>.Instance.doctorItems.GetItemSlotsAndCount(itemRef.itemKey);
            }

            public override string Label(bool ticked)
            {
                // An empty localization key yields an empty label, and the ticked flag never
                // changes the text.
                if (string.IsNullOrEmpty(label.key))
                {
                    return string.Empty;
                }

                return label.GetTranslation();
            }
        }
        
        [System.Serializable]
        public class Laudanum : DoctorExpenditureType
        {
            private const string LaudanumItemKey = "Laudanum";
            [SerializeField] private LocalizedField label;

            public override bool IsUsed
            {
                get
                {
                    (int maxCount, int count) = Singleton<GameInventories>.Instance.doctorItems.GetItemSlotsAndCount(LaudanumItemKey);
                    // Counts as used whenever the held count differs from the slot count, for
                    // example 2 filled of 3 slots.
                    return count != maxCount;
                }
            }

            public override void Restock()
            {
                // Adds by the fixed item key rather than a GameItemInfo reference, the same key
                // that IsUsed and GetUsageInfo query.
                Singleton<GameInventories>.Instance.AddDoctorItemSimple(LaudanumItemKey);
            }

            public override (int maxcount, int count) GetUsageInfo()
            {
                return Singleton<GameInventories>.Instance.doctorItems.GetItemSlotsAndCount(LaudanumItemKey);
            }

            public override string Label(bool ticked)
            {
                if (string.IsNullOrEmpty(label.key))
                {
                    return string.Empty;
                }

                return label.GetTranslation();
            }
        }
}
