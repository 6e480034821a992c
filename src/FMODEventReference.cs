/*
 * Asset that keeps the project's FMOD event references in one place. Inspector headers group them
 * into sound effects, music, ambience, endless-mode, clock and light sounds. Other code reads the
 * public fields to choose which event to play; the asset itself has no behaviour.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// fileName sets the default name of assets created from this menu entry.
/// </summary>
[CreateAssetMenu(fileName = "New Sound Database", menuName = "TrustYourDoctor/Sound Database")]
public class FMODEventReference : ScriptableObject
{
    #region Audio Events

    [SerializeField]
    public EventReference doorKnock;
    [SerializeField]
    public EventReference doorOpen;
    [SerializeField]
    public EventReference doorClose;
    [SerializeField]
    public EventReference footstep;
    [SerializeField]
    public EventReference laudanumDrink;
    [SerializeField]
    public EventReference laudanumBreak;
    [SerializeField]
    public EventReference laudanumPlacing;
    [SerializeField]
    public EventReference laudanumHover;
    [SerializeField]
    public EventReference medicineHoverGlass;
    [SerializeField]
    public EventReference medicineHoverMetal;
    [SerializeField]
    public EventReference pageTurn;
    [SerializeField]
    public EventReference penWriting;
    [SerializeField]
    public EventReference totemPlacing;
    [SerializeField]
    public EventReference pin;
    [SerializeField]
    public EventReference unpin;
    [SerializeField]
    public EventReference UIClick;
    [SerializeField]
    public EventReference UIHover;
    [SerializeField]
    public EventReference useButtonSound;
    /// <summary>
    /// FormerlySerializedAs loads values saved under the field name music into this field, so
    /// existing assets keep their assigned event.
    /// </summary>
    [Header("Music")]
    [FormerlySerializedAs("music")]
    [SerializeField]
    public EventReference mainMenuMusic;
    [SerializeField]
    public EventReference introMusic;
    [Header("Ambience music")]
    [SerializeField]
    public EventReference ambienceMusic;
    [SerializeField]
    public EventReference infinityModeAmbienceMusic;
    [SerializeField]
    public EventReference timeRushModeAmbienceMusic;
    [Space]
    [SerializeField]
    public EventReference needleFill;
    [SerializeField]
    public EventReference needleEmpty;
    [SerializeField]
    public EventReference dayAmbiance;
    [SerializeField]
    public EventReference nightAmbiance;
    [SerializeField]
    public EventReference tachometerHandleMove;
    [SerializeField]
    public EventReference tachometerFireFlicker;
    [SerializeField]
    public EventReference spiderScreech;
    [SerializeField]
    public EventReference cockroachScreech;
    [SerializeField]
    public EventReference bottleOpen;
    [SerializeField]
    public EventReference glitchStart;
    [SerializeField]
    public EventReference glitchEnd;
    [SerializeField]
    public EventReference medicineThrow;
    [SerializeField]
    public EventReference medicineSplash;
    [SerializeField]
    public EventReference honorCircle;
    [SerializeField]
    public EventReference manipulatorBlock;
    [SerializeField]
    public EventReference chalk;
    [SerializeField]
    public EventReference pencilCheck;
    [SerializeField]
    public EventReference manHurt;
    [SerializeField]
    public EventReference womanHurt;
    [SerializeField]
    public EventReference fishmanHurt;
    [SerializeField]
    public EventReference ghost;
    [SerializeField]
    public EventReference fall;
    [SerializeField]
    public EventReference coin;
    [SerializeField]
    public EventReference coinJarRattle;
    [SerializeField]
    public EventReference fullyHealed;
    [SerializeField]
    public EventReference insufficientMoney;
    /// <summary>
    /// Unity serializes public fields with or without SerializeField, so the fields without it from
    /// here on behave the same as those above.
    /// </summary>
    public EventReference vileThemeMusic;
    public EventReference laudanumSpiralSound;

    /// <summary>
    /// Headers only group fields in the inspector and do not change how they are serialized.
    /// </summary>
    [Header("Endless")]
    public EventReference endlessGameOver;
    public EventReference endlessXpIncrease;

    [Header("Clock Sounds")]
    public List<EventReference> clockTick;
    public EventReference timeRushClockTick;
    public EventReference timeRushClockRing;
    
    [Header("Light")]
    public EventReference candleLight;
    public EventReference candleBlow;
    public EventReference lightsOut;
    #endregion
}
