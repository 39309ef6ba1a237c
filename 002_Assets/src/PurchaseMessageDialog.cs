using UnityEngine;
using System;

/// <summary>
/// Attached to a Dialog added to IAP Package manifest so that we can surface a simple message to the user after a purchase attempt.
/// </summary>
public class PurchaseMessageDialog : MonoBehaviour
{
    /// <summary>
    /// This value is displayed when we are processing an IAP order and awaiting a response from the store.
    /// </summary>
    public const string DefaultWaitingText =
        @"Waiting for purchase data...";

    /// <summary>
    /// This value is displayed when an order completes successfully.
    /// </summary>
    public const string DefaultSuccessText =
        @"Purchase Successful! Good luck!";

    /// <summary>
    /// This value is displayed when there is an error processing an order, probably unrelated to a user's financial credentials.
    /// </summary>
    public const string DefaultErrorText =
        @"We were unable to process your order at this time. Please check your internet connection or try again in 30 minutes.";

    /// <summary>
    /// This value is displayed when repeated orders fail within a session.
    /// </summary>
    public const string DefaultError2Text =
        @"We were unable to process your order at this time. Please check your internet connection or try again in 30 minutes.  For additional support, please contact customer service.";

    /// <summary>
    /// Gets a count of how many times this dialog has been shown in this session.
    /// </summary>
    public int TimesShown { get; private set; }

    /// <summary>
    /// Optional pointer to a button that lets the user contact customer support.
    /// </summary>
    public tk2dUIItem CustomerSupportButton;
    
    /// <summary>
    /// Optional pointer to a close button allow user acknowledgement of the message.
    /// </summary>
    public tk2dUIItem CloseButton;

    /// <summary>
    /// Required pointer to a <c>tk2dTextMesh</c> component to display purchase status or error messages.
    /// </summary>
    public tk2dTextMesh Text;

    private string SelectedPackage { get; set; }

    /// <summary>
    /// Called by Unity3D before the first <c>Update()</c>.
    /// </summary>
    private void Start()
    {
        if (CloseButton != null)
        {
            CloseButton.OnClick += CloseButton_OnClick;
        }

        if (CustomerSupportButton != null)
        {
            CustomerSupportButton.OnClick += CustomerSupportButton_OnClick;
        }
    }

    /// <summary>
    /// Called when our folks click on the <c>CloseButton</c>.
    /// </summary>
    private void CloseButton_OnClick()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Displays the specified String in the dialog window.
    /// </summary>
    /// <param name="text">The Message to be displayed.</param>
    public void Show(string text, string packageId, bool showCloseButton, bool showCustomerSupportButton)
    {
        // turn our window on in case it was off to begin with.
        gameObject.SetActive(true);
        TimesShown++;
        SelectedPackage = packageId;

        if (Text != null)
        {
            Text.text = text;
        }

        if (CloseButton != null)
        {
            CloseButton.gameObject.SetActive(showCloseButton);
        }

        if (CustomerSupportButton != null)
        {
            CustomerSupportButton.gameObject.SetActive(showCustomerSupportButton);
        }
    }

    /// <summary>
    /// Displays a message that indicates a purchase was completed successfully.
    /// </summary>
    public void ShowSuccess()
    {
        Show(DefaultSuccessText, null, true, false);
    }

    /// <summary>
    /// Displays a message while we wait for data from the Billing Store.
    /// </summary>
    public void ShowWaiting()
    {
        Show(DefaultWaitingText, null, false, false);
    }

    /// <summary>
    /// Displays an error message.
    /// </summary>
    /// <remarks>
    /// After three showings we change the wording meet the requirements
    /// for the In App Purchase system.  Showing a Close button for
    /// errors is preferred.
    /// </remarks>
    /// <param name="packageId">The id of the package (e.g., "SingleMinorPackage").</param>
    public void ShowError(string packageId)
    {
        bool showCs = TimesShown >= 3;
        string text = showCs ? DefaultError2Text : DefaultErrorText;

        Show(text, packageId, true, showCs);
    }

    /// <summary>
    /// Called when the user clicks the Customer Support button.  We pass just a little extra information along in the email
    /// to CS.
    /// </summary>
    private void CustomerSupportButton_OnClick()
    {
        try
        {
            UserManager.Instance.InvokeSupportEmail("PaymentFailure", new PurchaseFailedPayload()
            {
                PackageName = this.SelectedPackage,
                PurchaseTime = DateTime.UtcNow,
                TimeZone = System.TimeZone.CurrentTimeZone.StandardName
            });
        }
        catch
        {
            UserManager.Instance.InvokeSupportEmail("PaymentFailure", new PurchaseFailedPayload()
            {
                PackageName = this.SelectedPackage,
                PurchaseTime = DateTime.UtcNow,
                TimeZone = String.Empty
            });
        }
    }
}
