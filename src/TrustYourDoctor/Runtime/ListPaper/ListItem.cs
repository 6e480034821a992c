/*
 * Pooled row of a list paper showing text, an optional profile picture and strikethrough marks,
 * bound to a character info object; Release returns it to its pool and clears the marks.
 */
using com.MiteZa.Misc;
using MiteZa.Extensions;
using TMPro;
using TrustYourDoctor.Character;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.ListPaper
{
    public class ListItem : MonoBehaviour, IPoolItem<ListItem>
    {
        [SerializeField] private TMP_Text itemText;
        [SerializeField] private Image profileImage;
        [SerializeField] private GameObject[] strikethroughObjects;
        
        private GameObject profileIconContainer;

        public CharacterInfoObject BoundObject { get; set; }

        private void Awake()
        {
            // The picture's parent is cached as the container that SetImage shows or hides;
            // without a profile image it stays null and SetImage returns early.
            if(profileImage)
                profileIconContainer = profileImage.transform.parent.gameObject;
        }

        public void SetItemText(string text)
        {
            // Replace '-  ' from localization txt with a linebreak
            itemText.text = text.Replace("-  ", "\n");
        }

        public void StrikethroughText(bool strike)
        {
            foreach (var o in strikethroughObjects)
            {
                o.gameObject.SetActive(strike);
            }
        }

        public Pool<ListItem> Pool { get; set; }

        /// <summary>
        /// Pool must be assigned beforehand; afterwards every strikethrough mark is switched off.
        /// </summary>
        public void Release()
        {
            Pool.Release(this);
            foreach (var o in strikethroughObjects)
            {
                o.gameObject.SetActive(false);
            }
        }
        
        public void SetImage(Sprite characterProfilePicture)
        {
            if (!profileImage)
                return;

            if (characterProfilePicture)
            {
                profileIconContainer.SetActive(true);
                
                profileImage.sprite = characterProfilePicture;
                // Rotates the picture about the z axis by 100 degrees minus RandomAround(100f,
                // 0.1f), recomputed on every call.
                profileImage.transform.localRotation = Quaternion.Euler(Vector3.forward * (100f - MathExtensions.RandomAround(100f, 0.1f)));
			}
            else
            {
                // A null sprite hides the whole container instead of showing an empty image.
                profileIconContainer.SetActive(false);
            }
        }
    }
}
