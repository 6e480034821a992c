/*
 * Credits content asset: an ordered list of categories, each a heading with the names listed under
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.MiteZa.TrustYourDoctor._Scripts.Runtime.UI
{
    [CreateAssetMenu(fileName = "New Credits Info", menuName = "MiteZa/Credits Info")]
    public class CreditsInfo : ScriptableObject
    {
        public List<CreditsCategory> creditsCategories = new();
    }


    [System.Serializable]
    public class CreditsCategory
    {
        public string category;
        public string[] persons;
    }
}
