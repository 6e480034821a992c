/// <summary>
/// Wraps one raw command token and reads it as a string, int, float or bool, falling back to 0 or
/// false when it does not parse.
/// </summary>
public class CommandArgument
{
    public string StringValue { get; set; }
    public int IntValue
    {
        get
        {
            // Null or non-numeric text gives 0.
            return (int.TryParse(StringValue, out int value)) ? value : 0;
        }
    }
    public float FloatValue
    {
        get
        {
            return (float.TryParse(StringValue, out float value)) ? value : 0;
        }
    }
    public bool BoolValue
    {
        get
        {
            // Only the exact lowercase "true" gives true.
            if (string.CompareOrdinal(StringValue, "true") == 0) return true;
            if (string.CompareOrdinal(StringValue, "false") == 0) return false;

            return false;
        }
    }

    public override string ToString()
    {
        return StringValue;
    }
}
