/*
 * Holds TSISystem entries; Clone is shallow, and CopyTo appends clones of every entry without
 * clearing the target.
 */
namespace TallyConsoleApplication 
{
	public class TSITable : Table
	{
		#region clone methods
		public override Table Clone()
		{
			return (Table)MemberwiseClone();
		}

		public override void CopyTo(Table t)
		{
			foreach (TableEntry te in this.TableEntries)
			{
				t.TableEntries.Add((TSISystem)te.Clone());
			}
		}
		#endregion
	}



} // namespace
