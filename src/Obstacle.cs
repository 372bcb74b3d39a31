/*
 * Registers each obstacle in a static map from game object to component when it starts, so
 * IsObstacle and GetObstacle can resolve objects to obstacles, and removes the entry when the
 * obstacle is destroyed. HitSomething raises OnHitSomething and, if a ragdoll prefab is set, hides
 * RagdollBase and spawns the ragdoll in its place; RagdollMode is true while that ragdoll exists.
 * Reset runs on checkpoint reset and on its Section's reset, destroying the ragdoll and showing
 * the base again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Obstacle : BaseMonoBehaviour {

    public GameObject RagdollPrefab;
    public Transform RagdollReference;
    public GameObject RagdollBase;
    public ObstacleType Type;

    GameObject ragdoll;

    public bool RagdollMode { get { return ragdoll != null; } }

    public bool DisableKill;

    public bool NeverReturnBounce;

    public string HitAudio;

    public event Action OnHitSomething;

    private static Dictionary<GameObject, Obstacle> All = new Dictionary<GameObject, Obstacle>();

    protected override void Start() {
        base.Start();

        if ( GetComponent<Collider>() != null ) {
            // Forces a solid collider, whatever the object was set up with.
            GetComponent<Collider>().isTrigger = false;
        }

        All[gameObject] = this;

        // Without explicit settings, the obstacle itself is hidden and its own transform gives the
        // ragdoll's pose.
        if ( RagdollBase == null ) {
            RagdollBase = this.gameObject;
        }
        if ( RagdollReference == null ) {
            RagdollReference = transform;
        }

        if ( Section != null ) {
            Section.OnReset += Reset;
        }

        gameObject.layer = LayerMask.NameToLayer( "Obstacles" );
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        All.Remove( gameObject );
        if ( ragdoll ) {
            Destroy( ragdoll );
        }
    }

    public override void CheckpointReset() {
        base.CheckpointReset();
        Reset();
    }

    void Reset() {
        if ( ragdoll ) {
            Destroy( ragdoll );
            RagdollBase.SetActive( true );
        }
    }

    public static bool IsObstacle( GameObject gameObject ) {
        return All.ContainsKey( gameObject );
    }

    public static Obstacle GetObstacle( GameObject gameObject ) {
        Obstacle o;
        if ( All.TryGetValue( gameObject, out o ) ) {
            return o;
        }

        return null;
    }

    public void HitSomething() {
        if ( OnHitSomething != null ) {
            OnHitSomething();
        }

        if ( RagdollPrefab == null ) {
            return;
        }

        RagdollBase.SetActive( false );
        ragdoll = (GameObject)GameObject.Instantiate( RagdollPrefab );
        ragdoll.transform.position = RagdollReference.position;
        ragdoll.transform.rotation = RagdollReference.rotation;
        foreach ( var rigidBody in ragdoll.GetComponentsInChildren<Rigidbody>() ) {
            // Each ragdoll body starts at half of BulletBoy's velocity plus a random offset of
            // length 0.25, so a speed of (10, 0, 0) gives about (5, 0, 0).
            rigidBody.velocity = BulletBoy.Speed / 2 + UnityEngine.Random.onUnitSphere / 4;
        }

        if ( Type == ObstacleType.Bird && Achievements.AchievementManager.HasInstance() ) {
            Achievements.AchievementManager.Instance.KillBird();
        }

        if ( Type == ObstacleType.Bat && Achievements.AchievementManager.HasInstance() ) {
            Achievements.AchievementManager.Instance.KillBat();
        }
    }
}
