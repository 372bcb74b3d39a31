/*
 * Shows a chest reward by activating the statue piece model and naming it, leaving the label empty
 * when either index is past the end of the statue mesh tables.
 */
using UnityEngine;

public class OpenChestView : Gui2View
{
    public TMPro.TextMeshPro PieceName;
    public StatuePieces StatuePieces;
    public Gui2Button NextButton;

    public void ShowAnimated(int statueIndex, int pieceIndex)
    {
        StatuePieces.Activate(statueIndex, pieceIndex);
        if(statueIndex < StatueMeshes.Instance.Statues.Length && pieceIndex < StatueMeshes.Instance.Statues[statueIndex].PartNames.Length)
        {
            PieceName.text = StatueMeshes.Instance.Statues[statueIndex].PartNames[pieceIndex];
        }
        else
        {
            PieceName.text = string.Empty;
        }
        base.ShowAnimated();
    }
}
