/*
 * Holds one named list, made of its key and its elements. The constructor leaves paperData null,
 * so callers assign it.
 */
using System.Collections.Generic;

namespace TrustYourDoctor.Core.ListGiver
{
    public class ListData
    {
        public string paperKey;
        public List<ListElementData> paperData;

        public ListData(string paperKey)
        {
            this.paperKey = paperKey;
        }
    }
}
