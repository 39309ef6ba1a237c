/*
 * Shows toast pop-ups one at a time. Queue adds a config to a list and, if nothing is showing,
 * PopNext creates a view, puts it at the config's start position and tweens it to the end position
 * over half a second. Update ends the current toast once its Duration has passed; the owner must
 * call it, since the class is not a MonoBehaviour. DismissToaster ends the current toast or
 * removes a pending one. Ending a toast slides the view back to its start position, destroys it,
 * and then shows the next queued config.
 */
using Engine;
using Holoville.HOTween;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.SlotMachineLogic
{
    /// <summary>
    /// Describes one toast. Duration defaults to zero, so unless it is set or IgnoreDuration is
    /// true, the first Update after the toast appears ends it.
    /// </summary>
    public class ToasterConfig
    {
        public ToasterConfig()
        {
            this.IgnoreDuration = false;
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public TimeSpan Duration { get; set; }
        public Vector3 StartPosition { get; set; }
        public Vector3 EndPosition { get; set; }
        public bool IgnoreDuration { get; set; }

        public ToasterView ToasterPrefabOverride { get; set; }
    }

    public class ToasterManager
    {
        public ToasterManager(ToasterView toasterPrefab)
        {
            this.ToasterPrefab = toasterPrefab;
            this.ConfigQueue = new List<ToasterConfig>();
        }

        private ToasterView ToasterPrefab { get; set; }
        private List<ToasterConfig> ConfigQueue { get; set; }
        /// <summary>
        /// The config being shown. It is null while idle and also while the last view slides out,
        /// so a Queue call during a slide-out starts the next toast at once.
        /// </summary>
        private ToasterConfig Current { get; set; }
        private DateTime StartTime { get; set; }
        /// <summary>
        /// The view still on screen, including one that is sliding out after Current was cleared.
        /// PopNext uses it to decide between removing a view and showing a new one.
        /// </summary>
        private ToasterView LastToaster { get; set; }

        public void Queue(ToasterConfig config)
        {
            this.ConfigQueue.Add(config);

            if (this.Current == null)
            {
                this.PopNext();
            }
        }

        public void Update()
        {
            if (this.Current == null)
            {
                return;
            }

            // With IgnoreDuration set, the toast stays until DismissToaster is called with its
            // config.
            if (DateTime.UtcNow - this.StartTime >= this.Current.Duration && !this.Current.IgnoreDuration)
            {
                this.PopNext();
            }
        }

        public void DismissToaster(ToasterConfig toaster)
        {
            if (this.Current == toaster)
            {
                this.PopNext();
            }
            else if (this.ConfigQueue.Contains(toaster))
            {
                this.ConfigQueue.RemoveAt(this.ConfigQueue.IndexOf(toaster));
            }
        }

        private void PopNext()
        {
            if (this.LastToaster != null)
            {
                // Nothing is current, so this view is already leaving. It is killed and destroyed
                // at once, and the call repeats to show the next queued config.
                if (this.Current == null)
                {
                    HOTween.Kill(this.LastToaster.transform);
                    UnityEngine.Object.Destroy(this.LastToaster.gameObject);
                    this.LastToaster = null;
                    this.PopNext();
                    return;
                }
                else
                {
                    HOTween.To(this.LastToaster.transform, 0.5f, new TweenParms()
                        .Prop("position", this.LastToaster.StartPosition)
                        .OnComplete(t =>
                        {
                            // Skips the cleanup if the view was already removed by the immediate
                            // branch above.
                            if (this.LastToaster != null)
                            {
                                UnityEngine.Object.Destroy(this.LastToaster.gameObject);
                                this.LastToaster = null;
                                this.PopNext();
                            }
                        }));
                }

                // Clearing Current lets Queue and DismissToaster treat the slide-out as idle time.
                // The next toast is then shown from the tween's completion.
                this.Current = null;

                return;
            }

            if (this.ConfigQueue.Count == 0)
            {
                return;
            }

            this.StartTime = DateTime.UtcNow;
            this.Current = this.ConfigQueue[0];
            this.ConfigQueue.RemoveAt(0);

            ToasterView toaster = null;
            if (this.Current.ToasterPrefabOverride != null)
            {
                toaster = GameObject.Instantiate(this.Current.ToasterPrefabOverride);
            }
            else
            {
                toaster = GameObject.Instantiate(this.ToasterPrefab);
            }

            toaster.Populate(this.Current);
            toaster.transform.position = this.Current.StartPosition;

            HOTween.To(toaster.transform, 0.5f, new TweenParms()
                .Prop("position", this.Current.EndPosition));

            this.LastToaster = toaster;
        }
    }
}
