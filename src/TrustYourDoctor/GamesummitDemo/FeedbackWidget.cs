/*
 * A feedback form widget that holds star rating rows, text inputs for message, name and age, two
 * toggle-group questions and a submit button. Start hooks the button's click to Submit.
 */
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ToggleGroup = MiteZa.Core.UI.ToggleGroup;

namespace TrustYourDoctor.GamesummitDemo
{
    public class FeedbackWidget : Widget
    {

        /// <summary>
        /// Each StartContainer supplies one star rating row.
        /// </summary>
        [SerializeField] private StartContainer[] startContainers;

        [SerializeField] private TMP_InputField message;
        [SerializeField] private TMP_InputField playerName;
        [SerializeField] private TMP_InputField age;
        [SerializeField] private ToggleGroup firstQuestion;
        [SerializeField] private ToggleGroup secondQuestion;
        [SerializeField] private Button submitButton;

        private void Start()
        {
            submitButton.onClick.AddListener(Submit);
        }

        private void Submit()
        {
            
        }
    }
}
