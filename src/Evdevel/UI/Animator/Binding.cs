/*
 * Pairs a lookup key with a BindingObject. The BindingObject fetches a GameObject's RectTransform,
 * CanvasGroup and Graphic once, so tweens can read them directly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Evdevel.UI.Animator
{
    [Serializable]
    public class Binding
    {
        public string        key;
        public BindingObject bindObject;

        [Serializable]
        public class BindingObject
        {
            public GameObject    gameObject;
            public RectTransform rectTransform;
            public CanvasGroup   canvasGroup;
            public Graphic       graphic;

            /// <summary>
            /// Components are cached only here. A missing one stays null, and one added to the
            /// object later is not picked up.
            /// </summary>
            public BindingObject(GameObject go)
            {
                gameObject = go;
                rectTransform = go.GetComponent<RectTransform>();
                canvasGroup = go.GetComponent<CanvasGroup>();
                graphic = go.GetComponent<Graphic>();
            }
        }
    }
}
