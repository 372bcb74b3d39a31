/*
 * Each first-priority tick copies Follow's x and y while keeping its own depth. Setup refreshes
 * the four endless-mode buttons from their enabled flags.
 */
using UnityEngine;
using System.Linq;

public class EndlessButtonsView : BaseMonoBehaviour {

    public Transform Follow;

    public EndlessButton CityButton, JunkButton, RuinsButton, MinesButton;

	protected override void Start () {
        base.Start();
        LocalTickerAdd(TickerPriority.First, Tick);
	}

    public void Setup() {
        CityButton.Setup(GameVars.EndlessCityEnabled);
        JunkButton.Setup(GameVars.EndlessJunkEnabled);
        RuinsButton.Setup(GameVars.EndlessRuinsEnabled);
        MinesButton.Setup(GameVars.EndlessMinesEnabled);
    }

    void Tick() {
        transform.position = new Vector3(Follow.transform.position.x, Follow.transform.position.y, transform.position.z);
    }
}
