using System;
using System.Collections.Generic;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Extension helpers for IList.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Method to clear and initialize a collection.
        /// </summary>
        /// <typeparam name="T">Generic type to define the type of item in collection.</typeparam>
        /// <param name="collection">Collection to clear and initialize.</param>
        /// <param name="newCollection">New collection items or null if collection should just be cleared.</param>
        public static void ClearAndInitialize<T>(this IList<T> collection, IList<T> newCollection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            // The list is always cleared, so passing null for newCollection just empties it.
            collection.Clear();

            if (newCollection != null)
            {
                // Items are added in the order newCollection enumerates them.
                foreach (T item in newCollection)
                {
                    collection.Add(item);
                }
            }
        }
    }
}
