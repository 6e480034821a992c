/*
 * Builds the expenditure checklist on the day conclusion screen. SetExpenditures shows the current
 * coins, spawns one view for each expenditure model held by the day conclusion module, binds the
 * view to its model, and listens both for view changes and for the model's switch results. Every
 * change refreshes the remaining label as coins minus the checked price. A failed switch also
 * flashes that label and plays the insufficient-money sound, while a successful one plays the
 * pencil-check sound. OnDestroy detaches the model handlers.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using DG.Tweening;
using TMPro;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.GameVariables;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using ToggleGroup = MiteZa.Core.UI.ToggleGroup;
using Object = UnityEngine.Object;


namespace TrustYourDoctor.Runtime.UI
{
    public class ExpendituresBlock: MonoBehaviour
        {
            [Header("Money UI")]
            [SerializeField]
            private TMP_Text savingText;
            [SerializeField]
            private TMP_Text remainingText;
    
            [Header("Expenditure Slots")]
            [SerializeField]
            private ExpenditureItemView singleExpenditureViewPrefab;
            [SerializeField]
            private ExpenditureItemView multipleExpenditureViewPrefab;
            [SerializeField]
            private ExpenditureItemView countedExpenditureViewPrefab;
        
            [Header("Groups")]
            [SerializeField]
            private RectTransform container;
            [SerializeField]
            private ToggleGroup expendituresGroupPrefab;
        
            private readonly Dictionary<string, ToggleGroup> expendituresGroups = new Dictionary<string, ToggleGroup>();
        
            public void SetExpenditures()
            {
                int currency = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCoins();

                savingText.text = $"{currency}£";
                // Written before any view exists, so the label first reflects whatever price the
                // module already counts as checked.
                UpdateRemainedMoney();

                DayConclusionGameModule dayConclusionGameModule = GameModulesHandler.GameModules.GetModule<DayConclusionGameModule>();
                foreach (var expenditureModel in dayConclusionGameModule.expenditureModels)
                {
                    ExpenditureItemView itemView = SpawnView(expenditureModel);
                    itemView.gameObject.SetActive(true);
                    itemView.SetupModel(expenditureModel);
                    // View changes refresh only the label. Model switch results also give sound
                    // and, on failure, the flash.
                    itemView.OnChange += UpdateRemainedMoney;
                    expenditureModel.OnSwitchSuccess += OnSwitchSuccess;
                    expenditureModel.OnSwitchFailed += OnSwitchFailed;
                }
            }
    
            private void OnDestroy()
            {
                // Models are unsubscribed only if the module can still be found and holds models.
                // Otherwise there is nothing to detach from.
                if (GameModulesHandler.GameModules.TryGetModule(out DayConclusionGameModule dayConclusionGameModule)
                    && !dayConclusionGameModule.expenditureModels.IsNullOrEmpty())
                {
                    foreach (var model in dayConclusionGameModule.expenditureModels)
                    {
                        model.OnSwitchSuccess -= OnSwitchSuccess;
                        model.OnSwitchFailed -= OnSwitchFailed;
                    }
                } 
            }
    
            private void OnSwitchSuccess(DoctorExpenditureData.DoctorExpenditureInfo obj)
            {
                OnSwitchNotify(true);
            }

            private void OnSwitchFailed(DoctorExpenditureData.DoctorExpenditureInfo obj)
            {
                OnSwitchNotify(false);
            }
    
            /// <summary>
            /// A model's own override view wins. Otherwise a multiple model gets the multiple
            /// prefab, a counted model gets the counted prefab, and anything else gets the single
            /// prefab. The view is created under the container, and the caller activates and sets
            /// it up.
            /// </summary>
            private ExpenditureItemView SpawnView(Runtime.UI.Expenditures.ExpenditureModel argExpenditureModel)
            {
                // OverrideView is tested with Unity's object truth check, so an unassigned or
                // destroyed override counts as absent.
                var prefab = argExpenditureModel.OverrideView ? argExpenditureModel.OverrideView :
                    argExpenditureModel is Runtime.UI.Expenditures.MultipleExpenditureModel ? multipleExpenditureViewPrefab:
                    argExpenditureModel is Runtime.UI.Expenditures.CountedExpenditureModel ? countedExpenditureViewPrefab:
                    singleExpenditureViewPrefab;
        
                var view = Object.Instantiate(prefab, container);
    
                return view;
            }
    
            private void OnSwitchNotify(bool switchSuccess)
            {
                if (!switchSuccess)
                {
                    // The same 0.4 second grow and red flash used on the pay screen, ending with
                    // the label black.
                    Sequence sequence = DOTween.Sequence();

                    sequence.Append(remainingText.rectTransform.DOScale(Vector3.one * 1.3f, 0.2f))
                        .Join(remainingText.DOColor(Color.red, 0.2f))
                        .Append(remainingText.rectTransform.DOScale(Vector3.one, 0.2f))
                        .Join(remainingText.DOColor(Color.black, 0.2f));
                    AudioManager.instance.PlayOneShot(AudioManager.instance.references.insufficientMoney);
                }
                else
                {
                    AudioManager.instance.PlayOneShot(AudioManager.instance.references.pencilCheck);
                }
    
                // The label is refreshed after both success and failure.
                UpdateRemainedMoney();
            }
    
            private void UpdateRemainedMoney()
            {
                int currency = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCoins();
                int score = GameModulesHandler.GameModules.GetModule<DayConclusionGameModule>().GetCheckedPrice();
                // With 120 coins and a checked price of 45, this shows "75£". A price above the
                // coins gives a negative amount, such as "-5£".
                remainingText.text = $"{currency - score}£";
            }
        }
}
