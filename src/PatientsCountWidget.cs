/*
 * Shows the endless mode's total patient count in a label and updates it whenever the module
 * reports a change.
 */
using MiteZa.GameModules;
using TMPro;
using TrustYourDoctor.Runtime.Modes;
using UnityEngine;

public class PatientsCountWidget : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI patientsCountText;
    
    private void Start()
    {
        var gameModule = GameModulesHandler.GameModules.GetModule<EndlessBaseModule>();
        gameModule.OnTotalPatientsChanged += UpdateScoreText;
        // The count is drawn once right away, so the label is correct before the first change
        // event.
        UpdateScoreText(gameModule.TotalPatients);
    }

    private void OnDestroy()
    {
        // TryGetModule lets teardown proceed when the module is already gone; the handler is
        // removed only if it is found.
        if (GameModulesHandler.GameModules.TryGetModule(out EndlessBaseModule gameModule))
        {
            gameModule.OnTotalPatientsChanged -= UpdateScoreText;
        }
    }

    private void UpdateScoreText(int argPatientsCount)
    {
        patientsCountText.text = argPatientsCount.ToString();
    }
}
