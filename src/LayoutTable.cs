/*
 * Represents a layout table entry whose primary key is simply its Name. It owns a LayoutGrid that
 * is created with a reference back to this table. Clone and CopyTo hand the grid over by
 * reference, so the source and the result share one LayoutGrid.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml.XPath;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
	/// <summary>
	/// Describes a Layout Table element.
	/// </summary>
	public class LayoutTable : TableEntry, ICloneable, ITableEntry
	{
		protected LayoutGrid _layout;

		public          LayoutTable()
		{
			// The grid is built once per instance and is given this table as its owner.
			_layout = new LayoutGrid( this );
		}

		object ICloneable.Clone()
		{
			return Clone(); // Covariant method return types.
		}

		/// <summary>
		/// Clones the current instance of LayoutTable class
		/// </summary>
		/// <returns>The cloned object</returns>
		public virtual LayoutTable Clone()
		{
			// MemberwiseClone makes a shallow copy, so the clone points at the same LayoutGrid
			// object and carries the same _pkType value.
			return (LayoutTable) MemberwiseClone();
		}

		/// <summary>
		/// The cast throws InvalidCastException unless e is a LayoutTable, and the target receives
		/// this grid's reference rather than a copy.
		/// </summary>
		public override void CopyTo( TableEntry e )
		{
			base.CopyTo( e );

			((LayoutTable)e)._layout    = _layout;
			((LayoutTable)e)._pkType    = _pkType;
		}

		public virtual string Cell
		{
			get
			{
				return "View";
			}
		}

		public virtual LayoutGrid Layout
		{
			get 
			{
				return _layout;
			}
		}

		/// <summary>
		/// Starts as NAME, and within this class only CopyTo writes it, onto another instance.
		/// </summary>
		private PrimaryKeyType _pkType = PrimaryKeyType.NAME;

		/// <summary>
		/// The key and Name are one value, so setting the key renames the table.
		/// </summary>
		public override string     PrimaryKey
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

		public override string ToString()
		{
			return Name;
		}
	}
}
