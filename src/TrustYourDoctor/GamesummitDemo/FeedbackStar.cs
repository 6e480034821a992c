/*
 * A UI star that swaps its sprite between an active and an inactive look, and reports pointer
 * enter, exit and click as events. Each event carries the star's sibling index, so a parent can
 * treat its child stars as an ordered rating row.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

namespace TrustYourDoctor.GamesummitDemo
{
    public class FeedbackStar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {

        public Image starImage;
        public Sprite activeStar;
        public Sprite deactiveStar;

        public event Action<int> OnEnter;
        public event Action<int> OnExit;
        public event Action<int> OnClick;


        public void SetState(bool argIsActive)
        {
            starImage.sprite = argIsActive ? activeStar : deactiveStar;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The index comes from the position in the hierarchy, so reordering siblings changes
            // the value each star reports.
            OnEnter?.Invoke(transform.GetSiblingIndex());
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnExit?.Invoke(transform.GetSiblingIndex());
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick?.Invoke(transform.GetSiblingIndex());
        }

    }
}
