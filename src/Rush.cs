/*
 * A collectible that blinks on a timed cycle until grabbed, then shows a crash effect and plays
 * one note of a melody. In play mode, Awake registers the instance with RushManager, and Start
 * finds the Idle and Crash children and subscribes Tick. Tick toggles the object by GameTime. Grab
 * marks it collected, notifies the manager and picks a note from an index shared by all instances.
 * That index restarts when grabs are more than MelodyTimeOut apart.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// In edit mode the isPlaying checks keep registration, child lookup and ticking off.
/// </summary>
[ExecuteInEditMode]
public class Rush : BaseMonoBehaviour
{
    public bool Grabbed { get; private set; }

    private GameObject idleRush;
    private GameObject crashSphere;

    private static int nextNote = 0;

    public AudioClip[] Melody;
    public float InvisibleTime = 0f;
    public float VisibleTime = 1f;
    public float VisibleStartTime = 0f;

    public float MelodyTimeOut = 1f;

    private static float lastTime;

    protected override void Awake()
    {
        base.Awake();
        if (Application.isPlaying)
            RushManager.Instance.RegisterRush(this);
    }

    protected override void Start()
    {
        base.Start();

        if (Application.isPlaying)
        {
            idleRush = this.FindChild("Idle").gameObject;
            crashSphere = this.FindChild("Crash").gameObject;
            
            if(idleRush)
                idleRush.SetActive(!Grabbed);

            LocalTickerAdd(TickerPriority.Cannon, Tick);
            gameObject.GetComponent<Collider>().isTrigger = true;
        }
    }

    private void Tick()
    {
        if (Grabbed)
            return;

        float cycle = InvisibleTime + VisibleTime;
        // Adding 20 cycles keeps the time positive before VisibleStartTime, since C# % keeps the
        // sign. With 1 s hidden and 1 s visible, time 3.5 gives 43.5 % 2 = 1.5, so the object is
        // visible.
        float time = GameTime.FixedTime - VisibleStartTime + 20 * cycle;

        if ((time % cycle) < InvisibleTime)
            gameObject.SetActive(false);
        else
            gameObject.SetActive(true);
    }

    public void Ungrab()
    {
        if (!Grabbed)
            return;

        Grabbed = false;
        gameObject.GetComponent<Collider>().enabled = true;

        if (idleRush)
            idleRush.SetActive(true);
        if (crashSphere)
            crashSphere.SetActive(false);
    }

    public void GrabWithoutAnimation()
    {
        if (Grabbed)
            return;

        Grabbed = true;
        gameObject.GetComponent<Collider>().enabled = false;
        // Forced active so a grab during the hidden phase still shows.
        gameObject.SetActive(true);

        if (idleRush)
            idleRush.SetActive(false);
        if (crashSphere)
            crashSphere.SetActive(false);
    }

    public void Grab()
    {
        if (Grabbed)
            return;

        GrabWithoutAnimation();
        crashSphere.SetActive(true);

        RushManager.Instance.RushCollected(this);

        crashSphere.GetComponent<TextureAnimation>().Play();

        float now = GameTime.FixedTime;
        // With a timeout of 1, grabs at 5.0 and 5.6 continue the melody; a grab at 7.0 restarts
        // it.
        if (now - lastTime > MelodyTimeOut)
        {
            nextNote = 0;
        }
        lastTime = now;

        if (Melody.Length > 0 && GetComponent<AudioSource>() != null)
        {
            // The shared index may come from a longer melody, so it is capped to this one's last note.
            GetComponent<AudioSource>().clip = Melody[Math.Min(nextNote, Melody.Length - 1)];
            GetComponent<AudioSource>().Play();
            // The index stops at the last note, so further quick grabs repeat it.
            nextNote = Math.Min(nextNote + 1, Melody.Length - 1);
        }
    }
}
