/*
 * A clickable fill mark that reports clicks to the Syringe and carries its dose value and the
 * liquid height for that dose.
 */
using System;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class SyringeFillCollider : MonoBehaviour, IDartsRaycastClickListener
    {
        public event System.Action<SyringeFillCollider> OnClick;

        [SerializeField] private int valueIndex;
        [SerializeField] private float liquidValue;
        public int ValueIndex => valueIndex;

        public float LiquidValue => liquidValue;

        public void MouseClick()
        {
            OnClick?.Invoke(this);
        }
    }

}
