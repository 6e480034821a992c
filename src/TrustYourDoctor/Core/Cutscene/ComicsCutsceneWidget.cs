using System;
using System.Collections;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using Evdevel.UI.Animator;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Core.Cutscene
{
    public class ComicsCutsceneWidget : Widget
    {
        private ComicsStoryScene _comicsStoryScene;
        [SerializeField]
        private ComicsImageBlock imageBlockTemplate;

        /// <summary>
        /// Throws if the widget is shown with anything but a comics scene, since the animation
        /// reads that scene's sprites.
        /// </summary>
        protected override void OnContextSet()
        {
            base.OnContextSet();
            if (ContextObject is not ComicsStoryScene comicsStoryScene)
            {
                throw new Exception("ContextObject is not ComicsStoryScene");
            }
            _comicsStoryScene = comicsStoryScene;
        }

        /// <summary>
        /// Shows the sprites in order and waits each one's duration in real time, so a time scale
        /// of zero does not stall it. A sprite with no image still keeps its subtitle and its wait.
        /// A blank subtitle key leaves the previous subtitle on screen.
        /// </summary>
        public IEnumerator EComicsAnimation()
        {
            GameModulesHandler.GlobalModules.GetModule<UIModule>().GetWidget<CutsceneSubtitleWidget>("Cutscene_subtitle", out CutsceneSubtitleWidget subtitleWidget);
            foreach (var sprite in _comicsStoryScene.storySprites)
            {
                if (sprite.storyBoardSprite)
                {
                    SpawnImage(sprite);
                }
                if (!string.IsNullOrWhiteSpace(sprite.subtitle.key))
                {
                    subtitleWidget.SetSubtitle(sprite.subtitle);
                }
                yield return new WaitForSecondsRealtime(sprite.duration);
            }
        }

        /// <summary>
        /// The template itself is edited before cloning, so it keeps the last sprite's image and
        /// anchors between calls.
        /// </summary>
        private void SpawnImage(ComicsStoryScene.StorySprite argStorySprite)
        {
            var sprite = argStorySprite.storyBoardSprite;
            imageBlockTemplate.imageComponent.sprite = sprite;
            imageBlockTemplate.imageComponent.color = Color.white;
            imageBlockTemplate.imageComponent.preserveAspect = true;

            //Grab the relation between the real texture size with the viewport
            float widthRatio = (float)Screen.width / (float)sprite.texture.width;
            float heightRatio = (float)Screen.height / (float)sprite.texture.height;
            Vector2 ratio = new Vector2(widthRatio, heightRatio);
            //Get the max point and the min point of the sprite
            //Multiplying the points with the ratio get the relation of the point using the viewport positions
            Vector2 minScreenSpace = sprite.rect.min * ratio;
            Vector2 maxScreenSpace = sprite.rect.max * ratio;
            Vector2 screenSize = new Vector2(Screen.width, Screen.height);
            //Get the relation of the screenspace versus the target screen (this is used for the viewport positions)
            Vector2 newMin = minScreenSpace / screenSize;
            Vector2 newMax = maxScreenSpace / screenSize;

            //Configure the UI Image preferences
            //Set the anchors points of the target rect
            imageBlockTemplate.rectTransform.anchorMin = newMin;
            imageBlockTemplate.rectTransform.anchorMax = newMax;
            //Fill all the target space with the image
            imageBlockTemplate.rectTransform.offsetMin = Vector2.zero;
            imageBlockTemplate.rectTransform.offsetMax = Vector2.zero;

            //Instantiate! and set it as relative component
            var comicsImageInstance = Instantiate(imageBlockTemplate, transform);
            comicsImageInstance.gameObject.SetActive(true);

            comicsImageInstance.uiAnimator.Play("Show");
        }
    }

    public class ComicsImageBlock : MonoBehaviour
    {
        [Header("UI Elements")]
        public RectTransform rectTransform;
        public Image imageComponent;
        [Header("Animation")]
        public UIAnimator uiAnimator;
    }
}
