/*
 * Physical materials for game items, with NULL as the zero value.
 */
namespace TrustYourDoctor.Core.GameItems
{
    public enum GameItemMaterial
    {
        NULL,
        Glass,
        Metal,
        Cardboard
    }
}
