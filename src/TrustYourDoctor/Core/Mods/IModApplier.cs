/*
 * Describes a mod by the state type it applies to and its identifier, and applies it from a list
 * of string arguments.
 */
using System;
using System.Collections.Generic;

namespace TrustYourDoctor.Core.Mods {
    public interface IModApplier {
        public Type ApplicableState { get; }
        public string ModIdentifier { get; }

        public void Apply(List<string> args);
    }
}
