/*
 * Presents one router or switcher input or output, given as an IOSpec plus a node-type string. The
 * string views (Resource, IOSpec, IOName and their object forms) come from a DEiospec holding that
 * one spec. The name views look up the matching ResourceItemIO through GetResourceItem instead.
 * Each name getter repeats that lookup and stores the result in ri before reading it, so the
 * current table contents are used on every read. Long falls back to Short, Short falls back to
 * IOName, and each style getter maps its configured style to one of these.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
	public class DEsrcdest : TallyConsoleApplication.DEobject
	{
		ResourceItemIO ri;
		DEiospec _iospec;
		IOSpec _resourceInOutTarget;
		string _nodeType;

		public DEsrcdest(IOSpec resourceInOutTarget, string nodeType)
		{
			_resourceInOutTarget = resourceInOutTarget; // operating memory is directly tied to the device type.  The index in the router / switcher configuration table does not provide easy device type lookup.
			// _nodeType must be set before GetResourceItem runs below, because that method
			// branches on it.
			_nodeType = nodeType;
			_iospec = new DEiospec(resourceInOutTarget);
			// Every name getter replaces ri before reading it, so this value only lasts until the
			// first read.
			ri = GetResourceItem(_resourceInOutTarget);
		}

		protected ResourceItemIO GetResourceItem(IOSpec iospec)
		{
			ResourceItemIO rioItem = null;

			// A spec that fails its format check skips the lookup and gives null.
			if (iospec.IsValidFormat())
			{
				TopologyObject swrt = null;
				swrt = Tables.GetSwitcherRouterEntry(iospec.ResourceDevice);
				if (swrt != null)
				{
					// Only the exact strings "ResourceItemIn" and "ResourceItemOut" start a
					// lookup, and any other node type gives null.
					if (_nodeType == "ResourceItemIn")
					{
						// The device entry is indexed by the spec's Level, and the item is then
						// looked up by the spec's IO.
						rioItem = Tables.GetResourceInputItem(swrt[iospec.Level], iospec.IO);
					}
					else if (_nodeType == "ResourceItemOut")
					{
						rioItem = Tables.GetResourceOutputItem(swrt[iospec.Level], iospec.IO);
					}
				}
			}

			return rioItem;
		}

		public override string Name
		{
			get
			{
				ri = GetResourceItem(_resourceInOutTarget);

				if (ri != null)
				{
					return ri.GetFallbackName();
				}
				else
				{
					// With no configured item but a known device, a temporary ResourceItemIO named
					// after the spec's IO is built, so GetFallbackName can still give a name.
					TopologyObject swrt = Tables.GetSwitcherRouterEntry(_resourceInOutTarget.ResourceDevice);
					if (swrt != null)
					{
						ResourceDevice rd = new ResourceDevice(swrt, _resourceInOutTarget.Level);
						ResourceItemIO item = new ResourceItemIO(rd);
						item.Name = _resourceInOutTarget.IO;
						// Any node type other than "ResourceItemIn" is treated as an output here.
						item.IOType = (_nodeType == "ResourceItemIn") ? ResourceItemType.INPUT : ResourceItemType.OUTPUT;
						return item.GetFallbackName();
					}
					else
					{
						return null;
					}
				}
			}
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
		public override DEresource GetResource()
		{
			if (_iospec != null)
			{
				return _iospec.GetResource();
			}
			else
			{
				return null;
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
			get
			{
				ri = GetResourceItem(_resourceInOutTarget);

				if (ri != null)
				{
					// The order tried is LongName, then ShortName, then Name, and an empty string
					// counts as missing.
					if (!String.IsNullOrEmpty(ri.LongName))
					{
						return ri.LongName;
					}
					else if (!String.IsNullOrEmpty(ri.ShortName))
					{
						return ri.ShortName;
					}
					else
					{
						return ri.Name;
					}
				}
				else
				{
					// With no item, Short in turn gives IOName.
					return Short;
				}
			}
		}
		public override string Short
		{
			get
			{
				ri = GetResourceItem(_resourceInOutTarget);

				if (ri != null)
				{
					if (!String.IsNullOrEmpty(ri.ShortName))
					{
						return ri.ShortName;
					}
					else
					{
						return IOName;
					}
				}
				else
				{
					return IOName;
				}
			}
		}
		public override string StyleA
		{
			get
			{
				ri = GetResourceItem(_resourceInOutTarget);

				if (ri != null)
				{
					// An unset style (the enum default) gives IOName, the same as SECONDARY.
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
					else if (s == default(ResourceItemStyle))
					{
						return IOName;
					}
					else if (s == ResourceItemStyle.STYLE_B && ResourceItem.GetItemStyle(ri.StyleB) != ResourceItemStyle.STYLE_A)
					{
						return StyleB;
					}

					// Any other style, such as STYLE_A set on StyleA itself, gives null.
					return null;
				}
				else
				{
					return null;
				}
			}
		}
		public override string StyleB
		{
			get
			{
				ri = GetResourceItem(_resourceInOutTarget);

				if (ri != null)
				{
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
					else if (s == ResourceItemStyle.STYLE_A)
					{
						// StyleB has no guard of its own, because the STYLE_B check in StyleA ends
						// the cycle.
						return StyleA;
					}
					else if (s == default(ResourceItemStyle))
					{
						return IOName;
					}

					return null;
				}
				else
				{
					return null;
				}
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
				return _iospec[idx].IOName;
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
