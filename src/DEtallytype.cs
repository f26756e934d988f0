using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
	/// <summary>
	/// Tally type expression object holding the device outputs of the destinations in the matching
	/// area entry.
	/// </summary>
	public class DEtallytype : TallyConsoleApplication.DEobject
	{
		TallyType _tallyType;
		TallyArea _tallyArea;
		List<IOSpec> iospecList = new List<IOSpec>();

		public DEtallytype(TallyArea tallyArea, TallyType tallyType)
		{
			_tallyType = tallyType;
			_tallyArea = tallyArea;
			
			// the user interface must provide a mechanism to lock
			// the area selection such that incoherent combinations
			// are prevented.

			// load the iospec from the array of destinations in the named tally area type
			if (_tallyArea != null && _tallyType != null)
			{
				// Only the first entry whose tally type name matches is used; the break stops at
				// it.
				foreach (TallyAreaEntry tae in _tallyArea._entryTable)
				{
					if (tae.TallyTypeName == _tallyType.Name)
					{
						// Each destination object is a Monitor device
						foreach (Destination d in tae._destinationList)
						{
							// Null destinations are skipped, so the index of a spec may differ
							// from the destination's position.
							if (d != null)
							{
								IOSpec ios = new IOSpec(d.DeviceOutput);
								iospecList.Add(ios);
							}
						}

						break;
					}
				}
			}
		}
		public override string Name
		{
			get
			{
				// ensure tally type is unique to area
				if (_tallyType != null && _tallyArea != null)
				{
					// Legacy areas are searched first by name, then multi-CR areas.
					TallyArea ta = Tables.GetLegacyTallyArea(_tallyArea.Name);
					if (ta == null)
					{
						ta = Tables.GetMultiCRTallyArea(_tallyArea.Name);
					}
					if (ta != null)
					{
						// The name is returned only if the area's tally type hash still holds this
						// type name.
						if (ta.pkTallyTypesHash.ContainsKey(_tallyType.Name))
						{
							return _tallyType.Name;
						}
					}
				}

				return null;
			}
		}
		public override string IOSpec
		{
			get
			{
				DEiospec iospec = new DEiospec(iospecList);
				return iospec.ToString(); // concatenate any destinations to form tally type sources
			}
		}
		public override DEiospec GetIOSpec(int idx)
		{
			// An out-of-range index yields an empty DEiospec rather than null.
			if (idx >= 0 && idx < iospecList.Count)
			{
				return new DEiospec(iospecList[idx]);
			}
			else
			{
				return new DEiospec("");
			}
		}
		public override DEiospec GetIOSpec()
		{
			return new DEiospec(iospecList);
		}
		public override string IOName
		{
			get
			{
				DEioname io = new DEioname(iospecList);
				return io.ToString();
			}
		}
		public override string GetIOName(int idx)
		{
			// An out-of-range idx makes the indexer return null, so ToString here throws.
			return new DEioname(iospecList)[idx].ToString();
		}
		public override DEioname GetIOName()
		{
			return new DEioname(iospecList);
		}
		public override DEresource GetResource()
		{
			return new DEresource(iospecList);
		}
		public override string DefaultEvaluation
		{
			get { return IOSpec; }
		}
	}
}
