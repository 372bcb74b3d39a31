/*
 * Collects titled score entries for a run and animates their tally on a rotating set of
 * TextMeshPro rows. ResetScoreCount clears the entries and records the current coin total as
 * StartScore. ScoreCountRoutine walks the entries in order, writing each into a row, prefilling
 * the next row and updating the running total. It waits for each row's animation before
 * continuing, then calls onEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;

public class ScoreCount
{
    public int StartScore { get; private set; }

    private List<Score> scores = new List<Score>();

    public struct Score
    {
        public string Title;
        public int Value;
    }

    public int GetTotalScore()
    {
        int score = 0;
        for (int i = 0; i < scores.Count; i++)
        {
            score += scores[i].Value;
        }
        return score;
    }

    public IEnumerator ScoreCountRoutine(GameObject ScoreCount, TextMeshPro[] ScoreCountTitle,
                                         TextMeshPro[] ScoreCountValue,
                                         TextMeshPro ScoreCountTotal,
                                         Animation ScoreCountTotalAnimation,
                                         Action onEnd)
    {
        int total = 0;
        for (int i = 0; i < scores.Count; i++)
        {
            // Rows are reused in turn; with 3 rows the fourth entry goes back to row 0.
            int index = i % ScoreCountTitle.Length;
            ScoreCountTitle[index].text = scores[i].Title;
            ScoreCountValue[index].text = "+" + scores[i].Value;
            total += scores[i].Value;
            ScoreCountTotal.text = "+" + total.ToString("N0", LocalizationManager.CurrentCulture);
            ScoreCountTotalAnimation.Play("count");
            AudioSource source = MainAudio.PlaySound("SFX Combo");
            source.pitch = 1f;
            // The following row gets the upcoming entry, or is cleared after the last one.
            int next = (index+1) % ScoreCountTitle.Length;
            if (i + 1 < scores.Count)
            {
                ScoreCountTitle[next].text = scores[i+1].Title;
                ScoreCountValue[next].text = "+" + scores[i+1].Value;
            }
            else
            {
                ScoreCountTitle[next].text = string.Empty;
                ScoreCountValue[next].text = string.Empty;
            }
            // The clip name is the 1-based row number, with "loop" added once the rows have
            // wrapped. With 3 rows, i=0 plays "1" and i=3 plays "1loop".
            string animation = (index+1) + (i != index ? "loop" : string.Empty);
            ScoreCount.GetComponent<Animation>().Play(animation);
            yield return TickerWait.ForAnimation(ScoreCount.GetComponent<Animation>());
        }

        // Also written when there are no entries, showing "+0".
        ScoreCountTotal.text = "+" + total.ToString("N0", LocalizationManager.CurrentCulture);

        if (onEnd != null)
        {
            onEnd();
        }
    }

    public void ResetScoreCount()
    {
        scores.Clear();
        StartScore = RunnerSaveGame.TotalCoins;
    }

    public void AddScoreCount(string title, int value)
    {
        scores.Add(new Score() { Title = title, Value = value });
    }
}
