/*
 * Keeps a stack of back-navigation entries, each holding an optional view, an optional action and
 * the views it hid. Push hides whichever listed views are visible at that moment and records them;
 * the push that takes the stack from empty to one entry shows this view and plays "Intro". Back
 * pops the newest entry, hides its view, runs its action, shows again the views it hid, and plays
 * "Outro" once the stack is empty. Hide clears every entry without running actions or restoring
 * hidden views.
 */
using System.Collections.Generic;
using System.Linq;

public class BackButtonView : Gui2View
{
    public Gui2Button BackButton;

    private List<StackItem> stack = new List<StackItem>();

    public Gui2View TopView
    {
        // Gives the view of the newest entry, which is null for entries pushed by PushAction.
        get { return stack.Count > 0 ? stack.LastOrDefault().View : null; }
    }

    protected override void Start()
    {
        base.Start();
        BackButton.Click = Back;
    }

    public void Back()
    {
        if (stack.Count > 0)
        {
            StackItem item = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);

            // The entry's own view is hidden and its action run before the views it covered come
            // back.
            if (item.View != null) item.View.HideAnimated();
            if (item.Action != null) item.Action();

            for (int i = 0; i < item.HiddenViews.Count; i++)
            {
                item.HiddenViews[i].ShowAnimated();
            }

            if (stack.Count == 0)
            {
                Play("Outro");
            }
        }
    }

    public void PushAction(System.Action action, params Gui2View[] hideViews)
    {
        Push(null, action, hideViews);
    }

    public void PushView(Gui2View view, params Gui2View[] hideViews)
    {
        Push(view, null, hideViews);
    }

    public void Push(Gui2View view, System.Action action, params Gui2View[] hideViews)
    {
        // A view already anywhere in the stack is not pushed a second time, and the call returns
        // before hiding anything. Entries with a null view are never checked this way, so the same
        // action can be pushed repeatedly.
        if (view != null)
        {
            for (int i = 0; i < stack.Count; i++)
            {
                if (stack[i].View == view)
                {
                    return;
                }
            }
        }

        List<Gui2View> views = new List<Gui2View>(hideViews.Length);

        for (int i = 0; i < hideViews.Length; i++)
        {
            // Only views visible at push time are recorded, so Back shows only those again. For
            // example, pushing with A visible and B hidden hides A and records just [A].
            if (hideViews[i].Visible)
            {
                hideViews[i].HideAnimated();
                views.Add(hideViews[i]);
            }
        }

        stack.Add(new StackItem() { Action = action, View = view, HiddenViews = views });

        if (stack.Count == 1)
        {
            Show();
            Play("Intro");
        }
    }

    public void RemoveViewFromStack(Gui2View view)
    {
        // The index moves on only when nothing was removed, so neighbouring matches are all
        // caught. Removed entries neither run their action nor restore their hidden views.
        for (int i = 0; i < stack.Count; )
        {
            if (stack[i].View == view)
            {
                stack.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    public override void Hide()
    {
        base.Hide();
        stack.Clear();
    }

    private class StackItem
    {
        public System.Action Action;
        public Gui2View View;
        public List<Gui2View> HiddenViews;
    }
}
