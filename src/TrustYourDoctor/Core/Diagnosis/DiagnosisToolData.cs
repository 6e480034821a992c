/*
 * Empty data asset that can be created from the TrustYourDoctor diagnosis data menu.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.Diagnosis
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Data/Diagnosis/ToolData", fileName = "DiagnosisToolData ")]
    public class DiagnosisToolData : ScriptableObject
    {

    }
}
