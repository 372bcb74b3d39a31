/*
 * Lets the player drag a camera along a Bezier path, with its position kept as an offset from 0 to
 * 1 along the path. Bounds are found by binary search so that the view's left edge sits at StartX
 * and its right edge at EndX, and they are found again when the screen size changes. Mouse or
 * first-touch drags move the offset, with elastic resistance past the bounds; on release the
 * camera either tweens back into range or coasts and slows. MoveTo eases toward a clamped offset
 * unless a drag is in progress.
 */
using UnityEngine;
using System.Collections;

public class ScrollCameraPath : MonoBehaviour {

	public float StartX = -27;

	public float EndX = 8;

	public float MaxPositionOffset = 0.1f;

	public float AnimationTime = 0.3f;

	public float Scale = 0.5f;

	public float Deacceleration = 2;

	/// <summary>
	/// NaN means no drag point has been seen yet, so a move arriving before any DragStart neither
	/// shifts the offset nor counts as dragging.
	/// </summary>
	private Vector2 dragPrevious = new Vector2(float.NaN, float.NaN);

	private float startOffset;

	private float endOffset;

	private float offset;

	private Vector2 vel;

	private VelocityTracker velocityTracker = new VelocityTracker();

	private bool touchAvailable;

	private bool dragging;

	private CameraPathBezierAnimator cameraPath;

	private int width;

	private int height;

    void Start() {
		Camera.main.transparencySortMode = TransparencySortMode.Orthographic;
		cameraPath = GetComponent<CameraPathBezierAnimator>();

        GameTime.Resume();

        UpdateOffsetBoundaries();
        offset = startOffset;
        this.Seek(offset);
    }

	public float OffsetForX(float x){
		// Finds the offset that puts x at the horizontal screen centre, then seeks the camera back
		// to the current offset, so the view does not move.
		var offset = FindOffset(0, 1, camera => {
			var viewportToWorldPoint = camera.ViewportToWorldPoint(new Vector3(0.5f, 0, Mathf.Abs(camera.transform.position.z)));
			return x.CompareTo(viewportToWorldPoint.x);
		});
		cameraPath.Seek(this.offset);
		return offset;
	}

    private void UpdateOffsetBoundaries() {
		// The bounds depend on the view's shape, so the searches run only when the screen size
		// differs from the last one seen.
		if (width == Screen.width && height == Screen.height) {
			return;
		}

		width = Screen.width;
		height = Screen.height;

        startOffset = FindOffset(0, 1, camera => {
			var viewportToWorldPoint = camera.ViewportToWorldPoint(new Vector3(0, 0, Mathf.Abs(camera.transform.position.z)));
			return StartX.CompareTo(viewportToWorldPoint.x);
        });

        endOffset = FindOffset(0, 1, camera => {
			var viewportToWorldPoint = camera.ViewportToWorldPoint(new Vector3(1, 0, Mathf.Abs(camera.transform.position.z)));
			return EndX.CompareTo(viewportToWorldPoint.x);
        });
		// FindOffset moves the camera while it searches, so it is put back at the current offset.
		cameraPath.Seek(offset);
    }

    private IEnumerator MoveToCoroutine(float toOffset) {
        var duration = 0.3f;
        var velocity = 0.0f;
        toOffset = Mathf.Clamp(toOffset, startOffset, endOffset);
        while (!Mathf.Approximately(offset, toOffset)) {
            offset = Mathf.SmoothDamp(offset, toOffset, ref velocity, duration);
            Seek(offset);
            yield return new WaitForEndOfFrame();
        }
    }

	public void MoveTo(float offset){
		if (dragging){
			return;
		}
        StopAllCoroutines();
        StartCoroutine(MoveToCoroutine(offset));
    }

    /// <summary>
    /// Halves [start, end] on each call, seeking the camera to the midpoint: a positive compare
    /// continues in the upper half, a negative one in the lower half, and zero or a depth past 30
    /// ends the search. This relies on the compared world x growing with offset.
    /// </summary>
    private float FindOffset(float start, float end, System.Func<Camera, int> compare, int depth = 0) {
        var mid = (start + end) / 2;
        if (depth > 30) {
            return mid;
        }

        cameraPath.Seek(mid);
        switch (compare(cameraPath.animationTarget.GetComponent<Camera>())) {
            case 1:
                return FindOffset(mid, end, compare, depth + 1);
            case -1:
                return FindOffset(start, mid, compare, depth + 1);
            default:
                return mid;
        }
    }

