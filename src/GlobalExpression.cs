namespace TallyConsoleApplication
{
	/// <summary>
	/// Adds nothing to ControlExpression; it exists only as its own expression type.
	/// </summary>
	public class GlobalExpression : ControlExpression
	{
		#region construction

		public GlobalExpression()
		{}

		#endregion

	}	//end class definition GlobalExpression

}	//end namespace TallyConsoleApplication
