/*
 * Drives a liquid shader. Fill level runs from 0 to 1, is tweened with DOTween, and is remapped
 * into the material's fill vector. Each level change inside the animatable band starts or
 * strengthens one decaying, sine-modulated wobble on two axes, while a change outside the band
 * cancels the wobble. Emission follows the lighting event bus. All level tweens use tweenerSync as
 * their target, so a new request kills the previous one.
 */
using System;
using System.Collections;
using MiteZa.Extensions;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.Lighting;
using UnityEngine;

public class LiquidWobbleController : MonoBehaviour
{
    /// <summary>
    /// The level change that gives full wobble power; with 0.3, a change of 0.15 gives power 0.5.
    /// </summary>
    [SerializeField] private float levelDeltaForMaxPower = 0.3f;
    [SerializeField] private float maxWobble;
    [SerializeField] private float wobbleSpeedMove;
    [SerializeField] private float recoveryRate;
    [SerializeField] private float thickness;
    /// <summary>
    /// The wobble coroutine ends once neither axis exceeds this magnitude.
    /// </summary>
    [SerializeField] private float wobbleCutoff = 0.001f;
    /// <summary>
    /// Target levels outside this band still tween, but without wobble, and they cancel any running
    /// wobble.
    /// </summary>
    [SerializeField] private float minAnimatableFluidLevel = 0.03f;
    [SerializeField] private float maxAnimatableFluidLevel = 0.97f;
    [SerializeField] private MeshRenderer liquidRenderer;

    [Header("Power control")]
    [SerializeField] private Vector2 minWobbleDelta;
    [SerializeField] private Vector2 maxWobbleDelta;

    [Header("Material value matching")]
    [SerializeField] private float fillEmptyValue;
    [SerializeField] private float fillFullValue;

    public Material Material => material;

    private static readonly int prop_fill = Shader.PropertyToID("_FillAmount");
    private static readonly int prop_wobbleX = Shader.PropertyToID("_WobbleX");
    private static readonly int prop_wobbleZ = Shader.PropertyToID("_WobbleZ");
    private static readonly int prop_emissionPower = Shader.PropertyToID("_EmissionPower");

    private Material material;

    /// <summary>
    /// A plain object used only as the DOTween target id, so Kill cancels just this controller's
    /// level tweens.
    /// </summary>
    private object tweenerSync;
    private Vector2 wobbleDelta;
    private float currentFill;
    private Coroutine wobbleDampRoutine;

    private float maxEmissionPower;

    private void Awake()
    {
        this.tweenerSync = new object();
        // An instance material, so each liquid fills and wobbles independently of others using the
        // same shared material.
        this.liquidRenderer.material = this.material = new Material(this.liquidRenderer.sharedMaterial);

        // Without the event module Awake stops here, so the emission is never cached and
        // currentFill stays 0.
        if (!GameModulesHandler.GameModules.TryGetModule(out TrustYourDoctor.Runtime.EventsBus.EventGameModule events))
        {
            Debug.LogError("Where is Event module?)");
            return;
        }

        events.LightingEventBus.OnLightSwitch += this.OnLightSwitch;

        // The material's authored emission is cached as the lit value before OnLightSwitch may set
        // it to zero.
        this.maxEmissionPower = this.material.GetFloat(prop_emissionPower);

        // A missing lighting module counts as lights off.
        bool isOn = GameModulesHandler.GameModules.TryGetModule(out LightingGameModule lights) && lights.GetCommunalState;
        this.OnLightSwitch(isOn);
        
        // Reads the fill back from the vector's y component and maps it into 0..1, so the first
        // request tweens from the authored level.
        float currentFillRemapped = this.material.GetVector(prop_fill).y.Remap(this.fillEmptyValue, this.fillFullValue, 0, 1);
        this.currentFill = currentFillRemapped;
    }

    private void OnDisable()
    {
        // Only the wobble is reset here; a running fill tween is not killed.
        this.StopWobble();
    }

