/*
 * Scrolls its RectTransform upward at scrollSpeed per unscaled second, so it keeps moving while
 * timeScale is 0. Once past the top, it raises OnScrollEnded a single time.
 */
using System;
using UnityEngine;

namespace com.MiteZa.TrustYourDoctor._Scripts.Runtime.UI
{
    public class CreditsAutoScroller : MonoBehaviour
    {
        [SerializeField] private float scrollSpeed;

        public event Action OnScrollEnded;

        bool _ended;

        void Update()
        {
            if (_ended)
            {
                return;
            }

            RectTransform rt = transform as RectTransform;

            rt.anchoredPosition += new Vector2(0, scrollSpeed * Time.unscaledDeltaTime);


            // For example, a 1080 pixel screen and 2000 high content end once y exceeds 3080.
            if (rt.anchoredPosition.y > Screen.height + rt.sizeDelta.y)
            {
                OnScrollEnded?.Invoke();
                _ended = true;
            }
        }
    }
}
