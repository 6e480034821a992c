/*
 * Wraps a value under a title, keeping both the original object and its string form, and parses
 * that string on each read.
 */
namespace MibeFen.com.MiteZa.Common.Miscellaneous
{
    [System.Serializable]
    public class Argument
    {
        public string title;
        private string value;
        private object _objectValue;

        public Argument(object argValue, string argTitle = "Untitled")
        {
            _objectValue = argValue;
            title = argTitle;
            // ToString is called on argValue, so a null argValue throws here.
            value = argValue.ToString();
        }

        public object ObjectValue => _objectValue;
        public int IntValue => int.Parse(value);
        public string StringValue => value;
        public float FloatValue => float.Parse(value);
        /// <summary>
        /// Only "true" in any letter case gives true; any other text gives false.
        /// </summary>
        public bool BoolValue => value.ToLower() == "true";
    }
}
