/*
 * Gives a tally area's name and its one-based position, but only while the area is in the legacy
 * or multi-CR list in Tables. The position string is the default evaluation.
 */
using System;
using System.ComponentModel;

namespace TallyConsoleApplication
{
	public class DEtallyarea : TallyConsoleApplication.DEobject
	{
		TallyArea _tallyArea;

		public DEtallyarea(TallyArea areaName)
		{
			_tallyArea = areaName;
		}
		public override string Name
		{
			get
			{
				if (_tallyArea != null)
				{
					if ((Tables.multiCRTallyAreaList.Contains(_tallyArea)) || (Tables.legacyTallyAreaList.Contains(_tallyArea)))
					{
						return _tallyArea.Name;
					}
				}

				return null;
			}
		}
		public override string Number
		{
			get
			{
				if (_tallyArea != null)
				{
					BindingList<TallyArea> areaList = null;

					// The legacy list is checked first, so an area found in both lists is numbered
					// by its legacy position.
					if (Tables.legacyTallyAreaList.Contains(_tallyArea))
					{
						areaList = Tables.legacyTallyAreaList;
					}
					else if (Tables.multiCRTallyAreaList.Contains(_tallyArea))
					{
						areaList = Tables.multiCRTallyAreaList;
					}
					if (areaList != null)
					{
						for (int i = 0; i < areaList.Count; ++i)
						{
							// Position is matched by reference identity; for example, the area at
							// index 2 gives "3", and an area not found gives null.
							if (Object.ReferenceEquals(areaList[i], _tallyArea))
							{
								return ((i + 1).ToString());
							}
						}
					}
				}

				return null;
			}
		}
		public override string DefaultEvaluation
		{
			get { return Number; }
		}
	}
}
