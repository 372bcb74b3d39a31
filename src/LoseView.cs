/*
 * Drives the end-of-run panel, which has a retry button, a menu button and two retry buttons that
 * start the next run with a power-up after a rewarded video. A power-up click locks every button
 * and runs retryWithVideo as a coroutine. That coroutine logs ad start and end events. On reward
 * it stores the ability on Runner, hides this panel and shows the power-up ad message.
 * ShowAnimated rebinds the click handlers each time and picks the intro from video availability
 * and the bounce flag, and HideAnimated picks the matching outro.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoseView : Gui2View
{
    public Gui2Button RetryButton;
    public Gui2Button MenuButton;
    public Gui2Button RetryBouncyButton;
    public Gui2Button RetryDrillButton;

    public GameObject MenuButtonContainer;
    public GameObject RetryBouncyContainer;
    public GameObject RetryDrillContainer;

    public TMPro.TextMeshPro SmallTitle;
    public TMPro.TextMeshPro BigTitle;

    protected override void Start()
    {
        base.Start();
        SmallTitle.text = I2.Loc.ScriptLocalization.YouCanDoBetter;
    }

    private void deactivateButtons()
    {
        setButtonsState(false);
    }

    private void setButtonsState(bool state)
    {
        // Retry and Menu are required here, but the two video-retry buttons may be absent, so they
        // are null-checked.
        RetryButton.TouchEnabled = MenuButton.TouchEnabled = state;
        if (RetryBouncyButton != null)
        {
            RetryBouncyButton.TouchEnabled = state;
        }
        if (RetryDrillButton != null)
        {
            RetryDrillButton.TouchEnabled = state;
        }
    }

    private void activateButtons()
    {
        setButtonsState(true);
    }

    private IEnumerator retryWithVideo(Ability ability)
    {
        // Both video offers are hidden first so they cannot be taken twice; only ShowAnimated
        // turns them back on.
        RetryBouncyContainer.SetActive(false);
        RetryDrillContainer.SetActive(false);
        Gui2.Instance.StoreProcessView.ShowAnimated();
        var swrveMap = new Dictionary<string, object> {
                        {"is_optional", true},
                        {"ad_type", "Rewarded Video"},
                        {"context_of_offer", "End of run"}
                    };
        KongregateAPI.GetAPI().Analytics.AddEvent("ad_start", swrveMap);

        // Waits for the whole video coroutine, so GotReward is read only after it has finished.
        yield return TickerWait.ForCoroutine(RunCoroutine(SupersonicManager.Instance.ShowVideo()));
        Gui2.Instance.StoreProcessView.HideAnimated();

        string reward = "None";
        if (SupersonicManager.Instance.GotReward)
        {
            reward = ability.GetType().Name;
        }
        swrveMap = new Dictionary<string, object> {
                        {"reward", reward},
                        {"ad_type", "Rewarded Video"},
                        {"context_of_offer", "End of run"}
                    };
        KongregateAPI.GetAPI().Analytics.AddEvent("ad_end", swrveMap);
        if (SupersonicManager.Instance.GotReward)
        {
            Runner.Instance.StartWithAbility = ability;
            Gui2.Instance.CurrencyCounterView.HideAnimated();
            HideAnimated();
            // Waits for this panel's outro to finish, so the message view does not appear over the
            // running animation.
            while (IsPlaying)
            {
                yield return TickerWait.ForUpdate();
            }
            Gui2.Instance.PowerupAdMessageView.ShowAnimated();
        }
        // Buttons are re-enabled whether or not a reward came through, so the player can still
        // retry or leave.
        activateButtons();
    }

    /// <summary>
    /// Builds one handler per ability, so each video button captures its own ability.
    /// </summary>
    private System.Action ClickAbility(Ability ability)
    {
        return () =>
        {
            deactivateButtons();
            RunCoroutine(retryWithVideo(ability));
        };
    }

    public override void ShowAnimated()
    {
        Show();
        if (RetryBouncyButton != null)
        {
            // Handlers are rebound on every show, using the abilities PowerUpManager holds at that
            // moment.
            RetryBouncyButton.Click = ClickAbility(PowerUpManager.Instance.Bouncy);
        }
        if (RetryDrillButton != null)
        {
            RetryDrillButton.Click = ClickAbility(PowerUpManager.Instance.DrillHead);
        }
        if (RetryBouncyContainer != null)
        {
            RetryBouncyContainer.SetActive(true);
        }
        if (RetryDrillContainer != null)
        {
            RetryDrillContainer.SetActive(true);
        }
        // Falls back to the plain intro when no video is available or this panel has no IntroBoth
        // sequence. Otherwise the bounce flag chooses between the two-offer intro and the
        // drill-only intro.
        if(!SupersonicManager.Instance.VRAvailable || !HasSequence("IntroBoth"))
        {
            Play("Intro");
        }
        else
        {
            if(GameVars.BounceEnabled)
            {
                Play("IntroBoth");
            }
            else
            {
                Play("IntroDrill");
            }
        }

        // The plain retry button skips the video flow and sets no starting ability.
        RetryButton.Click = () =>
        {
            HideAnimated();
            Runner.Instance.Retry(true);
        };
    }

    public override void HideAnimated()
    {
        // Marks the panel as hiding and blocks touches before the outro plays; each outro ends by
        // calling Hide.
        Hiding = true;
        TouchEnabled = false;
        // A panel without a plain Outro sequence uses the both or drill-only outro, chosen by the
        // bounce flag in the same way as the intro.
        if (!HasSequence("Outro"))
        {
            if(GameVars.BounceEnabled)
            {
                Play("OutroBoth", Hide);
            }
            else
            {
                Play("OutroDrill", Hide);
            }
        }
        else
        {
            Play("Outro", Hide);
        }
    }
}
