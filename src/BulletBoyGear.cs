/*
 * Keeps a copy's helmets and laser matching the gear of BulletBoy.Instance. Start hides the drill
 * and bounce helmets and the laser. Each Update then copies the active flag of every source object
 * onto its counterpart. Nothing is copied while the main character is dying or falling, so the
 * copy keeps its last look.
 */
using UnityEngine;

public class BulletBoyGear : MonoBehaviour
{
	public GameObject Helmet;
	public GameObject[] DrillHelmet;
	public GameObject[] BounceHelmet;
	public GameObject BallisticsLaser;

    private void Start()
    {
        for (int i = 0; i < this.DrillHelmet.Length; ++i)
        {
            this.DrillHelmet[i].SetActive(false);
        }

        for (int i = 0; i < this.BounceHelmet.Length; ++i)
        {
            this.BounceHelmet[i].SetActive(false);
        }

        this.BallisticsLaser.SetActive(false);
    }

    private void Update()
    {
        // Nothing is copied when this gear belongs to the main BulletBoy object itself, or when
        // that object has no Gear.
        if (BulletBoy.Instance != null &&
            BulletBoy.Instance.gameObject != this.gameObject &&
            BulletBoy.Instance.Gear != null &&
            BulletBoy.Instance.State != CannoneerState.Dying &&
            BulletBoy.Instance.State != CannoneerState.Falling)
        {
            this.Sync(BulletBoy.Instance.Gear.Helmet, this.Helmet);
            this.Sync(BulletBoy.Instance.Gear.DrillHelmet, this.DrillHelmet);
            this.Sync(BulletBoy.Instance.Gear.BounceHelmet, this.BounceHelmet);
            this.Sync(BulletBoy.Instance.Gear.BallisticsLaser, this.BallisticsLaser);
        }
    }

    private void Sync(GameObject source, GameObject target)
    {
        // SetActive is called only when the flag differs, so unchanged objects are left alone each
        // frame.
        if (source.activeSelf != target.activeSelf)
        {
            target.SetActive(source.activeSelf);
        }
    }

    private void Sync(GameObject[] source, GameObject[] target)
    {
        // Arrays of different length are not synced at all; only a warning is logged, and it
        // repeats every frame.
        if (source.Length != target.Length) {
            Debug.LogWarning("BulletBoyGear with different helmet count than BulletBoy", this.gameObject);
            return;
        }

        for (int i = 0; i < source.Length; ++i)
        {
            Sync(source[i], target[i]);
        }
    }
}
