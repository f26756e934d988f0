using System;

namespace TallyConsoleApplication
{
	/// <summary>
	/// Summary description for StatusDeviceControlExpression.
	/// </summary>
	public class StatusDeviceControlExpression : ControlExpression, ICloneable
	{

		#region ICloneable Members

		/// <summary>
		/// The interface call returns the same copy as the typed Clone.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		///  Returns a copy of this ControlExpression.
		/// </summary>
		/// <returns></returns>
		public override ControlExpression Clone()
		{
			// The base copy gives the clone its own rich edit boxes.
			return base.Clone();
		}

		/// <summary>
		/// Copies this type definition to an existing TableEntry.
		/// </summary>
		/// <param name="e"></param>
		public override void CopyTo(TableEntry e)
		{
			// Adds nothing to the base copy.
			base.CopyTo (e);
		}


		#endregion

		/// <summary>
		/// Lists and combo boxes that show items by ToString display the Name.
		/// </summary>
		public override string ToString()
		{
			return this.Name;
		}
	}
}
