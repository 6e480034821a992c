/*
 * Asset wrapper that lets a DailyRecord be authored in the editor from a test menu entry.
 */
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

[CreateAssetMenu(menuName = "TrustYourDoctor/Test/DailyRecordObject")]
public class DailyRecordDataObject : ScriptableObject
{
    public DailyRecord record;
}
