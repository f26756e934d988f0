/*
 * Gives a global expression's name and expression text only while some table in
 * Tables.extendedGlobalExpList still contains that expression object. A null expression, or one
 * that no table holds, gives null for both.
 */
using System;

namespace TallyConsoleApplication
{
	public class DEsubroutine : TallyConsoleApplication.DEobject
	{
		GlobalExpression _ce;

		public DEsubroutine(GlobalExpression ce)
		{
			_ce = ce;
		}

		public override string Name
		{
			get
			{
				if (_ce != null)
				{
					foreach (ExtendedGlobalTable xget in Tables.extendedGlobalExpList)
					{
						if (xget.globalExpressionTableEntries.Contains(_ce))
						{
							return _ce.Name;
						}
					}
				}

				return null;
			}
		}
		public override string Content1
		{
			get
			{
				if (_ce != null)
				{
					foreach (ExtendedGlobalTable xget in Tables.extendedGlobalExpList)
					{
						if (xget.globalExpressionTableEntries.Contains(_ce))
						{
							return _ce.Expression;
						}
					}
				}

				return null;
			}
		}
	}
}
