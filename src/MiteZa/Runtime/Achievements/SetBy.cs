/*
 * Source allowed to set a stat: Client, GS or OfficalGS, numbered 0 to 2.
 */
namespace MiteZa.Runtime.Achievements
{
    public enum SetBy
    {
        Client,
        GS,
        OfficalGS
    }
}
