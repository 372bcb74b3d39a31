/*
 * Plays a flipbook of textures on this object's renderer, picking the frame from the time since
 * StartTime. It either swaps the main texture or feeds two frames and a blend factor to a custom
 * shader.
 */
using UnityEngine;

public class TextureAnimation : MonoBehaviour {

	public Texture2D[] Frames;
	public float FramesPerSecond;
	public float StartTime;
	public bool Playing = true;
	public bool Loop = true;


	public bool Interpolate = true;

	// Use this for initialization
	void Start () {

		if (Interpolate)
		{
			GetComponent<Renderer>().material.shader =
				Shader.Find("BulletBoy/TextureAnimation");
		}

		// A component that is not playing starts hidden; Play shows it again and restarts timing
		// from now.
		if (!Playing)
		{ 
			GetComponent<Renderer>().enabled = false;
		}
	}

	public void Play()
	{
		StartTime = Time.time;
		Playing = true;
		GetComponent<Renderer>().enabled = true;
	}

	// Update is called once per frame
	public void Update ()
	{
		if (!Playing)
			return;

		// At 10 frames per second, 0.37 seconds elapsed gives 3.7, so frame 3 is used with a blend
		// of 0.7 toward frame 4.
		float elapsed = Time.time - StartTime;
		float framesElapsed = elapsed*FramesPerSecond;
		int frame = (int) framesElapsed;
		if (Loop)
			frame %= Frames.Length;
		else
		{
			// Without looping, reaching the frame count stops playback and hides the renderer.
			if (frame >= Frames.Length)
			{
				Playing = false;
				GetComponent<Renderer>().enabled = false;
				return;
			}
		}

		if (Interpolate)
		{
			GetComponent<Renderer>().material.SetTexture("_Frame0", Frames[frame]);
			int next = frame + 1;
			// On the last frame, the next frame wraps to the first when looping and is cleared
			// otherwise.
			if (next >= Frames.Length)
			{
				if (Loop)
					GetComponent<Renderer>().material.SetTexture("_Frame1",
						Frames[0]);
				else
					GetComponent<Renderer>().material.SetTexture("_Frame1",
						null);
			}
			else
				GetComponent<Renderer>().material.SetTexture("_Frame1", Frames[next]);

			GetComponent<Renderer>().material.
				SetFloat("_t", framesElapsed-((int)framesElapsed));
		}
		else
			GetComponent<Renderer>().material.SetTexture("_MainTex", Frames[frame]);
	}
}
