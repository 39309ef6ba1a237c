/*
 * Describes a reward offer through a list of Resource rewards, a Collected flag that starts false,
 * and creation, target and expire times. All of these are stored as set, with no checks between
 * them. Refresh and Clear do nothing here and are virtual so subclasses can override them.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class Incentive
    {
        private bool _collected = false;
        private List<Resource> _reward;
        private DateTime _creationTime;
        private DateTime _targetTime;
        private DateTime _expireTime;

        public Incentive()
        {
        }

        public bool Collected
        {
            get => _collected;

            set => _collected = value;
        }

        public List<Resource> Reward
        {
            get => _reward;

            set => _reward = value;
        }

        public DateTime CreationTime
        {
            get => _creationTime;

            set => _creationTime = value;
        }

        public DateTime TargetTime
        {
            get => _targetTime;

            set => _targetTime = value;
        }

        public DateTime ExpireTime
        {
            get => _expireTime;

            set => _expireTime = value;
        }

        public virtual void Refresh() { }
        public virtual void Clear() { }
    }
}
