/*
 * Shows the liquid inside the syringe: a pooled object whose wobble material takes its colours
 * from the medicine's liquid material and whose level follows the fill colliders' LiquidValue for
 * a given dose.
 */
using System.Linq;
using com.MiteZa.Misc;
using DG.Tweening;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public static class LiquidKeys
    {
        /// <summary>
        /// Shader property IDs are looked up once and reused by every material call.
        /// </summary>
        public static readonly int PropTopColor = Shader.PropertyToID("_TopColor");
        public static readonly int PropTint = Shader.PropertyToID("_BottomColor");
        public static readonly int PropFoamColor = Shader.PropertyToID("_FoamColor");
        public static readonly int PropRimColor = Shader.PropertyToID("_Rim_Color");
        public static readonly int Smoothness = Shader.PropertyToID("_Smoothness");
    }

    public class SyringeLiquid : MonoBehaviour, IPoolItem<SyringeLiquid>
    {
        [SerializeField] private LiquidWobbleController liquidWobbleController;
        
        public void Start()
        {
            if (liquidWobbleController)
            {
                // Smoothness is set only here; SetLiquidMaterial copies colours, not smoothness.
                liquidWobbleController.Material.SetFloat(LiquidKeys.Smoothness, 0.1f);
            }
        }

        public void SetMedicine(LiquidMedicineComponent argSyringeMedicine)
        {
            SetLiquidMaterial(argSyringeMedicine.liquid.Material);
        }

        public System.Collections.IEnumerator SetFillValue(int argValue, float argDuration)
        {
            // The dose is mapped to the collider with the same value index; First throws when no
            // collider has it, and a negative duration is made positive.
            var liquidCollider = GetComponentInParent<Syringe>().syringeFillColliders.First(x => x.ValueIndex == argValue);
            
            yield return liquidWobbleController.ESetLiquidLevel(liquidCollider.LiquidValue, Mathf.Abs(argDuration));
        }
        
        public void SetStartValue(int argValue, float argDuration)
        {
            transform.DOKill();
            // Unlike SetFillValue, this moves the liquid object itself to height LiquidValue
            // instead of setting the liquid level.
            var liquidCollider = GetComponentInParent<Syringe>().syringeFillColliders.First(x => x.ValueIndex == argValue);
            
            transform.DOLocalMove(new Vector3(0, liquidCollider.LiquidValue, 0), argDuration);
        }

        private void SetLiquidMaterial(Material referenceMat)
        {
            var material = liquidWobbleController.Material;
            material.SetColor(LiquidKeys.PropTint, referenceMat.GetColor(LiquidKeys.PropTint));
            material.SetColor(LiquidKeys.PropTopColor, referenceMat.GetColor(LiquidKeys.PropTopColor));
            material.SetColor(LiquidKeys.PropFoamColor, referenceMat.GetColor(LiquidKeys.PropFoamColor));
            material.SetColor(LiquidKeys.PropRimColor, referenceMat.GetColor(LiquidKeys.PropRimColor));
        }

        public com.MiteZa.Misc.Pool<SyringeLiquid> Pool { get; set; }
        /// <summary>
        /// Returns this object to the pool stored in Pool, which must be set first.
        /// </summary>
        public void Release()
        {
            Pool.Release(this);
        }
    }
}
