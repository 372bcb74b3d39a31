/*
 * Slides this obstacle to DrillHeadPosition while the drill-head power-up is enabled on the level
 * just before EnableDrillHeadLevel, and back to startPosition whenever the power-up is off. A
 * First-priority local tick checks this each frame and starts AnimateTo, whose animating flag
 * keeps a second animation from starting until the current one ends.
 */
using UnityEngine;
using System.Collections;

public class DrillHeadTutorialObstacle : BaseMonoBehaviour
{
	public Vector3 DrillHeadPosition;
	public float AnimationTime = 0.3f;

	private bool animating;

	public override void Init()
	{
		base.Init();

		LocalTickerAdd(TickerPriority.First, Tick);
	}

	private void Tick()
	{
		if (PowerUpManager.Instance.DrillHead.Enabled)
		{
			if (transform.localPosition != DrillHeadPosition && !animating &&
				Runner.HasInstance() && Runner.Instance.LoadLevel + 1 == GameVars.EnableDrillHeadLevel)
			{
				RunCoroutine(AnimateTo(DrillHeadPosition));
			}
		}
		else
		{
			if (transform.localPosition != startPosition && !animating)
			{
				RunCoroutine(AnimateTo(startPosition));
			}
		}
	}

	private IEnumerator AnimateTo(Vector3 position)
	{
		animating = true;

		var start = transform.localPosition;
		var startTime = GameTime.FixedTime;
		while (GameTime.FixedTime - startTime < AnimationTime)
		{
			var t = (GameTime.FixedTime - startTime) / AnimationTime;
			t = Tween.CubicEaseInOut(t, 0, 1, 1);

			transform.localPosition = Vector3.Lerp(start, position, t);
			yield return TickerWait.ForUpdate();
		}
		transform.localPosition = position;

		animating = false;
	}
}
