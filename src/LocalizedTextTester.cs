/*
 * Lets a tester browse localization phrases by keyboard. Left and right arrows step through the
 * phrases of the current LocalizationObject. Up and down switch between all LocalizationObjects
 * loaded from the Resources folder "Localization". The chosen phrase is written into a TextMeshPro
 * label.
 */
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using TMPro;
using UnityEngine;

public class LocalizedTextTester : MonoBehaviour
{
    [SerializeField] private LocalizationObject locObj;
    [SerializeField] private TextMeshProUGUI textComp;
    [SerializeField] private int currentTextIndex;
    
    private void Awake()
    {
        if (textComp == null)
        {
            textComp = GetComponent<TextMeshProUGUI>();
        }

        // SetText(0) wraps the serialized index into the phrase range and shows that phrase.
        SetText(0);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            SetText(-1);
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            SetText(1);
        }
        
        // else-if lets only one object switch happen per frame when both up and down are pressed.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            SetLoc(1);
        }
        else if(Input.GetKeyDown(KeyCode.DownArrow))
        {
            SetLoc(-1);
        }
    }

    private void SetLoc(int dir)
    {
        // The objects are reloaded on every switch rather than cached.
        var locs = Resources.LoadAll<LocalizationObject>("Localization");
        int index = locs.IndexOf(locObj);
        // If the current object is not among the loaded ones, the first one is used.
        if (index < 0)
        {
            locObj = locs[0];
            SetText(0);
            return;
        }

        // Mathf.Repeat wraps in both directions: with 3 objects, 2 + 1 gives 0 and 0 - 1 gives 2.
        index = (int)Mathf.Repeat(index + dir, locs.Length);
        locObj = locs[index];
        SetText(0);
    }

    private void SetText(int dir)
    {
        // currentTextIndex is kept across object switches and wrapped to the new phrase count, for
        // example index 7 with 5 phrases becomes 2.
        currentTextIndex = (int)Mathf.Repeat(currentTextIndex + dir, locObj.phases.Count);
        textComp.text = locObj.phases[currentTextIndex].phase;
    }
}
