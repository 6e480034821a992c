/*
 * Test asset that supplies fixed values for an income entry through the IUiIncomeEntry interface.
 */
using MiteZa.Core.Localization;
using TrustYourDoctor.Core.DayConclusion;
using UnityEngine;

[CreateAssetMenu(menuName = "TrustYourDoctor/Test/IncomeEntryObject")]
public class IncomeEntryDataObject : ScriptableObject, IUiIncomeEntry
{
    #region members

    [SerializeField]
    private Sprite icon;

    [SerializeField]
    private LocalizedField header;

    [SerializeField]
    private LocalizedField result;

    [SerializeField]
    private int income;

    [SerializeField]
    private int repChange;

    public Sprite Icon => icon;
    public LocalizedField Header => header;
    public LocalizedField Result => result;
    /// <summary>
    /// Backed by plain serialized numbers, so through this asset both nullable values always have a
    /// value; repChange is widened from int to float.
    /// </summary>
    public int? TotalIncome => income;
    public float? ReputationChange => repChange;

    #endregion
}
