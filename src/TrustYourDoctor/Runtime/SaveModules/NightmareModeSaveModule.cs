/*
 * Nightmare mode adds no data beyond the base endless save.
 */
using System;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [Serializable]
    public class NightmareModeSaveModule : EndlessBaseSaveModule
    {
    }
}