    private void OnDestroy()
    {
        if (GameModulesHandler.GameModules.TryGetModule(out TrustYourDoctor.Runtime.EventsBus.EventGameModule events))
        {
            events.LightingEventBus.OnLightSwitch -= this.OnLightSwitch;
        }
    }

    private void OnLightSwitch(bool argIsOn)
    {
        this.material.SetFloat(prop_emissionPower, argIsOn ? this.maxEmissionPower : 0);
    }

    public void SetLiquidLevel(float argLevel01, float argDuration)
    {
        // An exact float comparison, so even a tiny change starts a tween and may add wobble.
        if (argLevel01 == this.currentFill)
        {
            return;
        }
        
        if (argLevel01.InsideBounds(this.minAnimatableFluidLevel, this.maxAnimatableFluidLevel))
        {
            // Only one wobble coroutine runs at a time; a change made while it runs adds power to
            // the existing one instead.
            if (this.wobbleDampRoutine == null)
            {
                this.wobbleDampRoutine = this.StartCoroutine(this.E_DoWobble(this.currentFill, argLevel01));
            }
            else
            {
                this.AddWobblePower(this.currentFill, argLevel01);
            }
        }
        else
        {
            this.StopWobble();
        }
        
        // Killing the previous tween means only one tween writes currentFill, and the new tween
        // starts from wherever the old one stopped.
        DOTween.Kill(this.tweenerSync);
        DOTween.To(() => this.currentFill, this.SetLevelImmediate, argLevel01, argDuration).SetTarget(this.tweenerSync);
    }
    
    public IEnumerator ESetLiquidLevel(float argTargetLevel, float argDuration)
    {
        // Changes under 0.05 are ignored entirely, unlike SetLiquidLevel, which skips only an
        // exact match.
        if (Math.Abs(argTargetLevel - this.currentFill) < 0.05f)
        {
            yield break;
        }
        
        if (argTargetLevel.InsideBounds(this.minAnimatableFluidLevel, this.maxAnimatableFluidLevel))
        {
            if (this.wobbleDampRoutine == null)
            {
                this.wobbleDampRoutine = this.StartCoroutine(this.E_DoWobble(this.currentFill, argTargetLevel));
            }
            else
            {
                this.AddWobblePower(this.currentFill, argTargetLevel);
            }
        }
        else
        {
            this.StopWobble();
        }
        
        DOTween.Kill(this.tweenerSync);
        var seq = DOTween.Sequence();
        seq.Append(DOTween.To(() => this.currentFill, this.SetLevelImmediate, argTargetLevel, argDuration).SetTarget(this.tweenerSync));
        // The sequence shares the target, so a later request's Kill also stops it.
        seq.SetTarget(this.tweenerSync);
        yield return seq.WaitForCompletion();
    }
    
    private IEnumerator E_DoWobble(float fromLevel, float toLevel)
    {
        // The first kick is applied at once; the decay loop starts on the next frame.
        this.AddWobblePower(fromLevel, toLevel);
        yield return null;
        
        // Angular frequency with wobbleSpeedMove in cycles per second; for example, 2 gives 4π
        // radians per second.
        float pulse = Mathf.PI * 2 * this.wobbleSpeedMove;

        float time = Time.time;
        float sineWave = 0f;
        while (Mathf.Abs(this.wobbleDelta.x) > this.wobbleCutoff || Mathf.Abs(this.wobbleDelta.y) > this.wobbleCutoff)
        {
            float dt = Time.deltaTime;
            float recovery = dt * this.recoveryRate;
            time += dt;

            // A frame-rate dependent exponential decay: each frame keeps 1 − dt·recoveryRate of
            // the delta, so dt 0.02 with rate 5 keeps 90%. Lerp clamps t, so a step at or above 1
            // zeroes the delta at once.
            this.wobbleDelta.x = Mathf.Lerp(this.wobbleDelta.x, 0, recovery);
            this.wobbleDelta.y = Mathf.Lerp(this.wobbleDelta.y, 0, recovery);

            // The sine is smoothed toward the ideal wave at rate thickness, which softens its
            // start from 0 and rounds its peaks.
            sineWave = Mathf.Lerp(sineWave, Mathf.Sin(pulse * time), dt * this.thickness);
            
            // The decaying amplitude times the oscillation gives each axis's shader value for this
            // frame.
            this.SetWobble(this.wobbleDelta * sineWave);
            
            yield return null;
        }
        
        // On exit the shader wobble is zeroed and the handle cleared, so the next level change
        // starts a new coroutine.
        this.wobbleDelta = Vector2.zero;
        this.SetWobble(this.wobbleDelta);
        this.wobbleDampRoutine = null;
    }

