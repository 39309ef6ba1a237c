/*
 * Delegate signature for tab events, taking the sender and TabEventArgs.
 */
using UnityEngine;
using Engine;

    public delegate void TabEventHandler(object sender, TabEventArgs e);
