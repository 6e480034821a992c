/*
 * Throw effect for a medicine: it plays a throw sound at start. A_Splash plays the splash sound
 * and spawns the splash prefab 2.7 units above the last waypoint of the character path. A_Destroy
 * removes the object.
 */
using MiteZa.Core;
using MiteZa.Extensions;
using TrustYourDoctor.Runtime.Level;
using UnityEngine;

public class SplashMedicineVfx : MonoBehaviour
{
    [SerializeField] private GameObject splashPrefab;
    private void Start()
    {
        AudioManager.instance.PlayOneShot(AudioManager.instance.references.medicineThrow, transform.position);
    }

    public void A_Splash()
    {
        // The splash point is taken from the path's last waypoint, not from this object's
        // position.
        Vector3 position = CharacterComePath.Instance.wayPoints.LastOf().position + Vector3.up * 2.7f;

        AudioManager.instance.PlayOneShot(AudioManager.instance.references.medicineSplash, position);
        
        // Uses the prefab's own rotation instead of this object's.
        Instantiate(splashPrefab, position, splashPrefab.transform.rotation);
    }

    public void A_Destroy()
    {
        Destroy(gameObject); //Destroy pill after animation
    }
}
