/*
 * Shows purchase progress as a modal view: while shown, it is the only view that takes touches.
 * Processing is true from ShowAnimated until HideAnimated. StoreError hides the progress object
 * and shows an error message and a back button, which hides the view.
 */
using UnityEngine;
using I2.Loc;
using TMPro;

public class StoreProcessView : Gui2View 
{
	[HideInInspector]
	public bool Processing = false;
	public GameObject Progress;
    public GameObject ErrorMessage;
	public GameObject BackButtonRoot;
	public Gui2Button BackButton;

	protected override void Start()
	{
		base.Start();
		ErrorMessage.SetActive(false);
		BackButtonRoot.SetActive(false);

		BackButton.Click = HideAnimated;
	}

	public override void ShowAnimated()
	{
		// Each showing resets the view to the progress state, clearing any earlier error.
		Processing = true;
		base.ShowAnimated();
		ErrorMessage.SetActive(false);
		Progress.SetActive(true);
		BackButtonRoot.SetActive(false);
	}

	public override void HideAnimated()
	{
		Processing = false;
		base.HideAnimated();
	}

    public void StoreError(string error)
    {
		Progress.SetActive(false);
        ErrorMessage.SetActive(true);
		BackButtonRoot.SetActive(true);
	}

    public override void Show()
    {
		base.Show();
		Gui2.Instance.OnlyTouchView = this;
	}

	public override void Hide()
	{
		base.Hide();
		Gui2.Instance.OnlyTouchView = null;
	}
}
