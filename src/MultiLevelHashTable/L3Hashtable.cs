using System.Collections;

namespace MultiLevelHashTable
{
    /// <summary>
    /// Three-level table: the first and second keys lead to nested Hashtables, and the third key
    /// holds the stored value.
    /// </summary>
    public class L3Hashtable : L2Hashtable
    {

        /// <summary>
        /// Base method to add a new hashtable value to the collection
        /// </summary>
        /// <param name="firstLevelKey"></param>
        /// <param name="secondLevelKey"></param>
        /// <param name="thirdLevelKey"></param>
        /// <param name="value"></param>
        public void Add(object firstLevelKey, object secondLevelKey, object thirdLevelKey, object value)
        {
            // A null third key adds nothing. A null first or second key makes Hashtable throw
            // ArgumentNullException.
            if (thirdLevelKey != null)
            {
                object[] levelKey = new object[2] { firstLevelKey, secondLevelKey };
                Hashtable currenthashTable = _hash;
                // Walks down two levels and creates any missing inner table, so after the loop
                // currenthashTable is the table for (first, second).
                foreach (object key in levelKey)
                {
                    if (!currenthashTable.ContainsKey(key))
                    {
                        currenthashTable.Add(key, new Hashtable());
                    }
                    // Any value already stored at the first or second level must be a Hashtable,
                    // or this cast throws InvalidCastException.
                    currenthashTable =
                        (Hashtable)currenthashTable[key];
                }
                // The indexer overwrites any value already stored under the same three keys, where
                // Hashtable.Add would throw.
                currenthashTable[thirdLevelKey] = value;
            }
        }

        /// <summary>
        /// Removes the third key under every first/second pair. Missing keys are ignored.
        /// </summary>
        public void RemoveLevel3Key(object thirdLevelKey)
        {
            if (thirdLevelKey != null)
            {
                IDictionaryEnumerator e = _hash.GetEnumerator();
                while (e.MoveNext())
                {
                    Hashtable hash = (Hashtable)e.Value;
                    if (hash != null)
                    {
                        IDictionaryEnumerator e1 = hash.GetEnumerator();
                        while (e1.MoveNext())
                        {
                            Hashtable hash1 = (Hashtable)e1.Value;
                            if (hash1 != null)
                            {
                                // Only the third-level table is modified, not the two being
                                // enumerated, so both enumerators stay valid.
                                hash1.Remove(thirdLevelKey);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the third key under the given second key in every first-level table. A null
        /// second key removes nothing.
        /// </summary>
        public void RemoveLevel3Key(object secondLevelKey, object thirdLevelKey)
        {
            if (thirdLevelKey != null)
            {
                IDictionaryEnumerator e = _hash.GetEnumerator();
                while (e.MoveNext())
                {
                    Hashtable hash = (Hashtable)e.Value;
                    if (hash != null && secondLevelKey != null)
                    {
                        Hashtable hash1 = (Hashtable)hash[secondLevelKey];
                        if (hash1 != null)
                        {
                            hash1.Remove(thirdLevelKey);
                        }
                    }
                }
            }
        }

        public void RemoveLevel3Key(object firstLevelKey, object secondLevelKey, object thirdLevelKey)
        {
            if (firstLevelKey != null && thirdLevelKey != null)
            {
                Hashtable hash = (Hashtable)_hash[firstLevelKey];
                if (hash != null && secondLevelKey != null)
                {
                    Hashtable hash1 = (Hashtable)hash[secondLevelKey];
                    if (hash1 != null)
                    {
                        hash1.Remove(thirdLevelKey);
                    }
                }
            }
        }


        /// <summary>
        /// Returns null for a null or missing key at any level, so a stored null cannot be told
        /// apart from a missing entry.
        /// </summary>
        public object GetLevel3Value(object firstLevelKey, object secondLevelKey, object thirdLevelKey)
        {
            if (firstLevelKey != null && thirdLevelKey != null)
            {
                Hashtable hash = (Hashtable)_hash[firstLevelKey];
                if (hash != null && secondLevelKey != null && hash.ContainsKey(secondLevelKey))
                {
                    Hashtable hash1 = (Hashtable)hash[secondLevelKey];
                    if (hash1.ContainsKey(thirdLevelKey))
                    {
                        return hash1[thirdLevelKey];
                    }
                }
            }
            return null;
        }

        public void RenameLevel3Key(object oldKey, object newKey)
        {
            // Only string keys are renamed. Equal names are skipped because copying onto itself
            // and then removing oldKey would delete the entry.
            if (oldKey != null && newKey != null && oldKey is string && newKey is string && oldKey.ToString() != newKey.ToString())
            {
                IDictionaryEnumerator e = _hash.GetEnumerator();
                while (e.MoveNext())
                {
                    Hashtable hash = (Hashtable)e.Value;
                    if (hash != null)
                    {
                        IDictionaryEnumerator e1 = hash.GetEnumerator();
                        while (e1.MoveNext())
                        {
                            Hashtable hash1 = (Hashtable)e1.Value;
                            if (hash1 != null && hash1.ContainsKey(oldKey))
                            {
                                // Copies first, then removes. An entry already under newKey is
                                // overwritten. Only the third-level table changes, never a table
                                // being enumerated.
                                hash1[newKey] = hash1[oldKey];
                                hash1.Remove(oldKey);
                            }
                        }
                    }
                }
            }

        }
    }
}
