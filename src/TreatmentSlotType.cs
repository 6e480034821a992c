/// <summary>
/// Selects which treatment slot applies: first, last or any.
/// </summary>
public enum TreatmentSlotType
{
    First,
    Last,
    Any
}
