/*
 * Describes a control expression with no state of its own. Clone returns a shallow MemberwiseClone
 * copy, both directly and through ICloneable; CopyTo defers to the base class, and ToString shows
 * Name.
 */
using System;


namespace TallyConsoleApplication
{
	/// <summary>
	/// Summary description for StatusDeviceControlExpression.
	/// </summary>
	public class StatusDeviceControlExpression : ControlExpression, ICloneable
	{
		#region Constructors
		
		public StatusDeviceControlExpression()
		{
		}
		
		
		#endregion

		#region Methods
		
		object System.ICloneable.Clone()
		{
			return this.Clone();
		}
		
		public override ControlExpression Clone()
		{
			return (StatusDeviceControlExpression) this.MemberwiseClone();
		}
		
		#endregion

		public override void CopyTo(TableEntry e)
		{
			base.CopyTo (e);
		} 

		public override string ToString ()
		{
			return (Name);
		}
	}
}
