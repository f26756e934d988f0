using System;
using System.Collections;
using System.Diagnostics;

namespace MultiLevelHashTable
{
  public class L2Hashtable
  {
    /// <summary>
    /// Every value here is expected to be a Hashtable. The removal, rename and count methods cast
    /// to it.
    /// </summary>
    public Hashtable _hash = new Hashtable();

    public void Clear()
    {
      _hash.Clear();
    }

    public Object this[object key]
    {
      get
      {
        return _hash[key];
      }
      set
      {
        _hash[key] = value;
      }
    }

    /// <summary>
    /// Add  -  Add an entry to the 2 level hash table
    /// </summary>
    public void Add(Object firstLevelKey, Object secondLevelKey, Object value)
    {
      Object[] procedureArgs = new Object[] { firstLevelKey };

      Hashtable curHash = _hash;

      // Walks the first-level keys in order. An existing entry is reused, and a missing one gets a
      // fresh inner table, so later Adds for the same column share it.
      foreach (Object arg in procedureArgs)
      {
        if (curHash.ContainsKey(arg))
        {
          // Throws InvalidCastException if the indexer stored a non-Hashtable under this key.
          curHash = (Hashtable)curHash[arg];
        }
        else
        {
          curHash[arg] = new Hashtable();
          curHash = (Hashtable)curHash[arg];
        }
      }

      // The last entry is the value
      curHash[secondLevelKey] = value;
    }

    /// <summary>
    /// ContainsValue  -  Returns true if a value is found for the keys in the hashtable
    /// </summary>
    public bool ContainsValue(Object firstLevelKey, Object secondLevelKey, Object value)
    {
      Hashtable curHash = _hash;

      if ((firstLevelKey != null) &&
          curHash.ContainsKey(firstLevelKey))
      {
        curHash = (Hashtable)curHash[firstLevelKey];

        if ((secondLevelKey != null) &&
            curHash.ContainsKey(secondLevelKey))
        {
          // Values are compared with Object.Equals, so a separately boxed number or an equal
          // string that is a different instance still matches.
          return Object.Equals(curHash[secondLevelKey], value);
        }
      }
      return false;
    }

    /// <summary>
    /// ContainsKey  -  Returns true if the indicated key is contained in the hashtable
    /// </summary>
    public bool ContainsKey(Object firstLevelKey)
    {
      return ((firstLevelKey != null) && _hash.ContainsKey(firstLevelKey));
    }

    /// <summary>
    /// ContainsKey  -  Returns true if the indicated key is contained in the hashtable
    /// </summary>
    public bool ContainsKey(Object firstLevelKey, Object secondLevelKey)
    {
      Hashtable curHash = _hash;

      if ((firstLevelKey != null) &&
          curHash.ContainsKey(firstLevelKey))
      {
        curHash = (Hashtable)curHash[firstLevelKey];

        // A null row key gives false rather than the exception Hashtable would throw.
        if (secondLevelKey != null)
        {
          return curHash.ContainsKey(secondLevelKey);
        }
      }
      return false;
    }

    /// <summary>
    /// RemoveRowColValue  -  Remove the Row-Col intersecting value from the hashtable
    /// </summary>
    public void RemoveRowColValue(Object rowKey, Object columnKey)
    {
      // The keys are swapped here too, because the row is a second-level key under the column.
      RemoveLevel2Key(columnKey, rowKey);
    }

    /// <summary>
    /// GetRowColValue  -  Return the Row-Col intersecting value
    /// </summary>
    public Object GetRowColValue(Object rowKey, Object columnKey)
    {
      // Columns are the first level and rows the second, so the keys are passed in swapped order.
      // A missing cell or a stored null both read as "".
      Object retVal = GetLevel2Value(columnKey, rowKey);
      if (retVal == null) return "";
      else return retVal;
    }

    /// <summary>
    /// GetLevel1Value  -  Return the first level value
    /// </summary>
    public Object GetLevel1Value(Object firstLevelKey)
    {
      if ((firstLevelKey != null) && _hash.ContainsKey(firstLevelKey))
      {
        return _hash[firstLevelKey];
      }
      return null;
    }

    /// <summary>
    /// GetLevel2Value  -  Return the second level value
    /// </summary>
    public Object GetLevel2Value(Object firstLevelKey, Object secondLevelKey)
    {
      if (firstLevelKey != null)
      {
        Hashtable curHash = (Hashtable)_hash[firstLevelKey];

        if ((curHash != null) &&
            (secondLevelKey != null) &&
            curHash.ContainsKey(secondLevelKey))
        {
          return curHash[secondLevelKey];
        }
      }
      return null;
    }

