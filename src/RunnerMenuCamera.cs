/*
 * Moves the menu camera by drag inside a bounding box picked by the current menu screen, and
 * animates it to and from other cameras' poses. Update turns a press held past StartDraggingDelay
 * into a drag that Elastic softens past the box edge. On release the tracked velocity feeds
 * Inertia, which runs one AxisInertia per axis to slow the camera and ease it back inside the box.
 * CloseUpTo and the MoveBack methods run Animate, whose Animating flag, with CloseUp, makes
 * CanInteract false so Update ignores input. lastPosition holds the latest clamped position for
 * MoveBack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RunnerMenuCamera : SingletonMonoBehaviour<RunnerMenuCamera>
{
    /// <summary>
    /// Offset past the box edge, in world units, at which Elastic stops passing on drag movement.
    /// </summary>
    public float MaxOffset = 5;
    public float BounceTime = .6f;
    public float AnimationTime = 1;
    /// <summary>
    /// Starting braking rate for AxisInertia in world units per second squared; it grows while the
    /// camera is outside the box.
    /// </summary>
    public float Deacceleration = 1000;
    public float StartDraggingDelay = .05f;
    /// <summary>
    /// Adventure box on the Levels screen, events box on any other screen.
    /// </summary>
    public Collider BoundingBoxNormal
    {
        get { return SingletonMonoBehaviour<RunnerMenu>.Instance.CurrentScreen == RunnerMenu.Screen.Levels ? BoundingBoxAdventure : BoundingBoxEvents; }
    }
    private VelocityTracker velocityTracker = new VelocityTracker();
    public Collider BoundingBoxAdventure;
    public Collider BoundingBoxEvents;
    public bool EnableDrag { get; set; }

    bool mouseDown = false;
    bool dragging = false;
    Vector3 startMouse, previousMouse;
    float startTime;
    Vector3 lastPosition;

    public Camera CompleteStatueCamera = null;

    public void Restart()
    {
        Animating = false;
        CloseUp = false;
    }

    protected override void Start()
    {
        EnableDrag = true;

        base.Start();

        // Recorded once so MoveBack and MoveBackTo(position, rotation) restore the starting field
        // of view after a close-up changes it.
        defaultFov = GetComponent<Camera>().GetComponent<CameraHorizontalFov>().HorizontalFieldOfView;
        lastPosition = transform.position;
    }

    public void CloseUpTo(Camera other, bool animate = true, float? animationTime = null)
    {
        CloseUp = true;

        // Stops any leftover glide so it does not keep moving the camera during the close-up.
        HaltCoroutine(inertiaCoroutine);

        if (animate)
        {
            if (animationTime == null) animationTime = AnimationTime;
            RunCoroutine(Animate(other.transform.position, other.transform.rotation, other.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView, animationTime.Value));
        }
        else
        {
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            GetComponent<Camera>().GetComponent<CameraHorizontalFov>().HorizontalFieldOfView = other.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView;
        }
    }

    public void MoveBack()
    {
        RunCoroutine(MoveBackCoroutine(lastPosition, startRotation, defaultFov));
    }
    public void MoveBackTo(Camera other, bool animated, float? animationTime = null)
    {
        // Recorded even when animated, so a later MoveBack returns to this camera's position.
        lastPosition = other.transform.position;
        if (animated)
        {
            RunCoroutine(MoveBackCoroutine(other.transform.position, other.transform.rotation, other.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView, animationTime));
        }
        else
        {
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            GetComponent<Camera>().GetComponent<CameraHorizontalFov>().HorizontalFieldOfView = other.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView;
        }
    }
    public void MoveBackTo(Vector3 position, Quaternion rotation)
    {
        RunCoroutine(MoveBackCoroutine(position, rotation, defaultFov));
    }

    private IEnumerator MoveBackCoroutine(Vector3 position, Quaternion rotation, float fov, float? animationTime = null)
    {
        CloseUp = false;
        yield return TickerWait.ForCoroutine(Animate(position, rotation, fov, animationTime.HasValue ? animationTime.Value : AnimationTime));
    }

    /// <summary>
    /// Dragging needs no close-up, no animation, drag enabled, no GUI on top, none of the listed
    /// views open, and no grab in progress unless it grabs a level button.
    /// </summary>
    public bool CanInteract => !CloseUp && !SingletonMonoBehaviour<RunnerMenu>.Instance.GuiOnTop && (!Gui2.HasInstance() || Gui2.Instance.OnlyTouchView == null) && !Animating && EnableDrag && (!Gui2.HasInstance() || !Gui2.Instance.SettingsView.OpenOrPressed) && (!Gui2.HasInstance() || !Gui2.Instance.OpenChestView.Visible) && (!Gui2.HasInstance() || !Gui2.Instance.CharacterUnlockView.Visible) && (!Gui2.HasInstance() || !Gui2.Instance.PowerupAdMessageView.Visible) && !(Gui2.HasInstance() && Gui2.Instance.IsGrabbingAny && !Gui2.Instance.IsGrabbingType<Gui2LevelButton>());

    void Update()
    {
        if (!CanInteract) return;

        if (!mouseDown && Input.GetMouseButton(0))
        {
            mouseDown = true;
            startMouse = previousMouse = Input.mousePosition;
            startTime = Time.time;

            velocityTracker.Reset();
            velocityTracker.AddPoint(Input.mousePosition, Time.time);
        }
        else if (mouseDown && !Input.GetMouseButton(0))
        {
            mouseDown = false;
            dragging = false;
            // Negated because the camera moves opposite to the pointer, and scaled from pixels per
            // second to world units per second.
            vel = -velocityTracker.ComputeCurrentVelocity() * ZScale;
            RunCoroutine(inertiaCoroutine = Inertia());
        }
        if (mouseDown)
        {
            var diff = startMouse - Input.mousePosition;
            // Integer division: on a 1080-pixel wide screen, moving more than 10 pixels from the
            // press point cancels GUI grab touches.
            if (diff.magnitude > Screen.width/100)
            {
                Gui2.Instance.CancelGrabTouches();
            }
            velocityTracker.AddPoint(Input.mousePosition, Time.time);
            // A brief press never starts a drag; once one starts, any running glide is halted so
            // only the pointer moves the camera.
            if (!dragging && Time.time - startTime > StartDraggingDelay)
            {
                HaltCoroutine(inertiaCoroutine);
                dragging = true;
            }

            if (dragging)
            {   
                transform.position = Elastic(transform.position, TargetPosition, (previousMouse - Input.mousePosition) * ZScale);
            }
        }

        previousMouse = Input.mousePosition;
        // TargetPosition is the current position clamped into the box, so this keeps the last
        // in-bounds spot for MoveBack.
        lastPosition = TargetPosition;
    }

    Vector3 vel;

    /// <summary>
    /// World width of the screen per pixel, sign included: if the screen spans x from -10 to 10
    /// over 1000 pixels this is -20/1000 = -0.02.
    /// </summary>
    float ZScale
    {
        get
        {
            var z = transform.position.z;
            return (GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, 0, z)).x - GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width, 0, z)).x) * 1 / Screen.width;
        }
    }

    public bool CloseUp = false;
    public bool Animating = false;
    private float defaultFov;

    IEnumerator Animate(Vector3 targetPosition, Quaternion targetRotation, float targetFov, float time)
    {
        Animating = true;

        var startPosition = transform.position;
        var startRotation = transform.rotation;
        var fovComponent = GetComponent<Camera>().GetComponent<CameraHorizontalFov>();
        var startFov = fovComponent.HorizontalFieldOfView;

        var startTime = GameTime.FixedTime;

        var slerpTargetRotation = targetRotation;
        // Slerp heads for a tiny non-zero rotation instead of an all-zero Euler target; the exact
        // target is written after the loop.
        if(slerpTargetRotation.eulerAngles == Vector3.zero)
        {
            slerpTargetRotation = Quaternion.Euler(0.01f, 0.01f, 0.01f );
        }
        while (GameTime.FixedTime - startTime < time)
        {
            var t = (GameTime.FixedTime - startTime) / time;
            t = Tween.CubicEaseInOut(t, 0, 1, 1);
            transform.position = Vector3.Lerp(startPosition, targetPosition, t);
            transform.rotation = Quaternion.Slerp(startRotation, slerpTargetRotation, t);
            fovComponent.HorizontalFieldOfView = Mathf.Lerp(startFov, targetFov, t);

            yield return TickerWait.ForUpdate(TickerPriority.First);
        }

        // Snaps to the exact targets because the loop stops before t reaches 1.
        transform.position = targetPosition;
        transform.rotation = targetRotation;
        fovComponent.HorizontalFieldOfView = targetFov;

        Animating = false;

        yield break;
    }

    /// <summary>
    /// Moving toward the target, or sitting on it, passes the full delta; moving away is scaled by
    /// a cosine ease of the offset.
    /// </summary>
    static float Elastic(float value, float target, float max, float diff)
    {
        if (value == target || Mathf.Sign(diff) != Mathf.Sign(value-target))
        {
            return value + diff;
        }
        else
        {
            var x = Mathf.Min(Mathf.Abs(value - target)/max, 1);
            // With max 5, an offset of 2.5 gives x 0.5 and y 0.5, halving the movement; offsets of
            // 5 or more give y 0, so the camera goes no further out.
            var y = Mathf.Max((Mathf.Cos(x * Mathf.PI) + 1) / 2,0);
            return value + diff * y;

        }
    }
    Vector3 Elastic(Vector3 value, Vector3 target, Vector3 diff)
    {
        // Only x and y are damped; z is kept unchanged.
        return new Vector3(Elastic(value.x, target.x, MaxOffset, diff.x), Elastic(value.y, target.y, MaxOffset, diff.y), value.z);
    }

    Vector3 TargetPosition
    {
        get
        {
            // Half the visible width and height at the camera's depth, from the viewport's
            // lower-left corner; the centre is clamped inside the box shrunk by these so the view
            // edges stay within it.
            var minCorner = GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, 0, transform.position.z));
            float w = Mathf.Abs(minCorner.x - transform.position.x);
            float h = Mathf.Abs(minCorner.y - transform.position.y);
            var box = BoundingBoxNormal ;
            return new Vector3(Mathf.Clamp(transform.position.x, box.bounds.min.x + w, box.bounds.max.x - w), Mathf.Clamp(transform.position.y, box.bounds.min.y + h, box.bounds.max.y - h), transform.position.z);
        }
    }

    IEnumerator inertiaCoroutine;

    IEnumerator Inertia()
    {
        // The accessor pairs let one AxisInertia routine serve both axes, writing into copies of
        // the Vector3.
        var xcoroutine = AxisInertia((v) => v.x, (v, x) => { v.x = x; return v; });
        var ycoroutine = AxisInertia((v) => v.y, (v, y) => { v.y = y; return v; });

        // Steps both axis routines by hand once per frame, dropping each when it finishes, and
        // ends only after both are done.
        bool xNext = true;
        bool yNext = true;
        while (true)
        {
            if (xNext) xNext = xcoroutine.MoveNext();
            if (yNext) yNext = ycoroutine.MoveNext();
            if (!xNext && !yNext) break;
            yield return TickerWait.ForUpdate(TickerPriority.First);
        }
    }

    IEnumerator AxisInertia(Func<Vector3, float> getAxis, Func<Vector3, float, Vector3> setAxis)
    {
        var sign = Mathf.Sign(getAxis(vel));
        //decelerate
        if (getAxis(transform.position) == getAxis(TargetPosition) || getAxis(vel)*sign > 0.01f)
        {
            // Braking opposes the velocity's sign and grows by 1.3 for each frame spent outside
            // the box, so a glide past the edge stops much sooner.
            var accel = -sign * Deacceleration;
            while (getAxis(vel)*sign > 0.01f)
            {
                if (getAxis(transform.position) != getAxis(TargetPosition))
                {
                    accel *= 1.3f;
                }

                if (getAxis(vel) * sign < 0)
                {
                    vel = setAxis(vel, 0);
                }
                transform.position = setAxis(transform.position, getAxis(transform.position) + getAxis(vel) * Time.fixedDeltaTime);
                vel = setAxis(vel, getAxis(vel) + accel * Time.fixedDeltaTime);

                yield return TickerWait.ForUpdate(TickerPriority.First);
            }
            vel = setAxis(vel, 0);
        }
        //bounce back
        if (getAxis(transform.position) != getAxis(TargetPosition))
        {
            vel = setAxis(vel, 0);
            // Start and end are captured once; the eased lerp covers the gap in BounceTime
            // seconds, then the final line snaps onto the current clamp.
            var startTime = Time.time;
            var startPos = getAxis(transform.position);
            var endPos = getAxis(TargetPosition);

            while (Time.time - startTime < BounceTime)
            {
                var t = Mathf.Min(1, (Time.time - startTime)/BounceTime);
                t = Tween.CubicEaseInOut(t, 0, 1, 1);
                transform.position = setAxis(transform.position, Mathf.Lerp(startPos, endPos, t));
                yield return TickerWait.ForUpdate(TickerPriority.First);
            }
            transform.position = setAxis(transform.position, getAxis(TargetPosition));
        }
    }

    public void EnableCompleteStatueCamera()
    {
		CompleteStatueCamera.gameObject.SetActive(true);
        // Bit for the Statues layer; layer 9 would give 512. Clearing it stops this camera
        // rendering statues while the statue camera is active, and DisableCompleteStatueCamera
        // sets it again.
        int mask = 1 << LayerMask.NameToLayer("Statues");


        Camera camera = GetComponent<Camera>();
        camera.cullingMask = camera.cullingMask & ~mask;
    }

    public void DisableCompleteStatueCamera()
    {
		CompleteStatueCamera.gameObject.SetActive(false);
        int mask = 1 << LayerMask.NameToLayer("Statues");

        Camera camera = GetComponent<Camera>();
        camera.cullingMask = camera.cullingMask | mask;
    }
}
