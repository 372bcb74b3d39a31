/*
 * Lets the player spin a menu statue by dragging horizontally and plays Flux sequences for its
 * completion. Update turns mouse presses that start on the statue's collider into OnDown, OnDrag
 * and OnUp. Drags rotate about RotationAxis relative to the rotation saved at press time, only in
 * camera close-up. On release a plain transform eases back to that rotation, while a rigidbody is
 * made non-kinematic and may get an impulse. The complete sequence's parent is deactivated
 * whenever the complete-statue view is hidden.
 */
using UnityEngine;
using System.Collections;

public class RunnerStatue : BaseMonoBehaviour
{
    /// <summary>
    /// Press position in screen pixels; OnUp compares it with the release position to tell a click
    /// from a drag.
    /// </summary>
    private Vector2 dragStartPosition = Vector2.zero;
    private Quaternion defaultRotation = Quaternion.identity;
    private IEnumerator animationCoroutine = null;
    private bool mouseDown = false;

    public Transform MoveTransform = null;
    public Rigidbody MoveRigidbody = null;
    public Vector3 RotationAxis = Vector3.down;
    public Flux.FSequence CompleteSequence = null;
    public Flux.FSequence CompleteSequenceOutro = null;

    protected override void Start()
    {
        // Without either target, the error is logged and the statue's own transform is used. The
        // same fallback applies when only the rigidbody is set.
        if (MoveTransform == null)
        {
            if (MoveRigidbody == null)
            {
                Debug.LogError("RunnerStatue " + name + " should have MoveTransform or MoveRigidbody set");
            }
            MoveTransform = transform;
        }
        defaultRotation = MoveTransform.rotation;

        if (CompleteSequence != null)
        {
            CompleteSequence.transform.parent.gameObject.SetActive(false);
            RunnerMenuCamera.Instance.DisableCompleteStatueCamera();
        }
    }

    public void RunCompleteSequence()
    {
        if (CompleteSequence == null)
        {
            return;
        }
        CompleteSequence.transform.parent.gameObject.SetActive(true);
        RunnerMenuCamera.Instance.EnableCompleteStatueCamera();
        CompleteSequence.Stop();
        CompleteSequence.Play();
    }

    public void RunCompleteSequenceOutro()
    {
        if (CompleteSequence != null)
        {
            CompleteSequence.Stop();
        }
        if (CompleteSequenceOutro != null)
        {
            CompleteSequenceOutro.Stop();
            CompleteSequenceOutro.Play();
        }
    }


#region Mouse
    private bool dragging = false;
    private void Update()
    {
        // The mouseDown flag stops a second press from restarting the gesture before the button is
        // released.
        if (Input.GetMouseButtonDown(0) && !mouseDown)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (MoveTransform.GetComponent<Collider>().Raycast(ray, out hit, 100.0f))
            {
                mouseDown = true;
                OnDown(Input.mousePosition);
            }
        } else if (mouseDown && Input.GetMouseButtonUp(0))
        {
            mouseDown = false;
            OnUp(Input.mousePosition);
        } else if (mouseDown)
        {
            OnDrag(Input.mousePosition);
        }
        // Checked every frame, so the sequence and its camera switch off as soon as the view
        // closes.
        if (CompleteSequence != null && Gui2.HasInstance() && !Gui2.Instance.CompleteStatueView.Visible)
        {
            CompleteSequence.transform.parent.gameObject.SetActive(false);
            RunnerMenuCamera.Instance.DisableCompleteStatueCamera();
        }
    }

    private void OnDown(Vector3 position)
    {
        dragStartPosition = position;
        // The press position is stored before this check so the click test in OnUp works outside
        // close-up too.
        if (!RunnerMenuCamera.Instance.CloseUp)
        {
            return;
        }
        dragging = true;
        // Stopping the return animation keeps it from fighting the drag.
        HaltCoroutine(animationCoroutine);
        if (MoveRigidbody != null)
        {
            // Kinematic mode stops physics moving the body while the drag sets its rotation. The
            // rest rotation is re-read because physics may have turned it since Start.
            MoveRigidbody.isKinematic = true;
            defaultRotation = MoveRigidbody.transform.rotation;
        }
    }

    private void OnDrag(Vector3 position)
    {
        if (dragging)
        {
            // A drag across the full screen width turns 200 degrees; 480 px on a 1920 px screen
            // gives 480 / 1920 * 200 = 50 degrees.
            float angle = (position.x - dragStartPosition.x) / Screen.width * 200.0f;
            var transform = MoveRigidbody != null ? MoveRigidbody.transform : MoveTransform;
            transform.rotation = Quaternion.AngleAxis(angle, RotationAxis) * defaultRotation;
        }
    }

    private void OnUp(Vector3 position)
    {
        dragging = false;
        if (MoveRigidbody != null)
        {
            MoveRigidbody.isKinematic = false;
        }
        else if (MoveTransform.rotation != defaultRotation)
        {
            // The coroutine is kept so the next press can halt it.
            RunCoroutine(animationCoroutine = AnimateRotation(defaultRotation));
        }
        if (RunnerMenuCamera.Instance.CanInteract)
        {
            // Screen.width / 100 is integer division, so on a 1920 px screen a release within 19
            // px of the press counts as a click. The click only counts once the level at index
            // Statues[0].Count - 1 is completed.
            if (RunnerSaveGame.GetLevel(RunnerLevels.Statues[0].Count - 1).Completed && Vector3.Distance(position, dragStartPosition) < Screen.width / 100)
            {
                RunnerMenu.Instance.StatueCloseup(transform);
            }
            if (MoveRigidbody != null)
            {
                Ray ray = Camera.main.ScreenPointToRay(position);
                RaycastHit hit;
                if (MoveTransform.GetComponent<Collider>().Raycast(ray, out hit, 100.0f))
                {
                    // The hit point is read from a second raycast at the release position; the
                    // impulse pushes along the view ray there. A release off the statue pushes none.
                    MoveRigidbody.AddForceAtPosition(ray.direction, hit.point, ForceMode.Impulse);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Eases back over one second of GameTime.FixedTime with a cubic in-out curve; halfway, at 0.5
    /// s, the blend is 0.5.
    /// </summary>
    private IEnumerator AnimateRotation(Quaternion target)
    {
        Quaternion start = MoveTransform.rotation;
        float time = 1f;
        float startTime = GameTime.FixedTime;
        while(GameTime.FixedTime - startTime < time)
        {
            float t = (GameTime.FixedTime - startTime) / time;
            t = Tween.CubicEaseInOut(t, 0f, 1f, 1f);
            MoveTransform.rotation = Quaternion.Slerp(start, target, t);
            yield return TickerWait.ForUpdate();
        }
        // The loop exits before the blend reaches 1, so the final rotation is set exactly.
        MoveTransform.rotation = target;
    }
}
