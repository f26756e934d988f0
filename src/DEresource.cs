/*
 * Holds a list of IOSpec items and shows only their resource-device parts, joined with ", ". That
 * joined string is also the default evaluation, and indexing wraps one item in a new DEresource.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
	public class DEresource : DEobject
	{
		List<IOSpec> _iospec;   // collection of one or more resource specifications

		public DEresource(List<IOSpec> iospec)
		{
			_iospec = iospec;
		}
		public DEresource(IOSpec iospec)
		{
			_iospec = new List<IOSpec>();
			_iospec.Add(iospec);
		}


		// data extraction dependent access to an item of resource list
		public override DEobject this[int idx]
		{
			get
			{
				// A null list or an out-of-range index makes the indexer return null.
				if ((_iospec != null) && (idx >= 0 && idx < _iospec.Count))
				{
					return new DEresource(_iospec[idx]);
				}
				else
				{
					return null;
				}
			}
		}
		public override string ToString()
		{
			string rstring = "";

			foreach (IOSpec io in _iospec)
			{
				if (rstring.Length > 0)
				{
					rstring += ", ";
				}
				// Only the device part of each spec is appended, so the IO and Level parts never
				// appear.
				rstring += io.ResourceDevice;
			}

			return rstring;
		}
		public override string DefaultEvaluation
		{
			get { return ToString(); }
		}
	}
}
