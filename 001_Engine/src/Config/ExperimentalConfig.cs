/*
 * Holds a list of alternative configuration objects and selects one of them by a variant index.
 * Current returns the entry at Variant, or null when the list is null or the index is at or past
 * its end. SetVariant changes the index only when CanSetVariant accepts the value, and otherwise
 * leaves the current variant unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine.Config
{
    public class ExperimentalConfig<T> where T : class
    {
        List<T> _configData;
        
        public ExperimentalConfig()
        {
            ConfigData = new List<T>();
        }

        internal List<T> ConfigData { get { return _configData; } set { _configData = value; } }
        internal int Variant { get; set; }

        public T Current
        {
            get
            {
                // Example: with two entries, Variant 2 fails the Count check and yields null
                // instead of throwing.
                if(ConfigData != null && Variant < ConfigData.Count)
                    return ConfigData[Variant];
                return null;
            }
        }

        public int VariantCount
        {
            get
            {
                return ConfigData.Count;
            }
        }

        public bool CanSetVariant(int variant)
        {
            return ConfigData != null && variant < VariantCount;
        }

        public void SetVariant(int variant)
        {
            if(!CanSetVariant(variant)) return;

            Variant = variant;
        }
    }
}
