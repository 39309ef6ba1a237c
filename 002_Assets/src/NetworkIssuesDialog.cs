/*
 * Shows a network-problem notice whose OK button notifies OnClose listeners first, then closes the
 * dialog.
 */
using System;
using UnityEngine;

public class NetworkIssuesDialog : DialogView
{
    public tk2dUIItem OKButton;

    public event Action OnClose;

    void Start()
    {
        OKButton.OnClick += OKButton_OnClick;
    }

    void OKButton_OnClick()
    {
        if (OnClose != null)
        {
            OnClose();
        }

        Close();
    }
}
