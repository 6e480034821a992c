/*
 * A visitor carries a DialogueModel and can be told to arrive and to leave.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;

namespace TrustYourDoctor.Core.PatientAcceptance {
    public interface IVisitor {
        public Dialogues.DialogueModel DialogueModel { get; }
        public void Arrive();
        public void Leave();
    }
}
