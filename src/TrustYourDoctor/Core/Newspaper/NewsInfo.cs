/*
 * Defines a newspaper issue asset whose article list mirrors the article fields of a newspaper
 * widget prefab. When the template changes in the inspector, OnValidate finds that widget in the
 * UI database and rebuilds the list with one empty image or text article per field, each keyed
 * like its field. IsConditionsIsTrue reports whether the issue's conditions all hold.
 */
namespace TrustYourDoctor.Core.Newspaper
{
    using System.Collections.Generic;
    using System.Linq;
    using MiteZa.Core.Localization;
    using MiteZa.Core.UI;
    using GameConditions;
    using TrustYourDoctor.Runtime.UI;
    using UnityEngine;

    [CreateAssetMenu(fileName = "New News", menuName = "TrustYourDoctor/Story/News")]
    public class NewsInfo : ScriptableObject
    {
        public int priority;
        public int newsNumber;

        public string template;
        
        [GUIDisable]
        [SerializeField] private string previousTemplate;

        [SerializeField] private PolymorphList<ICondition> conditions = new PolymorphList<ICondition>();

        /// <summary>
        /// SerializeReference lets this one list keep both ImageArticle and TextArticle entries
        /// with their concrete types.
        /// </summary>
        [SerializeReference]
        public List<NewsArticle> _articles = new List<NewsArticle>();
        
        private void OnValidate()
        {
            if (Resources.Load<UIDatabase>("GameUIDatabase").TryGetWidgetInfo(template, out var widgetInfo)
                && widgetInfo.widgetPrefab is NewspaperWidget newspaperWidget)
            {
                // This is reached only when the lookup succeeds. An unknown template leaves both
                // the articles and previousTemplate unchanged.
                if (template == previousTemplate) return;
                previousTemplate = template;
                
                //Renewing
                _articles.Clear();
                foreach (ArticleField field in newspaperWidget.articleFields)
                {
                    if (field is ImageArticleField imgField)
                    {
                        _articles.Add(new ImageArticle()
                        {
                            key = imgField.key
                        });
                    }
                    else if (field is TextArticleField txtField)
                    {
                        _articles.Add(new TextArticle()
                        {
                            key = txtField.key
                        });
                    }
                }
            }
        }
        
        /// <summary>
        /// All returns true for an empty list, so an issue with no conditions passes.
        /// </summary>
        public bool IsConditionsIsTrue() =>
            conditions.All(static x => x.Evaluate());
    }

    [System.Serializable]
    public abstract class NewsArticle
    {
        [GUIDisable]
        public string key;
    }

    [System.Serializable]
    public class ImageArticle : NewsArticle
    {
        public Sprite image;
    }

    [System.Serializable]
    public class TextArticle : NewsArticle
    {
        public LocalizedField text;
    }
}
