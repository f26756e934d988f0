/*
 * Models a tally area as a named table entry that holds one entry per tally type, each entry with
 * a primary and a backup destination list. It also defines a spec that pairs one tally type with
 * one destination. TallyArea rebuilds its tally type list from its entries' names, finds an entry
 * by name and renders all entries as text. CopyTo makes the target share the source's collections
 * by reference, while Clone builds new collections so that adding or removing items in the copy
 * leaves the original's lists unchanged. TallyAreaSpec checks its pair against the global Tables
 * when it is constructed.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
	public class TallyArea : TableEntry, ICloneable
	{
		private string _aliasName;

		private List<TallyType> _associatedTallyTypes = new List<TallyType>();
		public SortableBindingList<TallyAreaEntry> _entryTable = new SortableBindingList<TallyAreaEntry>();
		public System.Collections.Hashtable pkTallyTypesHash = new System.Collections.Hashtable();
		public System.Collections.Hashtable nameTallyTypesHash = new System.Collections.Hashtable();

		private PrimaryKeyType _pkType = PrimaryKeyType.NAME;

		public TallyArea(string _name)
		{
			Name = _name;
		}

		public TallyArea()
			: base()
		{
		}

		/// <summary>
		/// Copies references, not contents, so the target and this area then share the same lists
		/// and hashtables afterwards.
		/// </summary>
		public override void CopyTo(TableEntry e)
		{
			base.CopyTo(e);
			((TallyArea)e)._associatedTallyTypes = this._associatedTallyTypes;
			((TallyArea)e)._entryTable = this._entryTable;
			((TallyArea)e).pkTallyTypesHash = this.pkTallyTypesHash;
			((TallyArea)e).nameTallyTypesHash = this.nameTallyTypesHash;
			((TallyArea)e)._pkType = this._pkType;

			((TallyArea)e)._aliasName = this._aliasName;
		}

		#region ICloneable Members

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		public virtual TallyArea Clone()
		{
			// MemberwiseClone copies every field by reference, so the collections reset below are
			// the ones that get their own instances.
			TallyArea newObject = (TallyArea)this.MemberwiseClone();
			newObject._associatedTallyTypes = new List<TallyType>();
			newObject._entryTable = new SortableBindingList<TallyAreaEntry>();
			newObject.pkTallyTypesHash = new System.Collections.Hashtable();

			foreach (TallyType d in this._associatedTallyTypes)
			{
				// The new list holds the same TallyType objects, so only list membership is
				// independent.
				newObject._associatedTallyTypes.Add(d);
			}

			foreach (TallyAreaEntry tae in this._entryTable)
			{
				// Entries are cloned individually, so each copied entry gets its own destination
				// lists.
				newObject._entryTable.Add(tae.Clone());
			}

			System.Collections.IDictionaryEnumerator hashIter = this.pkTallyTypesHash.GetEnumerator();
			while (hashIter.MoveNext())
			{
				newObject.pkTallyTypesHash[hashIter.Key] = hashIter.Value;
			}
			return newObject;
		} //end Clone

		#endregion ICloneable methods

		#region Properties

		public override string PrimaryKey
		{
			get
			{
				return Name;
			}
			set
			{
				Name = value;
			}
		}

		public PrimaryKeyType PrimaryKeyType
		{
			get
			{
				return _pkType;
			}
		}

		public string AliasName
		{
			get
			{
				return _aliasName;
			}
			set
			{
				_aliasName = value;
			}
		}

		#endregion

		/// <summary>
		/// Null is ignored, and a type already found by List.Contains is not added a second time.
		/// </summary>
		public void AddTallyType(TallyType tt)
		{
			if (tt != null)
			{
				if (!_associatedTallyTypes.Contains(tt))
				{
					_associatedTallyTypes.Add(tt);
				}
			}
		}

		public void RemoveTallyType(TallyType tt)
		{
			if (tt != null)
			{
				_associatedTallyTypes.Remove(tt);
			}
		}

		/// <summary>
		/// Discards any types added or removed by hand and rebuilds the list from the entries'
		/// names, skipping null or empty names. It returns the internal list itself, so changes the
		/// caller makes to it affect this area.
		/// </summary>
		public List<TallyType> GetAssociatedTallyTypes()
		{
			this._associatedTallyTypes.Clear();
			foreach (TallyAreaEntry tae in _entryTable)
			{
				if (!string.IsNullOrEmpty(tae.TallyTypeName))
				{
					this.AddTallyType(new TallyType(tae.TallyTypeName));
				}
			}
			return this._associatedTallyTypes;
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Does a linear scan and returns the first entry whose name matches, or null if none does.
		/// </summary>
		public TallyAreaEntry GetTallyType(string tallyTypeName)
		{
			foreach (TallyAreaEntry tae in _entryTable)
			{
				if (tae.TallyTypeName == tallyTypeName)
				{
					return tae;
				}
			}
			return null;
		}

		public override string EntryInfo
		{
			get
			{
				// Produces one line per entry after the base info, e.g. an entry "A" with
				// destinations d1 and d2 gives "A: d1,d2"; an entry with no destinations gives "A:
				// ".
				string text = string.Format("{0}\r\n", base.EntryInfo);
				text += ("Tally Types / Destinations:\r\n");
				foreach (TallyAreaEntry tae in _entryTable)
				{
					text += tae.TallyTypeName + ": ";
					for (int i = 0; i < tae._destinationList.Count; i++)
					{
						// The comma is left off after the last destination.
						text += tae._destinationList[i] + (i + 1 == tae._destinationList.Count ? "" : ",");
					}
					text += "\r\n";
				}
				return text;
			}
		}
	}

	public class TallyAreaEntry : TableEntry, ICloneable
	{
		private TallyArea _tallyArea;

		public List<Destination> _destinationList = new List<Destination>();
		public List<Destination> _backupDestList = new List<Destination>();

		private PrimaryKeyType _pkType = PrimaryKeyType.NAME;

		public TallyAreaEntry()
			: base()
		{
		}

		public TallyAreaEntry(string ttName, TallyArea ta)
		{
			TallyTypeName = ttName;
			TallyArea = ta;
		}

		#region ICloneable Members

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// The new lists hold the same Destination objects, and _tallyArea still points to the same
		/// area as the original.
		/// </summary>
		public virtual TallyAreaEntry Clone()
		{
			TallyAreaEntry newObject = (TallyAreaEntry)this.MemberwiseClone();
			newObject._destinationList = new List<Destination>();
			newObject._backupDestList = new List<Destination>();
			foreach (Destination d in this._destinationList)
			{
				newObject._destinationList.Add(d);
			}
			foreach (Destination d in this._backupDestList)
			{
				newObject._backupDestList.Add(d);
			}
			return newObject;
		} //end Clone

		#endregion ICloneable methods

		public override void CopyTo(TableEntry e)
		{
			base.CopyTo(e);
			((TallyAreaEntry)e)._tallyArea = this._tallyArea;
			((TallyAreaEntry)e)._destinationList = this._destinationList;
			((TallyAreaEntry)e)._backupDestList = this._backupDestList;
			((TallyAreaEntry)e)._pkType = this._pkType;
		}

		#region Properties

		/// <summary>
		/// Stored in the base Name, so TallyTypeName, Name and PrimaryKey are one value.
		/// </summary>
		public string TallyTypeName
		{
			get
			{
				return Name;
			}
			set
			{
				Name = value;
			}
		}

		public override string PrimaryKey
		{
			get
			{
				return TallyTypeName;
			}
			set
			{
				TallyTypeName = value;
			}
		}

		public PrimaryKeyType PrimaryKeyType
		{
			get
			{
				return _pkType;
			}
		}

		public TallyArea TallyArea
		{
			get
			{
				return _tallyArea;
			}
			set
			{
				_tallyArea = value;
			}
		}

		#endregion
	}

	public class TallyAreaSpec
	{
		private TallyType _tallyType;
		private Destination _destination;

		private bool _valid;

		/// <summary>
		/// _valid is true only when both arguments are non-null, Tables knows a tally type with
		/// this name, and Tables.destList contains this destination.
		/// </summary>
		public TallyAreaSpec(TallyType tallyType, Destination dest)
		{
			_tallyType = tallyType;
			_destination = dest;
			if (_tallyType != null && _destination != null)
			{
				if (Tables.GetTallyType(_tallyType.Name) != null)
				{
					if (Tables.destList.Contains(dest))
					{
						_valid = true;
					}
					else
					{
						_valid = false;
					}
				}
				else
				{
					_valid = false;
				}
			}
			else
			{
				_valid = false;
			}
		}

		#region Properties

		public Destination Destination
		{
			get
			{
				if (_destination != null)
				{
					return _destination;
				}
				else
				{
					return null;
				}
			}
		}

		public TallyType TallyType
		{
			get
			{
				if (_tallyType != null)
				{
					return _tallyType;
				}
				else
				{
					return null;
				}
			}
		}

		#endregion

		/// <summary>
		/// Gives "Type::Dest" when both parts are set, only the type name if there is no
		/// destination, "::Dest" if there is no type, and an empty string if neither is set.
		/// </summary>
		public override string ToString()
		{
			string ret = "";
			if (_tallyType != null)
			{
				ret += _tallyType.Name;
			}
			if (_destination != null)
			{
				ret += "::" + _destination.Name;
			}
			return ret;
		}
	}
}
