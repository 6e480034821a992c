/// <summary>
/// Exposes a settable integer id; Stat implements it directly over its id field.
/// </summary>
public interface IGetId
{
    public int Id { get; set; }
}
