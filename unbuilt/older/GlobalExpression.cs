namespace TallyConsoleApplication
{
	// Tally System Console - Souce code file - 

	public class GlobalExpression : ControlExpression
	{
		/// <summary>
		/// Adds nothing to ControlExpression; it exists as a separate type.
		/// </summary>
		public GlobalExpression()
		{
		}
	}
}
