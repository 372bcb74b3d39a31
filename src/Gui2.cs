/*
 * Routes pointer input to GUI views and keeps the single GUI root reachable from anywhere. Each
 * frame Update turns touches into TouchBegan and TouchEnded calls, or the mouse as finger 0 when
 * no touch has been seen. These calls hit-test with FindViewInPosition and bubble the event from
 * the hit view up its Parent chain until a view reports it handled. A view that calls GrabTouch
 * keeps a touch for itself, so the matching end goes to it even if the pointer has moved off. The
 * touches list, reused by finger id through FindTouch, is the shared state behind grabs, positions
 * and hover.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Gui2 : BaseMonoBehaviour {
	
	/// <summary>
	/// One slot in the touch table: Id is the finger id (0 for the mouse), Grab is the view that
	/// has claimed this touch or null, and Position is the last screen position seen.
	/// </summary>
	private class Touch {
		public int Id;
		public Gui2View Grab;
		public Vector3 Position;
	}

	/// <summary>
	/// Set by the first CreateInstance call so that later waiting coroutines do not load the GUI
	/// scene again.
	/// </summary>
	private static bool creatingInstance;

	/// <summary>
	/// View currently under the mouse, kept so UpdateHover can tell when it changes.
	/// </summary>
	private Gui2View Hover;
	public Camera GuiCamera;
	[HideInInspector]
	public Camera MainCamera;

	public LevelView LevelView;
	public CoinStoreView CoinStoreView;
	public ReviveStoreView ReviveStoreView;
	public StoreProcessView StoreProcessView;
	public BackButtonView BackButtonView;
	public SettingsView SettingsView;
	public PowerUpStoreView PowerUpStoreView;
	public PowerUpStoreButtonView PowerUpStoreButtonView;
	public Gui2View PowerUpStoreButtonTutorialView;
	public CharacterSelectView CharacterSelectView;
	public InGamePauseView PauseView;
	public InGameReviveView ReviveView;
	public LoseView LoseView;
	public LoseView LoseWithVRView;
	public EndlessLoseView EndlessLoseView;
	public EndlessAdReplayView EndlessAdReplayView;
	public PowerupAdMessageView PowerupAdMessageView;
	public WinView WinView;
	public PowerUpsView PowerUpsView;
	public InGameCounterView CounterView;
	public CoinCounterView CoinCounterView;
	public CurrencyCounterView CurrencyCounterView;
	public ComboCounterView ComboCounterView;
	public DrillHeadTutorialView DrillHeadTutorialView;
	public BouncyTutorialView BouncyTutorialView;
	public SlowMoView SlowMoView;
	public TutorialTextView SlowMoTutorialView;
	public DiveView DiveView;
	public TutorialTextView DiveTutorialView;
	public CompleteStatueView CompleteStatueView;
	public CompleteStatueRewardView CompleteStatueRewardView;
	public EndGameView EndGameView;
	public Gui2View HighStakesView;
	public Gui2View DrillHeadHintView;
	public Gui2View BouncyHintView;
	public TapTutorialView TapTutorialView;
	public SplashScreenView SplashScreenView;
	public Gui2View LoadingView;
	public Gui2View FadeView;
	public EndlessButtonView EndlessButtonView;
	public Gui2View LevelsButtonView;
	public EventButtonView EventButtonView;
	public EventTutorialView EventTutorialView;
	public Gui2View GrabPieceView;
	public CounterView DrillCounterView;
	public CounterView BounceCounterView;
	public OpenChestView OpenChestView;
	public Gui2View KongregateTutorialView;
	public EndlessTutorialView EndlessTutorialView;
	public DownloadingView DownloadingView;
	public DownloadingErrorView DownloadingErrorView;
	public RateUsMessageView RateUsMessageView;
	public CharacterUnlockView CharacterUnlockView;

	/// <summary>
	/// Layer index of "Gui", resolved in Start; FindViewInPosition masks its 2D raycasts with 1
	/// &lt;&lt; guiLayer.
	/// </summary>
	private int guiLayer;

	/// <summary>
	/// Becomes true on the first frame with any touch and is not cleared here, after which the
	/// mouse path in Update no longer runs.
	/// </summary>
	private bool supportsTouch;
	private List<Touch> touches = new List<Touch>(10);
	
	/// <summary>
	/// Records that a mouse press was delivered, so a release whose up event did not arrive in its
	/// own frame is still ended.
	/// </summary>
	private bool mouseButtonDown;

	private static Gui2 instance = null;

	/// <summary>
	/// Destroys a second copy so only one GUI root stays, and places this root at x = -500.
	/// </summary>
	protected override void Awake() {
		if (instance != null && instance != this) {
			Debug.LogError("There are two instances of Gui2!");
			Destroy(gameObject);
			return;
		}

		transform.position = new Vector3(-500, 0, 0);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if (instance == this) {
			instance = null;
		}
	}

	/// <summary>
	/// Found lazily with FindObjectOfType on first access and marked DontDestroyOnLoad so it
	/// survives scene changes; it returns null while no Gui2 exists in a loaded scene.
	/// </summary>
	public static Gui2 Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(Gui2)) as Gui2;
				if (instance != null) {
					DontDestroyOnLoad(instance.gameObject);
				}
			}

			return instance;
		}
	}

	public static bool HasInstance() {
		return Instance != null;
	}

	/// <summary>
	/// Reads the cached field only, without the scene search that Instance and HasInstance perform.
	/// </summary>
	public static bool InstanceDestroyed {
		get {
			return instance == null;
		}
	}

	public bool TestingGuiScene {
		get {
			return Application.isPlaying && Application.loadedLevelName == "GuiScene";
		}
	}

	/// <summary>
	/// Runs the action at once when a Gui2 exists; otherwise it loads the GUI scene through a
	/// coroutine on context and runs the action there later.
	/// </summary>
	public static void RunOnInstance(MonoBehaviour context, System.Action onInstance) {
		if (Instance != null) {
			onInstance();
		} else {
			context.StartCoroutine(CreateInstance(onInstance));
		}
	}

	private static IEnumerator CreateInstance(System.Action onInstance) {
		if (!creatingInstance) {
			creatingInstance = true;
			Debug.Log("Instantiating GuiScene");
			Application.LoadLevelAdditive("GuiScene");
		}

		// The additive load finishes on a later frame, so waiting two end-of-frames lets the scene
		// objects exist before onInstance runs; the action runs even if no Gui2 turned up.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		onInstance();
	}

	/// <summary>
	/// Set by TouchBegan to whether a view consumed the press. Update reads it in the same frame to
	/// keep consumed presses away from BBInput, and TouchEnded clears it.
	/// </summary>
	public bool TouchHandled { get; private set; }
	/// <summary>
	/// When set, CanTouch accepts only this view and views whose Parent chain reaches it.
	/// </summary>
	public Gui2View OnlyTouchView { get; set; }

	protected override void Start () {
		// Resolved before base.Start and HideAll so hit tests work from the first frame.
		guiLayer = LayerMask.NameToLayer("Gui");
		base.Start();

		HideAll();
	}
	
	private void Update () {
		if (Input.touchCount > 0) {
			supportsTouch = true;
			// Each finger's phase is handled first and then its slot position is updated; moved
			// and stationary phases only update the position.
			for (int i = 0; i < Input.touchCount; i++) {
				UnityEngine.Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Began) {
					TouchBegan(touch.fingerId, touch.position);
				} else if (touch.phase == TouchPhase.Ended) {
					TouchEnded(touch.fingerId, touch.position);
				}

				FindTouch(touch.fingerId).Position = touch.position;
			}
		} else if (!supportsTouch) {
			if (Input.GetMouseButtonDown(0)) {
				TouchBegan(0, Input.mousePosition);
				mouseButtonDown = true;
			} else if (Input.GetMouseButtonUp(0) || (mouseButtonDown && !Input.GetMouseButton(0))) {
				TouchEnded(0, Input.mousePosition);
				mouseButtonDown = false;
			}

			FindTouch(0).Position = Input.mousePosition;

			UpdateHover(Input.mousePosition);
		}

		// Mouse events are forwarded to BBInput every frame, also on touch devices; a press
		// already handled by a view in TouchBegan this frame is not sent as a touch down.
		if (Input.GetMouseButtonDown(0) && !TouchHandled) {
			BBInput.Instance.TouchDown(Input.mousePosition);
		} else if (Input.GetMouseButtonUp(0)) {
			BBInput.Instance.TouchUp(Input.mousePosition);
		} else {
			BBInput.Instance.TouchMove(Input.mousePosition);
		}
	}

	/// <summary>
	/// Rejects views whose touch is disabled in their hierarchy. With OnlyTouchView set it walks up
	/// from view: a button inside the OnlyTouchView popup is accepted, while a button elsewhere
	/// reaches null and is refused.
	/// </summary>
	public bool CanTouch(Gui2View view) {
		if (!view.TouchEnabledInHierarchy) {
			return false;
		}

		if (OnlyTouchView != null) {
			for (; view != null; view = view.Parent) {
				if (view == OnlyTouchView) {
					return true;
				}
			}

			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Tries the GUI camera first with a 2D raycast up to 100 units on the Gui layer, returning the
	/// first hit whose view passes CanTouch. Only when none does, it falls back to a 3D raycast
	/// from MainCamera and returns the Gui2View of the first collider hit, which may be null and is
	/// not checked with CanTouch here.
	/// </summary>
	private Gui2View FindViewInPosition(Vector3 position) {
		Vector3 screenPosition = new Vector3(position.x, position.y, 0);
		Ray ray = GuiCamera.ScreenPointToRay(screenPosition);
		RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction, 100.0f, 1 << guiLayer);
		foreach (RaycastHit2D hit in hits) {
			if (hit.collider) {
				Gui2View widget = hit.collider.GetComponent<Gui2View>();
				if (widget != null && CanTouch(widget)) {
					return widget;
				}
			}
		}

		if (MainCamera != null) {
			ray = MainCamera.ScreenPointToRay(screenPosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 100.0f)) {
				return hit.collider.GetComponent<Gui2View>();
			}

		}

		return null;
	}

	private void TouchBegan(int index, Vector3 position) {
		// While any touch holds a grab, new touches start nothing, so only one view at a time owns
		// a touch.
		for (int i = 0; i < touches.Count; i++) {
			if (touches[i] != null && touches[i].Grab != null) {
				return;
			}
		}

		Gui2View widget = FindViewInPosition(position);
		if (widget != null) {
			bool handled = false;
			// Bubbles up: a child that does not handle the press returns false, so its parent's
			// OnTouchBegan is tried next; the walk stops at the first view returning true or at
			// the root.
			while (widget && !handled) {
				if (CanTouch(widget)) {
					handled = widget.OnTouchBegan(index, position);
				}
				widget = widget.Parent;
			}
			
			TouchHandled = handled;
		}
	}

	private void TouchEnded(int index, Vector3 position) {
		for (int i = 0; i < touches.Count; i++) {
		}

		// A grabbing view gets the end even when the pointer has left it; the view under the
		// pointer is used only when nothing grabbed this touch.
		Gui2View widget = FindGrabTouch(index);

		Gui2View endWidget = FindViewInPosition(position);
		if (widget == null)
			widget = endWidget;

		if (widget != null) {
			bool handled = false;

			while (widget && !handled) {
				if (CanTouch(widget)) {
					// The inside flag is true only for the view the pointer is over at release,
					// which lets a button tell a click from a drag-off.
					handled = widget.OnTouchEnded(index, position, endWidget == widget);
				}
				widget = widget.Parent;
			}
			
			TouchHandled = handled;
		}

		// The grab is released only after delivery, so it is still set while views run
		// OnTouchEnded; TouchHandled is then cleared for the next press.
		ReleaseGrabTouch(index);

		TouchHandled = false;
	}

	private void UpdateHover(Vector3 position) {
		// Hover stays frozen while the mouse touch (id 0) is grabbed by a view.
		if (FindGrabTouch(0) != null) {
			return;
		}
		
		Gui2View widget = FindViewInPosition(position);
		if (widget == Hover) {
			return;
		}
		
		if (widget != null) {
			// The new view is told before the old one ends; equal views return early above, so
			// neither fires twice.
			widget.OnHoverBegan(position);
		} 
		
		if (Hover != null) {
			Hover.OnHoverEnded(position);
		}
		
		Hover = widget;
	}

	/// <summary>
	/// Looks up the slot for a finger id, creating it if needed. A slot without a grab can be taken
	/// over by another id: with touches [Id 0, no grab], a call for id 1 rebinds that slot to 1 and
	/// zeroes its position, while a grabbed slot keeps its id until released.
	/// </summary>
	private Touch FindTouch(int index) {
		// First, check if this already exists
		for (int i = 0; i < touches.Count; i++) {
			if (touches[i] != null && touches[i].Id == index) {
				return touches[i];
			}
		}

		// Second find the first one free
		for (int i = 0; i < touches.Count; i++) {
			if (touches[i] == null || touches[i].Grab == null) {
				if (touches[i] == null) {
					touches[i] = new Touch();
				}

				touches[i].Id = index;
				touches[i].Grab = null;
				touches[i].Position = Vector3.zero;

				return touches[i];
			}
		}

		touches.Add(new Touch { Id = index, Grab = null, Position = Vector3.zero });
		// Only logs beyond 100 entries; the list keeps its size.
		if (touches.Count > 100) {
			Debug.LogError("Touches array is too large: " + touches.Count + " items.");
		}

		return touches[touches.Count - 1];
	}

	/// <summary>
	/// Goes through FindTouch, so asking for an unknown id creates a slot whose Grab is null.
	/// </summary>
	private Gui2View FindGrabTouch(int index) {
		return FindTouch(index).Grab;
	}

	private void ReleaseGrabTouch(int index) {
		FindTouch(index).Grab = null;
	}

	/// <summary>
	/// Called by views from their OnTouchBegan; from then on TouchBegan ignores new touches, and
	/// TouchEnded for this index goes to view.
	/// </summary>
	public void GrabTouch(Gui2View view, int index) {
		FindTouch(index).Grab = view;
	}

	/// <summary>
	/// Each grabbing view gets OnTouchCancel with its touch id before the grab is cleared, so no
	/// OnTouchEnded reaches it for that touch.
	/// </summary>
	public void CancelGrabTouches() {
		for (int i = 0; i < touches.Count; i++) {
			if (touches[i] != null && touches[i].Grab != null) {
				touches[i].Grab.OnTouchCancel(touches[i].Id);
				touches[i].Grab = null;
			}
		}
	}

	/// <summary>
	/// Only direct children carrying a Gui2View are hidden; deeper views are left to their parents.
	/// </summary>
	public void HideAll() {
		for (int i = 0; i < transform.childCount; i++) {
			Gui2View view = transform.GetChild(i).GetComponent<Gui2View>();
			if (view) {
				view.Hide();
			}
		}
	}

	/// <summary>
	/// Same as HideAll but leaves LoadingView and FadeView as they are.
	/// </summary>
	public void HideAllExceptLoading() {
		for (int i = 0; i < transform.childCount; i++) {
			Gui2View view = transform.GetChild(i).GetComponent<Gui2View>();
			if (view && view != LoadingView && view != FadeView) {
				view.Hide();
			}
		}
	}

	public bool IsGrabbing(Gui2View view) {
		for (int i = 0; i < touches.Count; i++) {
			if (touches[i] != null && touches[i].Grab == view) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Matches by runtime type, so grabs by subclasses of T count too.
	/// </summary>
	public bool IsGrabbingType<T>() {
		for (int i = 0; i < touches.Count; i++) {
			if (touches[i] != null && touches[i].Grab is T) {
				return true;
			}
		}
		
		return false;
	}

	public bool IsGrabbingAny {
		get {
			for (int i = 0; i < touches.Count; i++) {
				if (touches[i] != null && touches[i].Grab != null) {
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// For an id with no slot yet this creates one and returns Vector3.zero.
	/// </summary>
	public Vector3 GetTouchPosition(int index) {
		return FindTouch(index).Position;
	}

	/// <summary>
	/// Builds a screen rectangle from (0,0) to (Screen.width, Screen.height) and draws debug
	/// outlines for the GUI buttons whose projected bounds overlap it, plus the menu buttons when
	/// RunnerMenu is active.
	/// </summary>
	public Gui2Button FindNextButton(Gui2Button reference, Vector3 dir) {
		Vector3 size = new Vector3(Screen.width, Screen.height, 0);
		Bounds visibleBounds = new Bounds(size / 2, size);

		DebugDrawBounds(visibleBounds);

		Gui2Button[] buttons = GetComponentsInChildren<Gui2Button>();
		foreach (Gui2Button button in buttons) {
			Collider2D c2d = button.GetComponent<Collider2D>();
			if (c2d == null) {
				continue;
			}

			Bounds buttonBounds = ProjectBounds(GuiCamera, c2d.bounds);

			if (visibleBounds.Intersects(buttonBounds)) {
				DebugDrawBounds(buttonBounds);
			}
		}

		if (SingletonMonoBehaviour<RunnerMenu>.Instance.gameObject.activeSelf && MainCamera != null) {
			buttons = SingletonMonoBehaviour<RunnerMenu>.Instance.transform.parent.GetComponentsInChildren<Gui2Button>();
			foreach (Gui2Button button in buttons) {
				Collider c = button.GetComponent<Collider>();
				if (c == null) {
					continue;
				}
				
				Bounds buttonBounds = ProjectBounds(MainCamera, c.bounds);
				
				if (visibleBounds.Intersects(buttonBounds)) {
					DebugDrawBounds(buttonBounds);
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Projects both corners to screen space; corners at screen (100,50) and (140,70) give center
	/// (120,60) and size (40,20). The center's z is set to 0 to line up with the screen rectangle.
	/// </summary>
	private Bounds ProjectBounds(Camera camera, Bounds bounds) {
		Vector3 min = camera.WorldToScreenPoint(bounds.min);
		Vector3 max = camera.WorldToScreenPoint(bounds.max);

		bounds = new Bounds((max + min) / 2, max - min);
		bounds.center = new Vector3(bounds.center.x, bounds.center.y, 0);
		return bounds;
	}

	/// <summary>
	/// Draws two edges from min and two from max, outlining the rectangle in the Scene view.
	/// </summary>
	private void DebugDrawBounds(Bounds bounds) {
		Debug.DrawLine(bounds.min, bounds.min + new Vector3(bounds.size.x, 0, 0));
		Debug.DrawLine(bounds.min, bounds.min + new Vector3(0, bounds.size.y, 0));
		Debug.DrawLine(bounds.max, bounds.max - new Vector3(bounds.size.x, 0, 0));
		Debug.DrawLine(bounds.max, bounds.max - new Vector3(0, bounds.size.y, 0));
	}
}
