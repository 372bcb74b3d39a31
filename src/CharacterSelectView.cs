/*
 * Shows a three-character carousel. Start makes one selection instance per id and parents it to
 * the view. Three slot containers, previous, current and next, hold the instances for selected-1,
 * selected and selected+1. Each step animates two slots, rotates the slot references, puts the
 * instances back into the right slots and refreshes the arrows and the select, buy or locked
 * button. ShowAnimated pushes this view onto the back stack over the HUD views, then starts from
 * the given character or the saved one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class CharacterSelectView : Gui2View
{
    public float AnimationTime = 0.3f;
    public Gui2Button PreviousButton;
    public Gui2Button NextButton;

    public Gui2Button PowerUpsButton;

    public Gui2Button SelectButton;
    public Gui2Button BuyButton;

    public GameObject SelectedButton;
    public GameObject LockedButton;

    public TextMeshPro TitleText;
    public TextMeshPro PurchaseTitleText;
    public TextMeshPro PurchasePriceText;

    public GameObject PurchaseTitleContainer;
    public GameObject TitleContainer;

    public GameObject CurrentCharacter;
    public GameObject PreviousCharacter;
    public GameObject NextCharacter;

    /// <summary>
    /// Home positions of the slots, captured at Start; they serve as animation endpoints and for
    /// placing the slot that wraps round.
    /// </summary>
    private Vector3 CurrentPosition;
    private Vector3 PreviousPosition;
    private Vector3 NextPosition;

    /// <summary>
    /// List order sets the carousel order, and each index also picks from CharacterInstances.
    /// </summary>
    private List<string> CharacterIds = new List<string>()
    {
        "BulletBoy",
        "Turkey",
        "Pinguino"
    };

    /// <summary>
    /// Instance i belongs to CharacterIds[i].
    /// </summary>
    private List<GameObject> CharacterInstances;

    private int selected;

    protected override void Start()
    {
        base.Start();

        CurrentPosition = CurrentCharacter.transform.localPosition;
        PreviousPosition = PreviousCharacter.transform.localPosition;
        NextPosition = NextCharacter.transform.localPosition;

        CharacterInstances = new List<GameObject>();

        for (int i = 0; i < CharacterIds.Count; i++)
        {
            Character character = Characters.Instance.FindCharacter(CharacterIds[i]);
            GameObject go = Instantiate(character.CharacterSelectionPrefab);
            CharacterInstances.Add(go);
            go.transform.parent = this.transform;
        }

        // A saved id missing from the list gives -1, which falls back to the first character.
        selected = CharacterIds.IndexOf(RunnerSaveGame.CurrentCharacter);
        if (selected < 0) selected = 0;
        UpdateCharacters();
        UpdateButtons();
        UpdateSelected();

        NextButton.Click = GoToNextCharacter;
        PreviousButton.Click = GoToPreviousCharacter;

        PowerUpsButton.Click = () =>
        {
            Gui2.Instance.PowerUpStoreView.ShowAnimated();
        };

        SelectButton.Click = SelectCurrent;
        BuyButton.Click = BuyCurrent;
    }

    private void UpdateCharacters()
    {
        for (int i = 0; i < CharacterInstances.Count; i++)
        {
            // All instances are turned off and only the selected one and its neighbours come back
            // on. At either end a neighbour index is out of range and that slot stays empty.
            CharacterInstances[i].SetActive(false);
        }

        PositionInstance(selected, CurrentCharacter);
        PositionInstance(selected + 1, NextCharacter);
        PositionInstance(selected - 1, PreviousCharacter);
    }

    private void UpdateSelected()
    {
        Character character = Characters.Instance.FindCharacter(CharacterIds[selected]);

        // Everything is reset, then each branch below turns on exactly one of the four buttons.
        SelectButton.gameObject.SetActive(false);
        SelectedButton.SetActive(false);
        LockedButton.SetActive(false);
        BuyButton.gameObject.SetActive(false);
        PurchaseTitleText.text = TitleText.text = I2.Loc.ScriptLocalization.Get(character.Id + "CharacterTitle", false);
        PurchaseTitleContainer.SetActive(false);
        TitleContainer.SetActive(false);

        // BulletBoy always counts as owned, whatever the save says.
        if (character.Id == "BulletBoy" || RunnerSaveGame.CharacterOwned(character.Id))
        {
            TitleContainer.SetActive(true);

            if (RunnerSaveGame.CurrentCharacter == character.Id)
            {
                SelectedButton.SetActive(true);
            }
            else
            {
                SelectButton.gameObject.SetActive(true);
            }
        }
        else if (character.Purchasable)
        {
            PurchaseTitleContainer.SetActive(true);
            BuyButton.gameObject.SetActive(true);
            StoreItem storeItem = SingletonMonoBehaviour<StoreManager>.Instance.FindCharacterItem(character.Id);
            // With no store item the price reads "N/A" while the buy button stays shown;
            // BuyCurrentCoroutine then finds no item and does nothing.
            PurchasePriceText.text = storeItem != null ? storeItem.MarketPrice : "N/A";
        }
        else
        {
            LockedButton.SetActive(true);
            TitleContainer.SetActive(true);

            if (character.Id == "Pinguino")
            {
                // For a locked Pinguino, the unlock message replaces the title set above.
                TitleText.text = I2.Loc.ScriptLocalization.PinguinoUnlockMessage;
            }
        }
    }

    private void SelectCurrent()
    {
        if (selected < 0 || selected >= CharacterIds.Count)
        {
            return;
        }

        RunnerSaveGame.CurrentCharacter = CharacterIds[selected];
        // Closes the view through the back stack after the choice is saved.
        Gui2.Instance.BackButtonView.Back();
    }

    private void BuyCurrent()
    {
        RunCoroutine(BuyCurrentCoroutine());
    }

    private IEnumerator BuyCurrentCoroutine()
    {
        if (selected < 0 || selected >= CharacterIds.Count)
        {
            yield break;
        }

        string character = CharacterIds[selected];
        StoreItem item = SingletonMonoBehaviour<StoreManager>.Instance.FindCharacterItem(character);

        if (item != null)
        {
            // Waits for the store's purchase coroutine, then refreshes so a bought character shows
            // its select button.
            yield return TickerWait.ForCoroutine(SingletonMonoBehaviour<StoreManager>.Instance.BuyMarketItem(item.Id));
            UpdateSelected();
        }
    }

    private void UpdateButtons()
    {
        // Arrows are hidden at the ends. With three characters and selected 2, only the previous
        // arrow shows.
        PreviousButton.gameObject.SetActive(selected > 0);
        NextButton.gameObject.SetActive(selected < CharacterIds.Count - 1);
    }

    private void PositionInstance(int index, GameObject container)
    {
        if (index < 0 || index >= CharacterInstances.Count)
        {
            return;
        }

        GameObject go = CharacterInstances[index];
        go.SetActive(true);
        // The instance takes its slot's layer, including children, and sits at the slot's centre.
        go.SetLayerRecursive(container.layer);
        go.transform.parent = container.transform;
        go.transform.localPosition = Vector3.zero;
    }

    public void GoToNextCharacter()
    {
        if (selected >= CharacterInstances.Count - 1)
        {
            return;
        }

        // Runs first so the slots hold the right instances for the current selection before they
        // slide.
        UpdateCharacters();

        // The next slot slides to the centre and the centre slot to the previous position; the
        // previous slot is not animated.
        RunCoroutine(Animate(NextCharacter, NextPosition, CurrentPosition));
        RunCoroutine(Animate(CurrentCharacter, CurrentPosition, PreviousPosition));

        // Slot containers rotate so CurrentCharacter again names the centred one. The old
        // previous slot wraps round to the next position and takes the new next neighbour.
        GameObject temp = PreviousCharacter;
        PreviousCharacter = CurrentCharacter;
        CurrentCharacter = NextCharacter;
        NextCharacter = temp;
        NextCharacter.transform.localPosition = NextPosition;

        selected++;

        // Instances are put back for the new index. Going from 0 to 1 puts instance 1 in the slot
        // now sliding to centre, 2 in the wrapped slot and 0 in the slot sliding to the previous
        // position.
        UpdateCharacters();
        UpdateButtons();
        UpdateSelected();
    }

    public void GoToPreviousCharacter()
    {
        if (selected <= 0)
        {
            return;
        }

        UpdateCharacters();

        RunCoroutine(Animate(PreviousCharacter, PreviousPosition, CurrentPosition));
        RunCoroutine(Animate(CurrentCharacter, CurrentPosition, NextPosition));

        // Mirror of GoToNextCharacter: the old next slot wraps round to the previous position.
        GameObject temp = NextCharacter;
        NextCharacter = CurrentCharacter;
        CurrentCharacter = PreviousCharacter;
        PreviousCharacter = temp;
        PreviousCharacter.transform.localPosition = PreviousPosition;

        selected--;

        UpdateCharacters();
        UpdateButtons();
        UpdateSelected();
    }

    private IEnumerator Animate(GameObject go, Vector3 from, Vector3 to)
    {

        float startTime = GameTime.FixedTime;

        // Time-based, so the duration doesn't depend on frame rate. With AnimationTime 0.3, at
        // 0.15 s the raw t is 0.5 before easing. The last assignment snaps to the exact target.
        while (GameTime.FixedTime - startTime < AnimationTime)
        {
            float t = (GameTime.FixedTime - startTime) / AnimationTime;
            t = Tween.CubicEaseInOut(t, 0f, 1, 1);
            go.transform.localPosition = Vector3.Lerp(from, to, t);
            yield return TickerWait.ForUpdate(TickerPriority.First);
        }

        go.transform.localPosition = to;
    }

    public override void ShowAnimated()
    {
        ShowAnimated(null);
    }

    public void ShowAnimated(string character)
    {
        RunnerSaveGame.PowerUpStoreOpened = true;
        // The HUD views listed are hidden and restored by Back; if this view is already on the
        // stack, nothing is hidden.
        Gui2.Instance.BackButtonView.PushView(this,
                                              Gui2.Instance.SettingsView,
                                              Gui2.Instance.PowerUpStoreButtonView,
                                              Gui2.Instance.CounterView,
                                              Gui2.Instance.CoinCounterView,
                                              Gui2.Instance.PauseView,
                                              Gui2.Instance.EndlessButtonView,
                                              Gui2.Instance.LevelsButtonView,
                                              Gui2.Instance.EventButtonView);
        Show();
        Play("Intro");
        // The centred slot's own view also animates in, and HideAnimated plays the outro on
        // whichever slot is centred then.
        CurrentCharacter.GetComponent<Gui2View>().Play("Intro");
        selected = CharacterIds.IndexOf(character ?? RunnerSaveGame.CurrentCharacter);
        if (selected < 0) selected = 0;
        UpdateCharacters();
        UpdateButtons();
        UpdateSelected();
    }

    public override void HideAnimated()
    {
        base.HideAnimated();
        CurrentCharacter.GetComponent<Gui2View>().Play("Outro");
    }
}
