/*
 * Holds one character's assets for other code to read: audio clips, spin speed, prefabs, end-level
 * camera, gear and mesh. Cannoneer.HitSomething plays AuchClip through BulletBoy.Character.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
	public MainAudioClips CheerClip;
	public MainAudioClips FallClip;
	public MainAudioClips AuchClip;
	public MainAudioClips LongCheerClip;

	public float RotationSpeed = 20;

	public GameObject RagdollPrefab;

    public GameObject StartAnimationPrefab;

    public GameObject CharacterSelectionPrefab;

	public Camera EndLevelCamera;

	public BulletBoyGear Gear;
    public GameObject Mesh;

    public bool ReloadOnReset;

	public bool Purchasable;

	[HideInInspector]
	public string Id;
}
