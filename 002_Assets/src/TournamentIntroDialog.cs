/*
 * A dialog with a header, a body and one action button; the button closes the dialog and then runs
 * an optional callback given to Init.
 */
using System;
using UnityEngine;

public class TournamentIntroDialog : DialogView
{
    public tk2dTextMesh HeaderText;
    public tk2dTextMesh BodyText;
    public tk2dUIItem ActionButton;

    public Action OnAction;

    private void Start()
    {
        ActionButton.OnClick += ActionButton_Click;
    }

    public void Init(Action onAction = null)
    {
        this.OnAction = onAction;
    }

    private void ActionButton_Click()
    {
        Close();
        if (OnAction != null) OnAction();
    }
}
