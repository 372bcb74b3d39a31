/*
 * Fits its parent GUI view to the GUI camera. Its own local scale, flattened in z and centred at
 * its position, serves as the layout box. Apply resets the parent, moves it so the box centre
 * meets the camera centre, and scales it uniformly so the box fills the camera height or width.
 * Apply runs at Start and again whenever the screen size changes.
 */
using UnityEngine;

public class BoundingBox : MonoBehaviour
{
    public TextAlignment Alignment = TextAlignment.Center;
    public bool DisableAlignment = false;

    private int width;
    private int height;
    private Bounds bounds;

    public Bounds Bounds
    {
        get { return bounds; }
    }

    private void UpdateBounds()
    {
        Vector3 size = transform.localScale;
        size.z = 0;
        bounds = new Bounds(transform.position, size);
    }

    private void Start()
    {
        Apply();
    }

    private void Update()
    {
        // The stored screen size is compared each frame so a resize or rotation triggers a new
        // layout.
        if (width != Screen.width || height != Screen.height)
        {
            Apply();
        }
    }

    public void Apply()
    {
        width = Screen.width;
        height = Screen.height;

        UpdateBounds();

        if (DisableAlignment)
        {
            return;
        }

        Gui2.RunOnInstance(this, () =>
        {
            // The parent is reset first so bounds are measured unscaled and repeated layouts don't
            // stack on each other.
            transform.parent.localPosition = Vector3.zero;
            transform.parent.localScale = Vector3.one;

            UpdateBounds();

            Camera guiCamera = Gui2.Instance.GuiCamera;
            float aspect = guiCamera.aspect;

            // In portrait the aspect is inverted, so it is always at least 1 when the camera width
            // is derived from it.
            if (aspect < 1f)
            {
                aspect = 1f / aspect;
            }

            Bounds guiCameraBounds = new Bounds(guiCamera.transform.position, new Vector3(guiCamera.orthographicSize * aspect * 2f, guiCamera.orthographicSize * 2f));
            Vector3 delta = guiCameraBounds.center - Bounds.center;

            Gui2View view = transform.parent.GetComponent<Gui2View>();

            // Without a Gui2View on the parent, the layout stops after the reset, with no move or
            // scale.
            if (view == null)
            {
                return;
            }

            delta.z = -view.ZIndex;

            float scale;

            // Example: aspect 2, box 16x10, orthographic size 5. The camera is relatively wider (2
            // > 1.6), so scale = 10/10 = 1. With Left alignment, x moves by -((10*2-16)/2)*1 = -2.
            if (aspect > Bounds.size.x / Bounds.size.y)
            {
                scale = guiCameraBounds.size.y / Bounds.size.y;

                if (Alignment == TextAlignment.Left)
                {
                    delta.x -= ((Bounds.size.y * aspect - Bounds.size.x) / 2f) * scale;
                }
                else if (Alignment == TextAlignment.Right)
                {
                    delta.x += ((Bounds.size.y * aspect - Bounds.size.x) / 2f) * scale;
                }
            }
            else
            {
                // The box is relatively wider than the camera, so it fills the width and alignment
                // has no effect.
                scale = guiCameraBounds.size.x / Bounds.size.x;
            }

            transform.parent.Translate(delta);
            transform.parent.localScale = new Vector3(scale, scale, 1);
        });
    }
}
