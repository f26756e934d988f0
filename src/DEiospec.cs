/*
 * Wraps a list of IOSpec items so that one list can be read in several ways. An indexed item comes
 * back as a DEiospec holding just that one item. The resource devices come back as a DEresource
 * and the I/O names as a DEioname, each built over the same list. The string form joins each
 * item's ToString with ", ", and both IOSpec and DefaultEvaluation return that string.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
	public class DEiospec : TallyConsoleApplication.DEobject
	{
		List<IOSpec> _iospec;   // collection of one or more resource specifications

		public DEiospec(IOSpec iospec)
		{
			_iospec = new List<IOSpec>();
			_iospec.Add(iospec);
		}
		public DEiospec(string iospec)
		{
			_iospec = new List<IOSpec>();
			_iospec.Add(new IOSpec(iospec));
		}
		public DEiospec(List<IOSpec> iospec)
		{
			// Only the reference is stored, so later changes the caller makes to this list show up
			// here.
			_iospec = iospec;
		}

		// data extraction dependent access to an item of resource list
		public override DEobject this[int idx]
		{
			get
			{
				// An out-of-range index gives null, and GetIOSpec passes that null on to its
				// caller.
				if (idx >= 0 && idx < _iospec.Count)
				{
					return new DEiospec(_iospec[idx]);
				}
				else
				{
					return null;
				}
			}
		}
		public override DEiospec GetIOSpec(int idx)
		{
			// The indexer only ever builds a DEiospec or returns null, so this cast always holds.
			return (DEiospec)this[idx];
		}
		public override DEioname GetIOName()
		{
			return new DEioname(_iospec);
		}
		public override DEresource GetResource()
		{
			// return a DEresource that contains all of the Resource devices in _iospec
			return new DEresource(_iospec);
		}
		public override string ToString()
		{
			string rstring = "";

			foreach (IOSpec io in _iospec)
			{
				// Specs "A" and "B" give "A, B", and an empty list gives "".
				if (rstring.Length > 0)
				{
					rstring += ", ";
				}
				rstring += io.ToString();
			}

			return rstring;
		}
		public override string Resource
		{
			get { return new DEresource(_iospec).ToString(); }
		}
		public override string IOName
		{
			get { return new DEioname(_iospec).ToString(); }
		}
		public override string IOSpec
		{
			get { return ToString(); }
		}
		public override string DefaultEvaluation
		{
			get { return IOSpec; }
		}
	}
}
