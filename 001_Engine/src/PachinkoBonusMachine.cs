/*
 * Turns the results of a Pachinko bonus into rewards, using the buckets of a PachinkoConfig
 * supplied at construction. Buckets are found by name: GetMovingBucket and GetBottomBucket look up
 * fixed names, and LandInBucket scales the named bucket's unscaled win by the bet and the
 * multiplier. BallExpire instead pays the smallest Credits bucket, scaled by the bet alone. Each
 * result pairs the scaled Resource with the multiplier, and GetBallCount relays the config's ball
 * count.
 */
using System;

namespace Engine
{
    public class PachinkoBonusMachine : BonusMachine
    {
        private static Random RandSeed = new Random();
        private PachinkoConfig config;

        public PachinkoBonusMachine(PachinkoConfig pickConfig)
        {
            this.config = pickConfig;
        }

        public PachinkoConfig Config
        {
            get
            {
                return this.config;
            }
        }

        public PachinkoBucket GetMovingBucket()
        {
            PachinkoBucket result = config.Buckets.Find((b) => b.BucketName == "BigWin");
            return result;
        }

        public PachinkoBucket GetBottomBucket(int pos)
        {
            // Bottom bucket names are "Bottom" followed by the position, so pos 2 looks for
            // "Bottom2". List.Find returns null when no bucket has that name.
            PachinkoBucket result = config.Buckets.Find(b => b.BucketName == "Bottom" + pos);
            return result;
        }

        public PachinkoReward LandInBucket(double betAmount, int multiplier, string bucketName, User user)
        {
            // bucketName must equal a configured bucket name exactly, because string equality here
            // is case-sensitive.
            PachinkoBucket bucket = config.Buckets.Find(b => b.BucketName == bucketName);
            Resource unscalledWin = bucket.UnscaledWin;

            Resource reward;
            // Experience rewards are also scaled by the user's level ExpSpinMultiplier, and user
            // is read only on this path. For example, a count of 2 with bet 100, ExpSpinMultiplier
            // 1.5 and multiplier 3 gives 900, where a non-Exp resource gives 600.
            if (unscalledWin.Name == "Exp")
            {
                reward = new Resource
                {
                    Count = unscalledWin.Count * betAmount * user.Level.ExpSpinMultiplier * multiplier,
                    Name = unscalledWin.Name
                };
            }
            else
            {
                reward = new Resource
                {
                    Count = unscalledWin.Count * betAmount * multiplier,
                    Name = unscalledWin.Name,
                };
            }

            PachinkoReward result = new PachinkoReward
            {
                Reward = reward,
                RewardMultiplied = multiplier
            };

            return result;
        }

        /// <summary>
        /// Picks the Credits bucket with the smallest unscaled count. On a tie it keeps the first
        /// one, because only a strictly smaller count replaces it. The count is scaled by the bet
        /// only; multiplier is recorded in RewardMultiplied but not applied. At least one Credits
        /// bucket must be configured.
        /// </summary>
        public PachinkoReward BallExpire(double betAmount, int multiplier)
        {
            // Figure out which bucket with credits has the lowest win
            PachinkoBucket bucketToUse = null;

            foreach (PachinkoBucket bucket in config.Buckets)
            {
                if (bucket.UnscaledWin.Name == "Credits")
                {
                    if (bucketToUse == null || bucketToUse.UnscaledWin.Count > bucket.UnscaledWin.Count)
                    {
                        bucketToUse = bucket;
                    }
                }
            }

            // Then award that as the math
            PachinkoReward result = new PachinkoReward
            {
                Reward = new Resource
                {
                    Count = bucketToUse.UnscaledWin.Count * betAmount,
                    Name = bucketToUse.UnscaledWin.Name
                },
                RewardMultiplied = multiplier
            };

            return result;
        }

        public int GetBallCount()
        {
            return this.config.BallCount;
        }
    }
}
