/*
 * Gathers the Gui2LevelButton children named Level0, Level1, ... into Buttons in index order.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelButtons : GeneratorBehaviour
{
	public Gui2LevelButton[] Buttons = new Gui2LevelButton[0];

	public override void Regenerate()
	{
		List<Gui2LevelButton> buttons = new List<Gui2LevelButton>();

		// The scan stops at the first gap, so children Level0, Level1 and Level3 yield only two
		// buttons.
		for(int i = 0;; i++) {
			Component child = GameObjectExtension.FindChild(transform, "Level" + i);
			if(child == null || child.GetComponent<Gui2LevelButton>() == null)
				break;

			Gui2LevelButton button = child.GetComponent<Gui2LevelButton>();
			buttons.Add(button);
		}

		Buttons = buttons.ToArray();
	}
}
