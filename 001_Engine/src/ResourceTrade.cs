/*
 * A trade of one resource for another.
 */
using System.Collections.Generic;

namespace Engine
{
    public class ResourceTrade
    {
        private Resource sourceResource;
        private Resource resultResource;
        public ResourceTrade() { }

        public Resource SourceResource
        {
            get { return sourceResource; }
            set { sourceResource = value; }
        }

        public Resource ResultResource
        {
            get { return resultResource; }
            set { resultResource = value; }
        }

        /// <summary>
        /// Returns deltas to apply: the source count negated so it is spent, then the result count
        /// as is. Both resources must be set, or this throws.
        /// </summary>
        public List<Resource> GenerateTradeList()
        {
            var trade = new List<Resource>();
            trade.Add(new Resource { Name = SourceResource.Name, Count = -SourceResource.Count });
            trade.Add(new Resource { Name = ResultResource.Name, Count = ResultResource.Count });
            return trade;
        }
    }
}
