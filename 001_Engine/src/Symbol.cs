/*
 * Defines a reel symbol: its name and type, art and sound asset names, a payout multiplier, a
 * hidden-sync weight and a connected flag. HitSound has a side effect: a value containing "multi:"
 * is treated as a colon-separated list, and each read returns the next entry until the list runs
 * out. ResetHitCount rewinds that position, so it must be called before a fresh sequence of reads.
 * IsWild treats two type strings as wild.
 */
using System;
namespace Engine
{
    public class Symbol
    {
        /// <summary>
        /// Raw value as last set; always read through the HitSound getter, which may step through
        /// it.
        /// </summary>
        private string hitSound;
        /// <summary>
        /// Index of the last multi hit-sound entry returned. Entry 0, the text before the first
        /// colon, is never returned.
        /// </summary>
        private int hitCount;
        private string nameField;
        private string typeField;
        private string artAssetField;
        private string matchSoundField;
        private string matchAnimationField;
        private string matchAnimationTypeField;
        private string anticipationSoundField;
        private string anticipationAnimationField;
        private double multiplierField;
        private double syncHiddenWeightField;
        private bool connectedSymbolField;
        public Symbol()
        {
        }
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
        public string ArtAsset
        {
            get
            {
                return this.artAssetField;
            }
            set
            {
                this.artAssetField = value;
            }
        }
        public string MatchSound
        {
            get
            {
                return this.matchSoundField;
            }
            set
            {
                this.matchSoundField = value;
            }
        }
        public string MatchAnimation
        {
            get
            {
                return this.matchAnimationField;
            }
            set
            {
                this.matchAnimationField = value;
            }
        }
        public string MatchAnimationType
        {
            get
            {
                return this.matchAnimationTypeField;
            }
            set
            {
                this.matchAnimationTypeField = value;
            }
        }
        public string AnticipationSound
        {
            get
            {
                return this.anticipationSoundField;
            }
            set
            {
                this.anticipationSoundField = value;
            }
        }
        public string AnticipationAnimation
        {
            get
            {
                return this.anticipationAnimationField;
            }
            set
            {
                this.anticipationAnimationField = value;
            }
        }
        public double Multiplier
        {
            get
            {
                return this.multiplierField;
            }
            set
            {
                this.multiplierField = value;
            }
        }
        public double SyncHiddenWeight
        {
            get
            {
                return this.syncHiddenWeightField;
            }
            set
            {
                this.syncHiddenWeightField = value;
            }
        }
        public bool ConnectedSymbol
        {
            get
            {
                return this.connectedSymbolField;
            }
            set
            {
                this.connectedSymbolField = value;
            }
        }
        public string HitSound
        {
            get
            {
                // Given "multi:a:b", which splits into 3 parts, the first read raises hitCount to
                // 1 and returns "a", and the second returns "b". The third read finds 3 > 3 false
                // and returns null until ResetHitCount is called. Any read, even one made only to
                // inspect the value, advances the sequence.
                if (!string.IsNullOrEmpty(hitSound) && hitSound.Contains("multi:")) {
                    String[] arr = hitSound.Split(':');
                    if (arr.Length > hitCount + 1) {
                        hitCount++;
                        return arr[hitCount];
                    }
                    else return null;                    
                } else return hitSound;
            }
            set
            {
                // Setting a new value does not reset hitCount, so a multi sound set after earlier
                // reads resumes at the old position.
                hitSound = value;
            }
        }

        /// <summary>
        /// Rewinds the multi hit sound so the next HitSound read returns the first entry after the
        /// marker again.
        /// </summary>
        public void ResetHitCount() {
            hitCount = 0;
        }

        /// <summary>
        /// Exact, case-sensitive comparison; a null Type is not wild.
        /// </summary>
        public bool IsWild() {
            return Type == "Wild" || Type == "HiddenWild";
        }
    }
}