	void Update () {
		if (!touchAvailable){
			if (Input.GetMouseButtonDown(0)){
				DragStart(ScreenScale(Input.mousePosition));
			}
			else if (Input.GetMouseButtonUp(0)){
				DragEnd(ScreenScale(Input.mousePosition));
			}
			else if (Input.GetMouseButton(0)){
				DragMove(ScreenScale(Input.mousePosition));
			}
		}

		if (Input.touchCount>0){
			// Once any touch is seen, mouse input is no longer read, and only the first touch
			// drives dragging.
			touchAvailable = true;
			var touch = Input.touches[0];
			if (touch.phase == TouchPhase.Began){
				DragStart(ScreenScale(touch.position));
			}
			else if (touch.phase == TouchPhase.Ended){
				DragEnd(ScreenScale(touch.position));
			}
			else{
				DragMove(ScreenScale(touch.position));
			}
		}

        UpdateOffsetBoundaries();
    }

	/// <summary>
	/// Converts pixels to screen fractions, so 540 on a 1080-wide screen becomes 0.5.
	/// </summary>
	Vector2 ScreenScale(Vector2 point) {
		point.x /= Screen.width;
		point.y /= Screen.height;
		return point;
	}

	void DragStart(Vector2 point){
		velocityTracker.Reset();
		velocityTracker.AddPoint(point, Time.time);
		dragPrevious = point;
		vel = Vector2.zero;
		StopAllCoroutines();
	}
	
	void DragMove(Vector2 point){
		velocityTracker.AddPoint(point, Time.time);
		if (!float.IsNaN(dragPrevious.x)){
			// Dragging left by a fifth of the screen with Scale 0.5 raises the offset by 0.1.
			var diff = (dragPrevious.x - point.x) * Scale;
			offset = elastic(offset, TargetOffset(), MaxPositionOffset, diff);
		}

		// Only a step longer than 0.01 marks a real drag; DragEnd needs this flag to start
		// inertia, and MoveTo uses it to ignore calls.
		if (Vector2.Distance(dragPrevious, point)>0.01){
			dragging = true;
		}

		dragPrevious = point;
		Seek(offset);
	}
	
	void DragEnd(Vector2 point){
		vel = -velocityTracker.ComputeCurrentVelocity(1) * Scale;
		velocityTracker.Reset();
		if (dragging) {
			StartCoroutine(Inertia());
			Seek(offset);
		}
		dragging = false;
	}

	IEnumerator Inertia(){
		// If the offset is out of range after release, it tweens back to the nearest bound over
		// AnimationTime with a cubic ease-out.
		if (offset != TargetOffset()){ // Tween
			vel = Vector2.zero;
			var startTime = Time.time;
			var startOffset = offset;
			var endOffset = TargetOffset();
			while (Time.time - startTime < AnimationTime){
                var v = Mathf.Min(1, (Time.time - startTime)/AnimationTime);
                v = Tween.CubicEaseOut(v);

                offset = Mathf.Lerp(startOffset, endOffset, v);
				Seek(offset);
				yield return new WaitForEndOfFrame();
			}
			Seek(TargetOffset());
		}
		else{ // Inertia
			var sign = Mathf.Sign(vel.x);
			var accel = -Mathf.Sign(vel.x) * Deacceleration;
			// Coasts until the velocity changes sign or falls to 0.01, losing Deacceleration per
			// second; each frame spent out of range multiplies the braking by 1.5.
			while (vel.x * sign > 0.01f) { // While same sign
                offset += vel.x * Time.deltaTime;
                
				vel.x += accel * Time.deltaTime;
				if (offset != TargetOffset()){ // Damp out of bounds
					accel *= 1.5f;
				}
				Seek(offset);
				yield return new WaitForEndOfFrame();
			}

			vel = Vector2.zero;
			// A coast that ends out of range restarts this coroutine, which then takes the tween
			// branch.
			if (TargetOffset() != offset){
				StartCoroutine(Inertia());
			}
		}
	}

	void Seek(float x){
        cameraPath.Seek(x);
	}

	static float elastic(float value, float target, float max, float diff){
		// Inside the range, or moving back toward it, the full step applies; moving outward scales
		// it by (cos(d·π) + 1) / 2, with d the overshoot divided by max: with max 0.1, an
		// overshoot of 0.05 halves the step and 0.1 or more stops it.
		if (value == target || Mathf.Sign(diff) != Mathf.Sign(value-target)) return value + diff;
		var d = Mathf.Min(Mathf.Abs(value-target) / max, 1);
		var d2 = Mathf.Max((Mathf.Cos(d * Mathf.PI) + 1)/2f, 0);
		return value + diff * d2;
	}

	float TargetOffset(){
		return Mathf.Clamp(offset, startOffset, endOffset);
	}
}
