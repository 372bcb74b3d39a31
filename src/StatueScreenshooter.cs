/*
 * Runs once on start: after a half-second wait it shows each whole statue from StatuesGenerator in
 * turn and saves a screenshot of each, then switches to StatuePieces and saves one per part. File
 * names are one-based, as Statue2.png or Statue2Part3.png.
 */
using System.Collections;
using UnityEngine;

public class StatueScreenshooter : MonoBehaviour
{
    public StatuePieces Pieces;
    public StatuesGenerator Statues;

    private void Start()
    {
        StartCoroutine(TakeScreenshots());
    }

    IEnumerator TakeScreenshots()
    {
        yield return new WaitForSeconds(.5f);
        Pieces.gameObject.SetActive(false);
        Statues.gameObject.SetActive(true);
        for (int s = 0; s < Statues.Statues.Length; s++)
        {
            Statues.Activate(s);

            // The pause lets the newly active statue render before the capture.
            yield return new WaitForSeconds(0.1f);

            // A factor of 2 saves the image at twice the screen resolution.
            Application.CaptureScreenshot(string.Format("Statue{0}.png", s + 1), 2);

            yield return new WaitForSeconds(0.1f);

        }

        Pieces.gameObject.SetActive(true);
        Statues.gameObject.SetActive(false);
        for (int s = 0; s < Pieces.Statues.Length; s++)
        {
            // A statue whose prefab was missing has no pieces to shoot.
            for (int p = 0; Pieces.Statues[s] != null && p < Pieces.Statues[s].Parts.Length; p++)
            {
                Pieces.Activate(s, p);

                yield return new WaitForSeconds(0.1f);

                Application.CaptureScreenshot(string.Format("Statue{0}Part{1}.png", s + 1, p + 1), 2);

                yield return new WaitForSeconds(0.1f);

            }
        }
        Debug.Log("Done!");
    }
}
