/*
 * Serializable entry linking a pet name to its view prefab and come path.
 */
namespace TrustYourDoctor.Runtime.Pet
{
    [System.Serializable]
    public class PetInfo
    {
        public string petName;
        public PetView petViewPrefab;
        public PetComePath petComePath;
    }
}
