/*
 * Defines restrictions, held in a ScriptableObject list, that decide whether a medicine given to a
 * character triggers a rule. A restriction applies only when every one of its RestrictedMedicine
 * filters matches the medicine; the age and gender subclasses then also test the character. Each
 * filter sorts the medicine by its runtime type: the types it knows return false unless their
 * property matches, and any other type reaches the final return true.
 */
using System;
using System.Linq;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Character;
using UnityEngine;
using UnityEngine.Serialization;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [CreateAssetMenu(fileName = "New RestrictionsDatabase", menuName = "TrustYourDoctor/Treatment/Treatment Restrictions")]
    public class RestrictionsDatabase : ScriptableObject
    {
        public PolymorphList<Restriction> restrictions = new();
    }
    
    [Serializable]
    public abstract class Restriction
    {
        [SerializeField]
        private PolymorphList<RestrictedMedicine> restrictedMedicines = new();

        /// <summary>
        /// All() on an empty filter list is true, so a restriction without filters matches every
        /// medicine.
        /// </summary>
        public virtual bool MustUseRestriction(CharacterModel argCharacter, Medicine argMedicine)
        {
            return restrictedMedicines.All(x => x.IsMedicineRestricted(argMedicine));
        }
    }

    [Serializable]
    public sealed class AgeRestriction : Restriction
    {
        [SerializeField]
        private int minAge;
        
        [SerializeField]
        private int maxAge;

        public override bool MustUseRestriction(CharacterModel argCharacter, Medicine argMedicine)
        {
            if (!base.MustUseRestriction(argCharacter, argMedicine))
            {
                return false;
            }
            
            // Both bounds are exclusive: with minAge 10 and maxAge 18, ages 11 to 17 match, while
            // 10 and 18 do not.
            if (argCharacter.CharacterInfo.characterAge > minAge &&
                argCharacter.CharacterInfo.characterAge < maxAge)
            {
                return true;
            }

            return false;
        }
    }

    [Serializable]
    public sealed class GenderRestriction : Restriction
    {
        [SerializeField]
        private Gender gender;

        public override bool MustUseRestriction(CharacterModel argCharacter, Medicine argMedicine)
        {
            if (!base.MustUseRestriction(argCharacter, argMedicine))
            {
                return false;
            }
            
            return argCharacter.CharacterInfo.characterGender == gender;
        }
    }

    [Serializable]
    public abstract class RestrictedMedicine
    {
        public abstract bool IsMedicineRestricted(Medicine argMedicine);
    }

    [Serializable]
    public class CategoryRestrictedMedicine : RestrictedMedicine
    {
        [SerializeField]
        private IllnessCategory _illnessCategory;

        /// <summary>
        /// A MainMedicine matches only if its category equals _illnessCategory. A type not listed,
        /// such as MixedMedicine, or a null medicine falls through to true.
        /// </summary>
        public override bool IsMedicineRestricted(Medicine argMedicine)
        {
            switch (argMedicine)
            {
                case MainMedicine mainMedicine:
                {
                    if (mainMedicine.illnessCategory != _illnessCategory)
                        return false;

                    break;
                }

                case ColorMedicine:
                case ParityMedicine:
                case PanaceaMedicine:
                case CultMedicine:
                    return false;
            }

            return true;
        }
    }

    [Serializable]
    public class HealthTypeRestrictedMedicine : RestrictedMedicine
    {
        [SerializeField]
        private IllnessHealthType _healthType;

        /// <summary>
        /// A MainMedicine is compared through its category's health type and a ColorMedicine
        /// through its own healthType. Parity, panacea and cult medicines never match, and unlisted
        /// types return true.
        /// </summary>
        public override bool IsMedicineRestricted(Medicine argMedicine)
        {
            switch (argMedicine)
            {
                case MainMedicine mainMedicine:
                {
                    if (mainMedicine.illnessCategory.IllnessHealthType != _healthType)
                        return false;

                    break;
                }

                case ColorMedicine colorMedicine:
                {
                    if (colorMedicine.healthType == _healthType)
                        break;

                    return false;
                }

                case ParityMedicine:
                case PanaceaMedicine:
                case CultMedicine:
                    return false;
            }

            return true;
        }
    }

    [Serializable]
    public class DoseRestrictedMedicine : RestrictedMedicine
    {
        [SerializeField]
        private IllnessDose _illnessDose;

        /// <summary>
        /// A MainMedicine is compared through DoseType and a ParityMedicine through dose. Color,
        /// panacea and cult medicines never match, and unlisted types return true.
        /// </summary>
        public override bool IsMedicineRestricted(Medicine argMedicine)
        {
            switch (argMedicine)
            {
                case MainMedicine mainMedicine:
                {
                    if (mainMedicine.DoseType != _illnessDose)
                        return false;

                    break;
                }

                case ParityMedicine parityMedicine:
                {
                    if (parityMedicine.dose == _illnessDose)
                        break;

                    return false;
                }

                case ColorMedicine:
                case PanaceaMedicine:
                case CultMedicine:
                    return false;
            }

            return true;
        }
    }
}
