/*
 * A checkbox-style button for one expenditure slot. It holds a checked flag and a locked flag, and
 * each setter that changes either one redraws the sprites, colors and outline material through
 * _RefreshVisuals. Locking forces the checked state and blocks SetChecked and Toggle, so a locked
 * item shows as a faded, ticked box that ignores clicks. Toggle is wired to the Unity button in
 * Start. It flips the state and then raises OnToggle, while SetChecked changes state silently so
 * callers can preset it without firing the event.
 */
using System;
using MiteZa.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI.Expenditures
{
    public class ExpenditureItemButton : MonoBehaviour
    {
        /// <summary>
        /// White is the tint for an unlocked button. COLOR_ALPHA is white at 0.64 alpha and fades
        /// the icon, background and checkbox of a locked button.
        /// </summary>
        private static Color COLOR_WHITE = Color.white;
        private static Color COLOR_ALPHA = new Color(1f, 1f, 1f, 0.64f);
        
        /// <summary>
        /// Amount text is brown while unlocked and grey while locked.
        /// </summary>
        private static Color COLOR_BROWN = new Color32(57, 17, 14, 255);
        private static Color COLOR_GREY = new Color32(144, 131, 119, 255);
        
        [Header("UI Elements")]
        [SerializeField] private Image iconImg;
        
        [SerializeField] private Image buttonBackImg;
        [SerializeField] private TMP_Text costText;
        [SerializeField] private TMP_Text amountText;
        
        [SerializeField] private Image checkboxBack;
        [SerializeField] private Image checkboxTick;
        
        [SerializeField] private Button button;

        [Header("Resources")]
        [SerializeField] private Sprite sprBackDefault;
        [SerializeField] private Sprite sprBackFilled;
        
        [SerializeField] private Sprite sprCheckboxDefault;
        [SerializeField] private Sprite sprCheckboxChecked;
        
        [SerializeField] private Material matOutlineDefault;
        [SerializeField] private Material matOutlineActive;

        /// <summary>
        /// Raised only from Toggle, with the new checked value. SetChecked and SetLocked never
        /// raise it.
        /// </summary>
        public event Action<bool> OnToggle;

        private bool isChecked;
        public bool IsChecked => isChecked;

        private bool isLocked;
        public bool IsLocked => isLocked;
        
        /// <summary>
        /// A missing sprite deactivates the icon object, but the sprite and tint are assigned
        /// either way. The tint's alpha does not survive the next _RefreshVisuals, which replaces
        /// it with the lock-dependent alpha.
        /// </summary>
        public void SetIcon(Sprite icon, Color iconColor)
        {
            if (!icon)
            {
                iconImg.gameObject.SetActive(false);
            }
            
            iconImg.sprite = icon;
            iconImg.color = iconColor;
        }
        
        public void SetAmountText(string amount)
        {
            amountText.text = amount;
        }

        public void SetPriceText(string price)
        {
            costText.text = price;
        }

        /// <summary>
        /// Locking also sets isChecked to true. Unlocking leaves isChecked as it is, so an item
        /// that was locked stays checked until SetChecked(false) is called.
        /// </summary>
        public void SetLocked(bool locked)
        {
            isLocked = locked;
            
            if (isLocked)
            {
                isChecked = true;
            }

            _RefreshVisuals();
        }

        /// <summary>
        /// Ignored while locked, so a locked item cannot be unchecked this way.
        /// </summary>
        public void SetChecked(bool check)
        {
            if (isLocked)
            {
                return;
            }
            
            isChecked = check;
            _RefreshVisuals();
        }

        /// <summary>
        /// Lock state picks the fade and the text color, and checked state picks the filled
        /// background and the outline material. For example, a locked item has isChecked true, so
        /// it gets the filled background, the default checkbox sprite (checked sprite needs checked
        /// and not locked), a visible tick and the 0.64 alpha.
        /// </summary>
        private void _RefreshVisuals()
        {
            var color = isLocked ? COLOR_ALPHA : COLOR_WHITE;
            
            iconImg.color = iconImg.color.SetAlpha(isLocked ? COLOR_ALPHA.a : COLOR_WHITE.a);
            buttonBackImg.color = color;
            amountText.color = isLocked ? COLOR_GREY : COLOR_BROWN;

            // If either outline material is unassigned, the text keeps whatever material it
            // already had.
            if (matOutlineActive != null && matOutlineDefault != null)
            {
                amountText.fontSharedMaterial = isChecked ? matOutlineActive : matOutlineDefault;
            }

            buttonBackImg.sprite = isChecked ? sprBackFilled : sprBackDefault;
            
            checkboxBack.color = color;
            checkboxBack.sprite = isChecked && !isLocked ? sprCheckboxChecked : sprCheckboxDefault;

            checkboxTick.gameObject.SetActive(isChecked || isLocked);
            checkboxTick.color = color;
        }

        /// <summary>
        /// SetChecked runs before the event so listeners receive the state after the flip.
        /// </summary>
        public void Toggle()
        {
            if (isLocked)
            {
                return;
            }
            
            SetChecked(!isChecked);
            OnToggle?.Invoke(isChecked);
        }

        private void Start()
        {
            // Clicks reach Toggle only after Start has run. The refresh makes the initial sprites
            // match the default flags.
            button.onClick.AddListener(Toggle);
            
            _RefreshVisuals();
        }
    }
}
