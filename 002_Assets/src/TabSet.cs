/*
 * Keeps one tab of a group shown as enabled. Start subscribes to every tab's UIItem click.
 * OnTabClickInternal finds the clicked tab, enables it and disables the others through EnableTab,
 * then raises TabClick with that tab. Tabs must be filled before Start, because tabs added later
 * are not subscribed.
 */
using System.Collections.Generic;
using UnityEngine;

public class TabSet : MonoBehaviour
{
    #region Event handlers

    public event TabEventHandler TabClick;

    #endregion

    #region Tab set fields

    public List<Tab> Tabs = new List<Tab>();

    #endregion

    // Use this for initialization
    private void Start() {
        foreach (Tab current in Tabs) {
            current.UIItem.OnClickUIItem += OnTabClickInternal;
        }
    }

    // Update is called once per frame
    private void Update() {

    }

    protected virtual void OnTabClick(TabEventArgs e) {
        if (TabClick != null) {
            TabClick(this, e);
        }
    }

    public void OnTabClickInternal(tk2dUIItem clickedUIItem) {
        foreach (var tab in Tabs) {
            if (tab.UIItem == clickedUIItem) {
                TabEventArgs args = new TabEventArgs();
                args.Tab = tab;

                EnableTab(tab);

                OnTabClick(args);
            }
        }
    }

    public void EnableTab(Tab currentTab) {
        // A tab that is not in Tabs leaves every state unchanged.
        if (Tabs.Contains(currentTab)) {
            foreach (Tab current in Tabs) {
                if (current == currentTab) {
                    current.Enable();
                } else {
                    current.Disable();
                }
            }
        }
    }
}
