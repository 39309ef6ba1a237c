/*
 * Event data carrying the Tab that was clicked, filled in by TabSet.
 */
using System;

public class TabEventArgs : EventArgs
{
    #region TabEventArgs fields

    public TabEventArgs() {
    }

    public Tab Tab {
        get;
        set;
    }

    #endregion
}
