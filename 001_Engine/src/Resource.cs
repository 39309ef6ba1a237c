/*
 * Resource pairs a name with a double amount. ResourceEx adds list helpers that total amounts by
 * exact or substring name and pick one weighted entry at random.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class Resource
    {
        private string name;
        private double count;
        public Resource() { }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Double Count
        {
            get { return count; }
            set { count = value; }
        }
    }

    public static class ResourceEx
    {
        /// <summary>
        /// Exact, case-sensitive name match that adds every matching entry, so duplicates
        /// accumulate; an empty list gives 0.
        /// </summary>
        public static double SumResource(this List<Resource> resources, string name)
        {
            double amount = 0;

            foreach (Resource resource in resources)
            {
                if (resource.Name == name)
                {
                    amount += resource.Count; 
                }
            }

            return amount;
        }

        /// <summary>
        /// Substring match, so "Jackpot" totals both "MiniJackpot" and "GrandJackpot"; an entry
        /// with a null Name throws.
        /// </summary>
        public static double FuzzySumResource(this List<Resource> resources, string partialName)
        {
            double amount = 0;

            foreach (Resource resource in resources)
            {
                if (resource.Name.Contains (partialName))
                {
                    amount += resource.Count; 
                }
            }

            return amount;
        }

        /// <summary>
        /// Resource that you are picking should have weight assigned to it
        /// </summary>
        /// <returns>The random.</returns>
        /// <param name="resources">Resources.</param>
        /// <param name="rand">Rand.</param>
        public static WeightedResource PickRandom(this List<WeightedResource> resources, Random rand)
        {
            // Pool
            double weightTotal = 0;

            foreach (WeightedResource resource in resources)
            {
                weightTotal += resource.Weight;
            }

            // Pick a random item based on it's probability
            double pickPoint = rand.NextDouble() * weightTotal;

            // Same subtract-as-you-go walk as a cumulative weight table. Index 0 is the fallback
            // when nothing qualifies, and an empty list throws at the return.
            int indexPicked = 0;
            for (int i = 0; i < resources.Count; i++)
            {
                if (pickPoint < resources[i].Weight)
                {
                    indexPicked = i;
                    break;
                }

                pickPoint -= resources[i].Weight;
            }

            return resources[indexPicked];
        }
    }
}
