/*
 * Writes the application version into a TextMeshPro label on the same object on wake, then removes
 * this component.
 */
using TMPro;
using UnityEngine;

public class AppVersion : MonoBehaviour
{
    void Awake()
    {
        if (TryGetComponent(out TextMeshProUGUI text))
        {
            text.text = "Version: " + Application.version;
        }
        
        Destroy(this);
    }
}
