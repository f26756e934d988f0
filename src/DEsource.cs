using System.Collections.Generic;
using System.Diagnostics.Contracts;

// Summary of parameter usage wildcards expression
//
// <expression>					<meaning>
// ------------------------------------------------------------------
// %CS->Name(*)					- the long name of the source
// %CS->Name(0)					- the short name of the source
// %CS->Name(1)					- the IO name of the source
// %CS->Name(style_a)			- the defined style_a
// %CS->Name(style_b)			- the defined style_b
// %CS->IOSpec					- the complete iospec of the source
// %CS->IOSpec(0)				- assuming multiple spec items are in the iospec string,
//									this param contains IO::Device of the 1st item (idx 0)
// %CS->IOSpec(1)				- may be default or 2nd item (idx 1) in a multiple item list
// %CS->Resource				- the [multiple] device(s) of the resource iospec
// %CS->IOName					- the I/O name of the source
// %CS->Resource(0)				- the first Resource device (if multiple devices are specified)
// %CS->Resource(1)				- the second Resource device (etc)
// %CS->IOName(0)				- the 1st I/O name
// %CS->IOName(1)				- 2nd I/O name (etc)
// %CS->Resource->Name(*)		- resource device long (verbose) name, or if not available, its device name
// %CS->Resource->Name(0)		- same as name(*) except resource device short name or looks up IO for short
// %CS->Resource->Name(2)		- resource device short name or looks up IO for short
// %CS->Resource->IOSpec		- the iospec of the selected resource device(s) - same as IOSpec
// %CS->Resource->IOSpec(0)		- DEiospec of the first resource device (i.e. it is supplied)
// %CS->Resource->IOName		- same as IOName (i.e. for list of DA devices used - of named resource)
// %CS->Resource->IOName(0)		- the DA device name of the 1st device constituent of a mixed resource
// %CS->Resource->Device(0)		- the 1st device of the resource spec (the device part of the DEioSpec object)
// %CS->Resource->Device(1)		- the 2nd device of the resource spec

namespace TallyConsoleApplication
{
	/// <summary>
	/// Expression object for a source; its IOSpec is always a single item naming the source on the
	/// session DA device.
	/// </summary>
	public class DEsource : TallyConsoleApplication.DEobject
	{
		ResourceItem ri;
		DEiospec _iospec;

		Source _src;

		public DEsource(Source src)
		{
			_src = src;
			// The cast runs before the null check, so a null source still gives a null ri and a
			// null _iospec.
			ri = src;

			// Create a new IOSpec item to refer to the named resource
			if (src != null)
			{
				List<IOSpec> _ios = new List<IOSpec>();
				frmTallySystem.GetGridView(GridType.SOURCE);
				// The spec has the form "<DADeviceName>::<source name>".
				_ios.Add(new IOSpec(Session.DADeviceName + "::" + src.Name));
				_iospec = new DEiospec(_ios);
			}
		}

		public override string Name
		{
			get
			{
				if (_src != null)
				{
					return _src.GetFallbackName();
				}
				else
				{
					return null;
				}
			}
		}

		public override DEresource GetResource()
		{
			// Like the other accessors, a null source gives null here.
			if (_iospec == null)
			{
				return null;
			}
			return _iospec.GetResource();
		}
		public override string Resource
		{
			get
			{
				if (_iospec != null)
				{
					return _iospec.Resource;
				}
				else
				{
					return null;
				}
			}
		}
		public override string IOSpec
		{
			get
			{
				if (_iospec != null)
				{
					return _iospec.ToString();
				}
				else
				{
					return null;
				}
			}
		}
		/// <summary>
		/// A missing spec yields an empty DEiospec rather than null, so chained calls stay usable.
		/// </summary>
		public override DEiospec GetIOSpec()
		{
			if (_iospec != null)
			{
				return _iospec;
			}
			else
			{
				return new DEiospec("");
			}
		}

		public override DEioname GetIOName()
		{
			if (_iospec != null)
			{
				return _iospec.GetIOName();
			}
			else
			{
				return new DEioname(new List<IOSpec>());
			}
		}
		public override string IOName
		{
			get
			{
				if (_iospec != null)
				{
					return _iospec.IOName;
				}
				else
				{
					return null;
				}
			}
		}
		public override string Long
		{
			// Long and Short give null when the source was null.
			get { return ri != null ? ri.LongName : null; }
		}
		public override string Short
		{
			get { return ri != null ? ri.ShortName : null; }
		}
		public override string StyleA
		{
			get
			{
				// Style values pick which name form to return; an unset style falls back to the IO
				// name.
				if (ri == null)
				{
					return null;
				}
				ResourceItemStyle s = ResourceItem.GetItemStyle(ri.StyleA);
				if (s == ResourceItemStyle.LONG_NAME)
				{
					return Long;
				}
				else if (s == ResourceItemStyle.SHORT_NAME)
				{
					return Short;
				}
				else if (s == ResourceItemStyle.SECONDARY)
				{
					return IOName;
				}
				else if(s == default(ResourceItemStyle))
				{
					return IOName;
				}
				else if (s == ResourceItemStyle.STYLE_B && ResourceItem.GetItemStyle(ri.StyleB) != ResourceItemStyle.STYLE_A)
				{
					return StyleB;
				}

				return null;
			}
		}
		public override string StyleB
		{
			get
			{
				if (ri == null)
				{
					return null;
				}
				ResourceItemStyle s = ResourceItem.GetItemStyle(ri.StyleB);
				if (s == ResourceItemStyle.LONG_NAME)
				{
					return Long;
				}
				else if (s == ResourceItemStyle.SHORT_NAME)
				{
					return Short;
				}
				else if (s == ResourceItemStyle.SECONDARY)
				{
					return IOName;
				}
				else if(s == ResourceItemStyle.STYLE_A)
				{
					return StyleA;
				}
				else if (s == default(ResourceItemStyle))
				{
					return IOName;
				}

				return null;
			}
		}
		public override DEiospec GetIOSpec(int idx)
		{
			if (_iospec != null)
			{
				return _iospec.GetIOSpec(idx);
			}
			else
			{
				return new DEiospec("");
			}
		}
		public override string GetIOName(int idx)
		{
			if (_iospec != null)
			{
				// An out-of-range idx makes the indexer return null, so null is returned.
				var item = _iospec[idx];
				return item != null ? item.IOName : null;
			}
			else
			{
				return null;
			}
		}
		public override string DefaultEvaluation
		{
			get { return IOSpec; }
		}
	}
}
