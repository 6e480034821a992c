/*
 * Asset listing the available pets, with a lookup by name.
 */
using System.Linq;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Pet
{
    [CreateAssetMenu(fileName = "New pet parameters", menuName = "TrustYourDoctor/Data/Pet Parameters")]
    public class PetParameters : ScriptableObject
    {
        public PetInfo[] pets;

        /// <summary>
        /// Matching is exact and case-sensitive. First throws InvalidOperationException when no pet
        /// has the name.
        /// </summary>
        public PetInfo GetPet(string argPetName) => pets.First(x => x.petName == argPetName);
    }
}
