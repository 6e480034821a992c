/*
 * Fills one row of the expenditure screen from an ExpenditureModel, drawing buttons from a pool
 * and wiring their toggles back into the model. A CountedExpenditureModel gets one button per
 * available unit of its single entry, with the already-used units locked. Any other model gets one
 * button per entry, locked unless the entry's type IsUsed and its price is above zero. Each
 * unlocked button's toggle adds or subtracts its entry on the model, refreshes the amount label,
 * plays a pencil sound and calls NotifyChange. The optional "all" button acts only on buttons left
 * unlocked at setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.MiteZa.Misc;
using MiteZa.Core.Localization;
using TrustYourDoctor.Core.DayConclusion;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI.Expenditures
{
    public class ExpenditureItemRow : ExpenditureItemView
    {
        [SerializeField] private Pool<ExpenditureItemButton> itemButtonPool;
        [SerializeField]
        public Button allButton;

        [SerializeField] private LocalizedText titleText;
        [SerializeField] private Image icon;
        private ExpenditureModel model;

        public override void SetupModel(ExpenditureModel model)
        {
            // The field is assigned first because _SetupModel_Multi reads its loop bound from
            // this.model, which is the same object as its parameter.
            this.model = model;
            titleText.SetField(model.Title);
            icon.sprite = model.Icon;

            switch (model)
            {
                case CountedExpenditureModel countedModel:
                    _SetupModel_Counted(countedModel);
                    break;
                default:
                    _SetupModel_Multi(model);
                    break;
            }

            // Hides the "all" button when the pool's used list is empty, meaning no item buttons
            // were handed out.
            if (allButton && itemButtonPool.used.Count <= 0)
            {
                allButton.gameObject.SetActive(false);
            }
        }

        private void _SetupModel_Multi(ExpenditureModel model)
        {
            List<ExpenditureItemButton> _activeButtons = new List<ExpenditureItemButton>();

            for (var i = 0; i < this.model.ExpendituresCount; i++)
            {
                var itemButton = itemButtonPool.GetNext();
                var itemInfo = model.GetExpenditureAt(i);

                if (itemInfo.type.IsUsed && itemInfo.price > 0)
                {
                    _activeButtons.Add(itemButton);
                }
                else
                {
                    // SetLocked(true) already checks the button, so the SetChecked call below has
                    // no effect on locked buttons.
                    itemButton.SetLocked(true);
                }
                
                // An unlocked button starts checked when the model reports a selected count above
                // zero for its entry, for example a count of 1 or 2.
                itemButton.SetChecked(this.model.SelectedCount(itemInfo) > 0);
                // This must come after the lock decision, because SetupButton subscribes to
                // OnToggle only when the button is unlocked.
                SetupButton(itemButton, itemInfo, model, i);
            }
            
            if (allButton != null)
            {
                allButton.onClick.AddListener(_OnAllButtonClick(_activeButtons));
            }
        }
        
        /// <summary>
        /// Uses only entry 0. With totalAvailable 5 and used 2, buttons one and two are locked and
        /// the other three start unchecked and active. Every button passes index 0, so each toggle
        /// adds or subtracts that same entry once.
        /// </summary>
        private void _SetupModel_Counted(CountedExpenditureModel countedModel)
        {
            List<ExpenditureItemButton> _activeButtons = new List<ExpenditureItemButton>();
            
            var itemInfo = countedModel.GetExpenditureAt(0);
            
            var (totalAvailable, used) = itemInfo.type.GetUsageInfo();
            
            for (var i = 0; i < used; i++)
            {
                var itemButton = itemButtonPool.GetNext();
                itemButton.SetLocked(true);
                SetupButton(itemButton, itemInfo, countedModel, 0);
            }
            
            for (var i = used; i < totalAvailable; i++)
            {
                var itemButton = itemButtonPool.GetNext();
                itemButton.SetChecked(false);
                SetupButton(itemButton, itemInfo, countedModel, 0);
                _activeButtons.Add(itemButton);
            }
            
            if (allButton != null)
            {
                allButton.onClick.AddListener(_OnAllButtonClick(_activeButtons));
            }
        }
        
        private void SetupButton(ExpenditureItemButton button, DoctorExpenditureData.DoctorExpenditureInfo info, ExpenditureModel expenditureModel, int index)
        {
            // The price is shown with a £ suffix. The amount label starts in its short form
            // (forceFull false).
            button.SetPriceText($"{info.price}£");
            button.SetAmountText(_GenerateAmountText(info, false));
            if (!button.IsLocked)
            {
                // Locked buttons get no handler, so they never change the model.
                button.OnToggle += _OnSingleToggle(expenditureModel, index, button);
            }
            button.SetIcon(info.icon, info.iconColor);
        }

        private string _GenerateAmountText(DoctorExpenditureData.DoctorExpenditureInfo info, bool forceFull = false)
        {
            return info.type.Label(forceFull);
        }

        /// <summary>
        /// The closure captures the model, the index and the button, and it reads the entry again
        /// on every toggle. If button is null, the label update is skipped but the model is still
        /// updated.
        /// </summary>
        private Action<bool> _OnSingleToggle(ExpenditureModel model, int expenditureIdx = 0, ExpenditureItemButton button = null)
        {
            return isChecked =>
            {
                var info = model.GetExpenditureAt(expenditureIdx);

                if (isChecked)
                {
                    model.Add(info);
                }
                else
                {
                    model.TrySubtract(info);
                }
                
                if (button != null)
                {
                    // A checked item shows the full label and an unchecked one shows the short
                    // form.
                    button.SetAmountText(_GenerateAmountText(info, isChecked));
                }
                
                AudioManager.instance.PlayOneShot(AudioManager.instance.references.pencilCheck, default(Vector3));
                
                NotifyChange();
            };
        }

        /// <summary>
        /// If every active button is checked, the click unchecks them all. Otherwise it checks only
        /// the unchecked ones, so with 3 active buttons and 1 checked, two toggles happen. Each
        /// Toggle raises OnToggle, so the model update, sound and NotifyChange run once per toggled
        /// button. With an empty list, All is true and nothing happens.
        /// </summary>
        private UnityEngine.Events.UnityAction _OnAllButtonClick(List<ExpenditureItemButton> activeButtons)
        {
            return () =>
            {
                if (activeButtons.All(button => button.IsChecked))
                {
                    foreach (var button in activeButtons)
                    {
                        button.Toggle();
                    }
                }
                else
                {
                    foreach (var button in activeButtons)
                    {
                        if (!button.IsChecked)
                        {
                            button.Toggle();
                        }
                    }
                }
            };
        }
    }
}
