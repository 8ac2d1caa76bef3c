using UnityEngine;

/// <summary>
/// We will be saving all the data for each Splatter test in Splatter Datas.
/// </summary>
public class SplatterData : ScriptableObject
{
    /// <summary>
    /// This is a data-only asset. Each Min/Max pair is only a pair of bounds, and nothing here
    /// checks that Min is not greater than Max.
    /// </summary>
    [Header("Splatter Prefab (make sure it's using Splatter Material):")]
    public GameObject SplatterPrefab;
    //In case we want to have multiple splatters on the same data, we can add a list of sprites to choose from
    [Header("Different sprites to add variety to the Splatters")]
    public Sprite[] SplatterSprites;

    [Header("How many Splatters do we leave each time")]
    public int NumberOfSplattersPerEmission;
    //Now for the emitting settings
    [Header("Scale, will be randomized between these two values:")]
    public float MinScale;
    public float MaxScale;

    [Header("Z-Rotation, will be randomized between these two values:")]
    public float MinAngle;
    public float MaxAngle;

    [Header("Color, Intensitity will be randomized between these two values:")]
    public float MinIntensity;
    public float MaxIntensity;

    /// <summary>
    /// Range limits only the inspector slider. Values assigned from script are not clamped.
    /// </summary>
    [Header("Alpha, will be randomized between these two values (Min is 0, Max is 1):")]
    [Range(0, 1)]
    public float MinAlpha;
    [Range(0, 1)]
    public float MaxAlpha;

    [Header("Fade In Settings:")]
    public bool FadesIn;
    [Tooltip("How long does it take until the system reaches the Final Scale?")]
    public float FadeInDuration;
    /// <summary>
    /// This value is a fraction of the final scale, from 0 to 1.
    /// </summary>
    [Tooltip("Fade in starts from Scale 0, or grows from other initial scale?")]
    [Range(0, 1)]
    public float FadeInStartingScale;

    [Header("Fade Out Settings:")]
    public bool FadesOut;
    [Tooltip("Time until Fade out starts")]
    public float SecondsUntilFadeOutStarts;
    [Tooltip("Once FadeOut starts, how long until the Splatter dissappears")]
    public float FadeOutDuration;

    //==================================== JOINING =========================================

    [Header("RandomRange Settings:")]
    public float RandomPosRange;

    //==================================== OPTIONS =========================================
    [Header("Splatter Color Settings:")]
    public Color SplatterColor;
}