    private void StopWobble()
    {
        if (this.wobbleDampRoutine == null)
        {
            return;
        }
        
        this.StopCoroutine(this.wobbleDampRoutine);

        this.wobbleDelta = Vector2.zero;
        this.SetWobble(this.wobbleDelta);
        this.wobbleDampRoutine = null;
    }
    
    private void AddWobblePower(float fromLevel, float toLevel)
    {
        int GetSign(float value)
        {
            int sign = Math.Sign(value);
            // An axis with no current wobble gets a random direction; otherwise the new power
            // pushes the same way and grows the amplitude.
            sign = sign == 0 ? UnityEngine.Random.Range(0, 2) * 2 - 1 : sign; // 1 or -1
            
            return sign;
        }
        
        // The global random state is saved here and restored at the end, so reseeding does not
        // disturb other users of UnityEngine.Random.
        var randomState = UnityEngine.Random.state;
        // The seed is whole seconds of unscaled time, so calls within the same second draw the
        // same values.
        UnityEngine.Random.InitState((int) Time.unscaledTime);
        
        // For example, moving from 0.2 to 0.5 with levelDeltaForMaxPower 0.3 gives power 1, and
        // moving to 0.35 gives 0.5.
        var wobblePower = Mathf.Clamp01(Mathf.Abs(fromLevel - toLevel) / this.levelDeltaForMaxPower);
        
        // Power is jittered by ±0.05 and clamped to 0..1; LerpUnclamped then maps it between the
        // min and max delta.
        float RandomPower() => UnityEngine.Random.Range(Mathf.Clamp01(wobblePower - 0.05f), Mathf.Clamp01(wobblePower + 0.05f));
        
        this.wobbleDelta.x +=  GetSign(this.wobbleDelta.x) *  Mathf.LerpUnclamped(this.minWobbleDelta.x, this.maxWobbleDelta.x, RandomPower());
        this.wobbleDelta.y +=  GetSign(this.wobbleDelta.y) *  Mathf.LerpUnclamped(this.minWobbleDelta.y, this.maxWobbleDelta.y, RandomPower());
        
        // Repeated kicks add up, but never beyond ±maxWobble on either axis.
        this.wobbleDelta.x = Mathf.Clamp(this.wobbleDelta.x, -this.maxWobble, this.maxWobble);
        this.wobbleDelta.y = Mathf.Clamp(this.wobbleDelta.y, -this.maxWobble, this.maxWobble);

        UnityEngine.Random.state = randomState;
    }

    public void SetLevelImmediate(float argLevel01)
    {
        this.SetFill(argLevel01);
        // The tween getter reads currentFill, so it is updated on each step and later requests
        // start from the displayed level.
        this.currentFill = argLevel01;
    }

    private void SetFill(float fill01)
    {
        var remapped = fill01.Remap(0, 1, this.fillEmptyValue, this.fillFullValue);
        // The fill is stored in the y of a vector property, matching the read in Awake.
        this.material.SetVector(prop_fill, new Vector3(0, remapped, 0));
    }

    private void SetWobble(Vector2 argWobble)
    {
        this.material.SetFloat(prop_wobbleX, argWobble.x);
        this.material.SetFloat(prop_wobbleZ, argWobble.y);
    }
}
