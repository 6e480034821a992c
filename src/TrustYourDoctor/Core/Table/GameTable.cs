/*
 * Declares no members; everything it offers comes from its Singleton base.
 */
using MiteZa.Core;

namespace TrustYourDoctor.Core.Table
{
    public class GameTable : Singleton<GameTable>
    {
    }
}
