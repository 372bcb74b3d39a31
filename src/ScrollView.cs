using UnityEngine;

/// <summary>
/// Vertical drag-scrolling of Content inside Window (both in Content's parent space). Rows go down in
/// -y, so Content moves up from its start position by at most ContentSize.y minus the window height.
/// </summary>
public class ScrollView : Gui2View {

	public Transform Content;
	public Vector3 ContentSize;
	public Bounds Window;

	private float startY;
	private int touchIndex;
	private float grabY;
	private float grabContentY;

	protected override void Start() {
		base.Start();
		startY = Content.localPosition.y;
	}

	public override bool OnTouchBegan(int index, Vector3 position) {
		Gui2.Instance.GrabTouch(this, index);
		touchIndex = index;
		grabY = LocalY(position);
		grabContentY = Content.localPosition.y;
		return true;
	}

	public override bool OnTouchEnded(int index, Vector3 position, bool inside) {
		return true;
	}

	protected virtual void Update() {
		if (!Gui2.HasInstance() || !Gui2.Instance.IsGrabbing(this)) {
			return;
		}

		float y = grabContentY + LocalY(Gui2.Instance.GetTouchPosition(touchIndex)) - grabY;
		Vector3 p = Content.localPosition;
		p.y = Mathf.Clamp(y, startY, startY + Mathf.Max(0, ContentSize.y - Window.size.y));
		Content.localPosition = p;
	}

	/// <summary>
	/// The screen point on Content's plane through the GUI camera, as a y in Content's parent space.
	/// </summary>
	private float LocalY(Vector3 screenPosition) {
		Ray ray = Gui2.Instance.GuiCamera.ScreenPointToRay(screenPosition);
		float t = ray.direction.z != 0 ? (Content.position.z - ray.origin.z) / ray.direction.z : 0;
		return Content.parent.InverseTransformPoint(ray.origin + ray.direction * t).y;
	}
}
