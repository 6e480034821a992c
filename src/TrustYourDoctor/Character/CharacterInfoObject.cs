/*
 * Editor-created asset holding one character's fixed data, which runtime code reads through
 * CharacterModel. Its Id comes from IGetId and is serialized through its backing field.
 */
using TrustYourDoctor.Core.PatientAcceptance;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.Core.Localization;
using UnityEngine;

namespace TrustYourDoctor.Character
{
    /// <summary>
    /// CreateAssetMenu lets designers create new character assets from Unity's Create menu under
    /// this path.
    /// </summary>
    [CreateAssetMenu(fileName = "New Character", menuName = "TrustYourDoctor/Character")]
    public class CharacterInfoObject : ScriptableObject, IGetId
    {
        public LocalizedField characterName;
        public Gender characterGender;
        public Race characterRace;
        public int characterAge;

        public string dialogueSoundPath;
        
        public Sprite characterProfilePicture;

        [Header("Prefabs")]
        public CharacterView viewPrefab;

        [Header("Allergy")]
        public AllergyContainer allergyContainer;
        
        [field: SerializeField] public int Id { get; set; }

        public bool CanBeRandomPatient => canBeRandomPatient;
        
        /// <summary>
        /// Defaults to true, so a new asset can be a random patient unless the box is cleared in
        /// the inspector.
        /// </summary>
        [SerializeField] private bool canBeRandomPatient = true;
    }
}
