/*
 * Listens to BulletBoy.OnEnterCannon and compares each cannon with the one entered before it. The
 * reward needs the new cannon's section index to be at least two above the previous one's, and an
 * x gap over minDistance.
 */
using Achievements;
using UnityEngine;

/// <summary>
/// When the bullet boy enters a cannon and advances more then one full section, shows the
/// High Stakes message payes coins and registers achievement progress.
/// </summary>
public class LongJumpCheer : BaseMonoBehaviour
{
    const float minDistance = 20;

    private Cannon lastCannon;

    public override void Init()
    {
        base.Init();
        // Removing before adding keeps a repeated Init from subscribing twice.
        BulletBoy.OnEnterCannon -= this.EnterCannon;
        BulletBoy.OnEnterCannon += this.EnterCannon;
    }

    void EnterCannon(Cannon cannon)
    {
        if (lastCannon != null)
        {
            RunnerScene.SectionInstance lastCannonSection = Runner.Instance.CurrentSectionInstanceFor(lastCannon.transform);
            RunnerScene.SectionInstance currentCannonSection = Runner.Instance.CurrentSectionInstanceFor(cannon.transform);

            // Previous cannon in section 3: a cannon in section 5 passes (5 > 4), one in section 4
            // does not. A null section for either cannon skips the reward.
            if (currentCannonSection != null && lastCannonSection != null && currentCannonSection.Index > lastCannonSection.Index + 1)
            {
                // Only the x gap counts: 25 passes, 20 does not.
                if (cannon.transform.position.x - lastCannon.transform.position.x > minDistance)
                {
                    if(AchievementManager.HasInstance())
                    {
                        AchievementManager.Instance.HighStakes();
                    }
                    Gui2.Instance.HighStakesView.Show();
                    Gui2.Instance.HighStakesView.Play("HighStakesMessage", Gui2.Instance.HighStakesView.Hide);
                    Runner.Instance.ScoreCount.AddScoreCount(I2.Loc.ScriptLocalization.HighStakes, GameVars.CoinsPerHighStakes);
                    Gui2.Instance.CoinCounterView.IncrementCoins(GameVars.CoinsPerHighStakes, false);

                    MainAudio.PlaySound("SFX HighStakes");
                }
            }
        }

        // The stored cannon is updated on every entry, including the first entry and entries that
        // earn nothing.
        this.lastCannon = cannon;
    }
}
