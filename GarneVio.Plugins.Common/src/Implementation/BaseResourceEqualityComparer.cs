/*
 * Treats two resources as equal when they share the runtime type and their Data and Description
 * match ignoring case; a null Description matches only another null.
 */
using System;
using System.Collections.Generic;
using GarneVio.DomainObjects.Plugins;

namespace GarneVio.Plugins.Common.Implementation
{
    public class BaseResourceEqualityComparer : IEqualityComparer<BaseResourceDo>
    {
        public bool Equals(BaseResourceDo x, BaseResourceDo y)
        {
            return x.GetType() == y.GetType() && x.Data.Equals(y.Data, StringComparison.OrdinalIgnoreCase)
                && string.Equals(x.Description, y.Description, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Both parts use case-insensitive hashes, so resources equal under Equals always hash the
        /// same. A null Description makes the result 0.
        /// </summary>
        public int GetHashCode(BaseResourceDo obj)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Data)
                & (obj.Description == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Description));
        }
    }
}
