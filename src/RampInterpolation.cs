/*
 * Precomputes frameCount textures that blend ramp0 into ramp1, and returns the frame at or below a
 * 0 to 1 position.
 */
using UnityEngine;
using DevTools;

public class RampInterpolation
{
	private Texture2D[] frames;

	public RampInterpolation(Texture2D ramp0, Texture2D ramp1, int frameCount)
	{
		frames = new Texture2D[frameCount];

		var p0 = ramp0.GetPixels();
		var p1 = ramp1.GetPixels();
		var p = new Color[p0.Length];
		for (int i = 0; i < frames.Length; i++)
		{
			for (int j = 0; j < p0.Length; j++)
			{
				// Frame i uses the weight i / (frameCount - 1); with 5 frames the weights are 0,
				// 0.25, 0.5, 0.75 and 1, so the first frame equals ramp0 and the last equals
				// ramp1.
				p[j] = Color.Lerp(p0[j], p1[j], i * 1f / (frames.Length - 1));
			}
			frames[i] = new Texture2D(ramp0.width, ramp0.height, TextureFormat.RGB24, false);
			frames[i].SetPixels(p);
			frames[i].wrapMode = TextureWrapMode.Clamp;
			frames[i].Apply();
		}
	}

	public Texture2D GetTexture(float t)
	{
		// t is truncated rather than rounded, then clamped: with 5 frames, t 0.6 gives 2.4 and so
		// frame 2, and values outside 0 to 1 get the end frames.
		var frame = (int)(t * (frames.Length-1));
		if (frame < 0)
			frame = 0;
		if (frame > frames.Length-1)
			frame = frames.Length-1;
		return frames[frame];
	}
}