    /// <summary>
    /// RemoveRowKey  -  Remove a Row from the hashtable
    /// </summary>
    public void RemoveRowKey(Object rowKey)
    {
      RemoveLevel2Key(rowKey);
    }

    /// <summary>
    /// RemoveColKey  -  Remove a column from the hashtable
    /// </summary>
    public void RemoveColKey(Object colKey)
    {
      RemoveLevel1Key(colKey);
    }

    /// <summary>
    /// RemoveLevel1Key  -  Remove a first level key from the hashtable
    /// </summary>
    public void RemoveLevel1Key(Object key)
    {
      if (key != null)
      {
        _hash.Remove(key);
      }
    }

    /// <summary>
    /// RemoveLevel2Key  -  Remove the second-level key from all level-1 entries in the hashtable
    /// </summary>
    public void RemoveLevel2Key(Object secondLevelKey)
    {
      if (secondLevelKey != null)
      {
        // Removes the row from every column. Hashtable.Remove ignores keys that are absent.
        IDictionaryEnumerator iter = _hash.GetEnumerator();

        while (iter.MoveNext())
        {
          Hashtable curHash = (Hashtable)iter.Value;

          if (curHash != null)
          {
            curHash.Remove(secondLevelKey);
          }
        }
      }
    }

    /// <summary>
    /// RemoveLevel2Key  -  Remove the second-level key from the specified first level entries in the hashtable
    /// </summary>

    public void RemoveLevel2Key(Object firstLevelKey, Object secondLevelKey)
    {
      if (firstLevelKey != null)
      {
        Hashtable curHash = (Hashtable)_hash[firstLevelKey];

        if ((curHash != null) && (secondLevelKey != null))
        {
          curHash.Remove(secondLevelKey);
        }
      }
    }

    /// <summary>
    /// GetValueCountForRow  -  Return count of Non-null Columns per Row in hashtable
    /// </summary>
    public int GetValueCountForRow(object rowKey)
    {
      int count = 0;
      if (rowKey != null)
      {
        IDictionaryEnumerator iter = _hash.GetEnumerator();
        while (iter.MoveNext())
        {
          Hashtable curHash = (Hashtable)iter.Value;
          if ((curHash != null) &&
              (curHash.ContainsKey(rowKey)) && (curHash[rowKey] != null))
          {
            // A cell counts if it is non-null and, when it is a string, non-empty. For example,
            // cells "", null, 0 and "x" give 2.
            if (curHash[rowKey] is string)
            {
              if (!string.IsNullOrEmpty((string)curHash[rowKey]))
              {
                count++;
              }
            }
            else count++;
          }
        }
      }
      return count;
    }

    public void RenameRowKey(Object oldRowKey, Object newRowKey)
    {
      RenameLevel2Key(oldRowKey, newRowKey);
    }

    /// <summary>
    /// RenameColKey  -  Rename a col's key in the hashtable
    /// </summary>
    public void RenameColKey(Object oldColKey, Object newColKey)
    {
      RenameLevel1Key(oldColKey, newColKey);
    }

    /// <summary>
    /// RenameLevel1Key  -  Rename a first level key in the hashtable
    /// </summary>
    public void RenameLevel1Key(Object oldKey, Object newKey)
    {
      // Only distinct string keys are renamed. Any other key type is silently ignored.
      if ((oldKey != null) &&
          (newKey != null) &&
          (oldKey is string) &&
          (newKey is string) &&
          (oldKey.ToString() != newKey.ToString()) &&
          (_hash.ContainsKey(oldKey)))
      {
        // The value is copied before the old key is removed, so it is never dropped. An existing
        // entry under newKey is replaced.
        _hash[newKey] = _hash[oldKey];
        _hash.Remove(oldKey);
        Trace.Write("Dynamic column: Rename col from " + oldKey + " -> " + newKey);
      }
    }

    /// <summary>
    /// RenameLevel2Key  -  Rename the second-level key from all level-1 entries in the hashtable
    /// </summary>
    public void RenameLevel2Key(Object oldKey, Object newKey)
    {
      if ((oldKey != null) &&
          (newKey != null) &&
          (oldKey is string) &&
          (newKey is string) &&
          (oldKey.ToString() != newKey.ToString()))
      {
        // Only the inner tables change, so enumerating the outer table stays valid.
        IDictionaryEnumerator iter = _hash.GetEnumerator();

        while (iter.MoveNext())
        {
          Hashtable curHash = (Hashtable)iter.Value;

          if ((curHash != null) && curHash.ContainsKey(oldKey))
          {
            curHash[newKey] = curHash[oldKey];
            curHash.Remove(oldKey);
          }
        }
        // This is logged whenever the keys qualify, even if no row held oldKey.
        Trace.Write("Dynamic table: Renamed row key from " + oldKey + " to " + newKey);
      }
    }
  }
}
