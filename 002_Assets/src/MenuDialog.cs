/*
 * Drives the settings menu. Start wires every button, and Init records whether the menu came from
 * the lobby or a slot machine before refreshing toggles and layout. Toggle buttons flip flags on
 * the current user, raise OnSoundSettingsChanged or OnTournamentSettingsChanged where relevant,
 * and redraw their on/off pair through UpdateButtonStates. Action buttons go through RaiseClick,
 * which closes the dialog and then reports the chosen ClickAction to OnClick subscribers.
 * UpdateMenuRows hides rows by source and experiment flags and stacks the rest from the top down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carries the chosen menu action to OnClick subscribers.
/// </summary>
public class MenuEventArgs : EventArgs
{
    public ClickAction ClickAction { get; set; }
}
public class MenuDialog : DialogView
{
    public const string MENU_SRC_LOBBY = "lobby";
    public const string MENU_SRC_SLOTMACHINE = "slotmachine";

    public tk2dUIItem MapButton;
    public tk2dUIItem PurchaseButton;
    public GameObject SaleSticker;
    public tk2dTextMesh SalePercentageDiscount;
    public tk2dUIItem HelpButton;
    public tk2dUIItem CloseButton;
    public tk2dUIItem SupportButton;
    public tk2dUIItem MoreGamesButton;
    public tk2dUIItem MuteSound;
    public tk2dUIItem MuteMusic;
    public tk2dUIItem MuteSoundGray;
    public tk2dUIItem MuteMusicGray;
    public tk2dUIItem QuickTournamentOn;
    public tk2dUIItem QuickTournamentOff;
    public tk2dUIItem QuickTournamentRow;

    public tk2dUIItem QuickSpinOnButton;
    public tk2dUIItem QuickSpinOffButton;
    public tk2dUIItem QuickSpinRow;

    public List<tk2dUIItem> MenuRows;

    /// <summary>
    /// Init sets this to MENU_SRC_LOBBY or MENU_SRC_SLOTMACHINE. The layout only differs when it
    /// equals the lobby value.
    /// </summary>
    private string Source;

    /// <summary>
    /// Local Y of the first visible row; each later row sits MenuButtonHeight lower.
    /// </summary>
    private float MenuButtonStartingY = 147;
    private float MenuCloseButtonStartingY = 114;
    private float MenuButtonHeight = 55f;

    public event EventHandler<MenuEventArgs> OnClick;
    public event Action OnSoundSettingsChanged;
    public event Action OnTournamentSettingsChanged;

    void Start()
    {
        MapButton.OnClick += MapButton_OnClick;
        PurchaseButton.OnClick += PurchaseButton_OnClick;
        HelpButton.OnClick += HelpButton_OnClick;
        CloseButton.OnClick += CloseButton_OnClick;
        SupportButton.OnClick += SupportButton_OnClick;
        MuteSound.OnClick += MuteSound_OnClick;
        MuteMusic.OnClick += MuteMusic_OnClick;
        // The gray variants share the same handlers, so tapping either half of a pair toggles the
        // same setting.
        MuteSoundGray.OnClick += MuteSound_OnClick;
        MuteMusicGray.OnClick += MuteMusic_OnClick;
        QuickSpinOnButton.OnClick += QuickSpin_OnClick;
        QuickSpinOffButton.OnClick += QuickSpin_OnClick;
        QuickTournamentOn.OnClick += QuickTournamentButton_OnClick;
        QuickTournamentOff.OnClick += QuickTournamentButton_OnClick;
        UpdateButtonStates();
    }

    public void Init(string source)
    {
        Source = source;
        UpdateButtonStates();
        UpdateMenuRows();
    }

    /// <summary>
    /// Each pair shows exactly one member, matching the user's current flag. The tournament pair is
    /// hidden entirely unless the Tournaments experiment equals 1.
    /// </summary>
    public void UpdateButtonStates()
    {
        if (UserManager.Instance.User.MuteMusic)
        {
            MuteMusic.gameObject.SetActive(false);
            MuteMusicGray.gameObject.SetActive(true);
        }
        else
        {
            MuteMusic.gameObject.SetActive(true);
            MuteMusicGray.gameObject.SetActive(false);
        }

        if (UserManager.Instance.User.MuteSound)
        {
            MuteSound.gameObject.SetActive(false);
            MuteSoundGray.gameObject.SetActive(true);
        }
        else
        {
            MuteSound.gameObject.SetActive(true);
            MuteSoundGray.gameObject.SetActive(false);
        }

        if (UserManager.Instance.GetExperiment("Tournaments") == 1)
        {
            if (UserManager.Instance.User.TournamentsDisabled)
            {
                QuickTournamentOn.gameObject.SetActive(false);
                QuickTournamentOff.gameObject.SetActive(true);
            }
            else
            {
                QuickTournamentOn.gameObject.SetActive(true);
                QuickTournamentOff.gameObject.SetActive(false);
            }
        }
        else
        {
            QuickTournamentOn.gameObject.SetActive(false);
            QuickTournamentOff.gameObject.SetActive(false);
        }

        if (UserManager.Instance.User.QuickAutoSpin)
        {
            QuickSpinOnButton.gameObject.SetActive(true);
            QuickSpinOffButton.gameObject.SetActive(false);
        }
        else
        {
            QuickSpinOnButton.gameObject.SetActive(false);
            QuickSpinOffButton.gameObject.SetActive(true);
        }

        SaleSticker.gameObject.SetActive(SaleManager.Instance.ActiveSale != null);
        // PercentageDiscount is a fraction scaled to percent, so 0.5 renders as 50% with OFF on
        // the next line. With no sale it falls back to 0 while the sticker is hidden. Commit
        // applies the new text to the mesh.
        SalePercentageDiscount.text = string.Format("{0}%\nOFF", SaleManager.Instance.ActiveSale != null ? SaleManager.Instance.ActiveSale.PercentageDiscount * 100 : 0);
        SalePercentageDiscount.Commit();
    }

    /// <summary>
    /// Hidden rows do not advance currentOffset, so visible rows pack with no gaps. From a slot
    /// machine the rows land at Y 147, 92, 37 and so on. From the lobby everything shifts down 100:
    /// the close button moves from 114 to 14 and the first row sits at 47.
    /// </summary>
    public void UpdateMenuRows()
    {

        float currentOffset = 0;
        float additionalOffset = 0;
        if(Source == MENU_SRC_LOBBY)
        {
            additionalOffset = 100;
        };

        CloseButton.transform.localPosition = new Vector3(CloseButton.transform.localPosition.x, MenuCloseButtonStartingY - additionalOffset, CloseButton.transform.localPosition.z);

        foreach (tk2dUIItem item in MenuRows)
        {
            // In the lobby the map, help and quick-spin rows are always hidden, whatever the
            // experiments say.
            if ((item == MapButton || item == HelpButton || item == QuickSpinRow) && Source == MENU_SRC_LOBBY)
            {
                item.gameObject.SetActive(false);
                continue;
            }

            if (UserManager.Instance.GetExperiment("QuickAutospin") != 1 && item == QuickSpinRow)
            {
                item.gameObject.SetActive(false);
            }
            else if (UserManager.Instance.GetExperiment("Tournaments") != 1 && item == QuickTournamentRow)
            {
                item.gameObject.SetActive(false);
            }
            else if (item == MoreGamesButton && !item.gameObject.activeSelf)
            {
                item.gameObject.SetActive(false);
            }
            else
            {
                item.gameObject.SetActive(true);
				
                Vector3 pos = item.transform.localPosition;
                pos.y = MenuButtonStartingY - (currentOffset * MenuButtonHeight) - additionalOffset;
                item.transform.localPosition = pos;
                currentOffset++;
            }
        }
    }

    void MuteMusic_OnClick()
    {
        // Flips the stored flag, lets listeners apply it, then redraws the toggle pair.
        UserManager.Instance.User.MuteMusic = !UserManager.Instance.User.MuteMusic;
        AudioSource[] sources = (AudioSource[])FindObjectsOfType(typeof(AudioSource));

        if (OnSoundSettingsChanged != null)
        {
            OnSoundSettingsChanged();
        }

        UpdateButtonStates();
    }

    void MuteSound_OnClick()
    {
        UserManager.Instance.User.MuteSound = !UserManager.Instance.User.MuteSound;
        UpdateButtonStates();

        if (OnSoundSettingsChanged != null)
        {
            OnSoundSettingsChanged();
        }
    }

    void SupportButton_OnClick()
    {
        RaiseClick(ClickAction.Support);
    }

    void MapButton_OnClick()
    {
        RaiseClick(ClickAction.Map);
    }

    void PurchaseButton_OnClick()
    {
        RaiseClick(ClickAction.Purchase);
    }

    void HelpButton_OnClick()
    {
        RaiseClick(ClickAction.Help);
    }

    void QuickTournamentButton_OnClick()
    {
        // Flips the user's opt-out flag, so the On button shows when TournamentsDisabled is false.
        UserManager.Instance.User.TournamentsDisabled = !UserManager.Instance.User.TournamentsDisabled;
        if (OnTournamentSettingsChanged != null)
        {
            OnTournamentSettingsChanged();
        }
        UpdateButtonStates();
    }

    void QuickSpin_OnClick()
    {
        // Only the stored flag and the button pair change; no event is raised for quick spin.
        UserManager.Instance.User.QuickAutoSpin = !UserManager.Instance.User.QuickAutoSpin;
        UpdateButtonStates();
    }

    void CloseButton_OnClick()
    {
        RaiseClick(ClickAction.Close);
    }

    /// <summary>
    /// The menu is closed before any OnClick subscriber runs.
    /// </summary>
    private void RaiseClick(ClickAction action)
    {
        OnClose();

        if (OnClick != null)
        {
            OnClick(this, new MenuEventArgs { ClickAction = action });
        }
    }

    /// <summary>
    /// Public entry that closes the dialog; RaiseClick uses it for every action button.
    /// </summary>
    public void OnClose()
    {
        Close();
    }
}
