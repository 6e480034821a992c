/*
 * One credits section: a title plus one cloned name text per person under the persons container.
 */
using TMPro;
using UnityEngine;

namespace com.MiteZa.TrustYourDoctor._Scripts.Runtime.UI
{
    public class CreditsCategoryBlock : MonoBehaviour
    {
        [SerializeField] private TMP_Text title;
        [SerializeField] private RectTransform personsContainer;
        [SerializeField] private TMP_Text personNameTemplate;

        public void SetTitle(string argTitle)
        {
            title.text = argTitle;
        }

        public void AddPerson(string argPersonName)
        {
            // The template may stay inactive. Each clone is activated and named, and every call
            // adds another entry.
            var personNameField = Instantiate(personNameTemplate, personsContainer);

            personNameField.gameObject.SetActive(true);
            personNameField.text = argPersonName;
        }
    }
}
