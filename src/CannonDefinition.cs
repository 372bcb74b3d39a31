/*
 * Serializable per-slot settings for a cannon sequence; the conveyors cycle through an array of
 * these, reading the start times and per-period increments.
 */
using UnityEngine;

[System.Serializable]
public class CannonDefinition {
    public float InertiaWeight = 0;
    public float RotationStartTime = 0;
    public float RotationStartTimeIncrement = 0;
    public float TranslationStartTimeIncrement = 0;
    public float TranslationStartTime = 0;
    public float FireSpeed = 0;
    public GameObjectTranslation Translation = new GameObjectTranslation();
    public CannonRotation Rotation = new CannonRotation();
    public bool Control = false;
}
