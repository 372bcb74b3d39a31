/*
 * A store button holding the two text fields that StoreView fills with a pack's amount and price.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class StoreItemView : Gui2Button
{
	public TextMeshPro Amount;
	public TextMeshPro Price;
}
