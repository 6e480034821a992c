/*
 * Builds a ring of dose buttons from a template, either on first access to Buttons or from the
 * editor context menu. Each button is created while this object's RectTransform is rotated to that
 * button's angle, then moved to the target container.
 */
using MiteZa.Extensions;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;

public class HumorsButtonCreator : MonoBehaviour
{
    [SerializeField] private HumorsCircleDoseButton buttonTemplate;
    [SerializeField] private HumorsCircleDoseButton[] buttons;
    [SerializeField] private Transform parent;
    [SerializeField] private int count;
    [SerializeField] private float step;
    [SerializeField] private float startOffset;
    [SerializeField] private IllnessCategory[] IllnessCategories;

    public HumorsCircleDoseButton[] Buttons
    {
        get
        {
            // The buttons are regenerated whenever the array is null or empty, so the first read
            // creates them if none were saved.
            if (buttons.IsNullOrEmpty())
            {
                Generate();
            }
            return buttons;
        }
    }

    [ContextMenu("Generate")]
    private void Generate()
    {
        Clear();
        var parentTransform = GetComponent<RectTransform>();
        buttons = new HumorsCircleDoseButton[count];
        for (int i = 0; i < count; i++)
        {
            // The angle steps backward from the offset, e.g. offset 90 and step 10 give 60 degrees
            // for i = 3. SetParent keeps world pose by default, so each button keeps the position
            // and rotation it got under the rotated parent.
            parentTransform.rotation = Quaternion.Euler(0,0,startOffset - i * step);
            var button = Instantiate(buttonTemplate, transform);
            button.gameObject.SetActive(true);
            // Nine buttons make up each category, with doses 1 to 9: i = 10 is category 1, dose 2.
            // The category array needs at least count divided by 9, rounded up, entries.
            var humorCategory = IllnessCategories[i / 9];
            button.SetData(humorCategory, i % 9 + 1);
            buttons[i] = button;
            button.transform.SetParent(parent);
        }
    }

    private void Clear() { }
}
