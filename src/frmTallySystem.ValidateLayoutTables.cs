/*
 * Validates the rows of the form's editable grids and colours configuration controls to show
 * whether they are valid. Row checks look at one bound object's name, and for GPI input
 * definitions also its input number. Unique checks walk the whole list and store the first row
 * index of each name in a hashtable, so a later repeat can be reported against both rows. Each
 * check builds its own ValidationResult, and every error carries the grid's exclusion page, column
 * index, row index and displayed column index. SessionValidate_LcpProfileSetupEditorRow shows the
 * sequence: InitializePassiveValidation clears the edited row and supplies the list, the row and
 * unique checks append their errors, and ShowValidationErrorsOnTable writes the messages into grid
 * cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;

using StackExchange.Redis;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : System.Windows.Forms.Form
	{
		// output ctrl expression window validate function
		private ValidationResult SessionValidate_OutputControlExpressionsTable_UniqueCheck( System.Collections.IList table )
		{
			// Walks the list once and keeps the first index seen for each non-empty name. Null or
			// empty names are skipped, so blank rows never count as duplicates. Every error raised
			// here is placed in the style column of the output control grid.
			ValidationResult errorResult = new ValidationResult(  );

			Hashtable hashTable = new Hashtable(  ); //hashtable with expression name as key, index as value;

			for ( int i = 0; i < table.Count; i++ )
			{
				// Every element is cast to ControlExpression. An element of any other type throws
				// InvalidCastException and ends the whole check.
				String expName = ( (ControlExpression)table[i] ).Name;
				if ( !String.IsNullOrEmpty( expName ) )
				{
					// Only the first occurrence of a name is stored. If a name sits on rows 1, 4
					// and 6, rows 4 and 6 are each reported against row 1, and row 1 receives one
					// entry per repeat.
					if ( hashTable.ContainsKey( expName ) ) //found duplicate error
					{
						int firstRow = (int)hashTable[expName];
						// For this reserved name, an error is raised only when the name appears a
						// second time. Only the later row is marked, and the message names the
						// first row's index.
						if ( expName == "INTERNAL_SYSTEM_STYLE_COPY" )
						{
							errorResult.AddError( outCtrlGridView.GetExclusionPageWithColumn( outCtrlStyleColumn.Index ), outCtrlStyleColumn.Index, i, outCtrlGridView._mappedColumn.DisplayedColumnIndex( outCtrlStyleColumn.Index ), "Not allowed to use the same name as internal name:" + "INTERNAL_SYSTEM_STYLE_COPY" + " on row index " + firstRow );
						} //add to the error list of both matching rows
						else
						{
							// Both rows of a pair get the same text, for example "Duplicate
							// expression name was found for row index 4 and 1", so the message
							// appears on each row.
							errorResult.AddError( outCtrlGridView.GetExclusionPageWithColumn( outCtrlStyleColumn.Index ), outCtrlStyleColumn.Index, i, outCtrlGridView._mappedColumn.DisplayedColumnIndex( outCtrlStyleColumn.Index ), "Duplicate expression name was found for row index " + i + " and " + firstRow );
							errorResult.AddError( outCtrlGridView.GetExclusionPageWithColumn( outCtrlStyleColumn.Index ), outCtrlStyleColumn.Index, firstRow, outCtrlGridView._mappedColumn.DisplayedColumnIndex( outCtrlStyleColumn.Index ), "Duplicate expression name was found for row index " + i + " and " + firstRow );
						}

					}
					else
					{
						// The index is stored as a boxed int and is read back by the (int) cast
						// above when a repeat is found.
						hashTable[expName] = i;
					}
				}
			}

			return errorResult;

		}


		//Global Expression window validate function
		private ValidationResult SessionValidate_GlobalExpressionsTable( System.Collections.IList table, int row )
		{
			// row must be a valid index into table, and the element at that row must be a
			// GlobalExpression, or the cast throws.
			ValidationResult errorResult = new ValidationResult(  );
			GlobalExpression thisRow = (GlobalExpression)table[row];

			// Emptiness is tested first, so a null name never reaches EndsWith. Only a trailing
			// space is rejected; a leading space is accepted. The else-if allows at most one name
			// error per call.
			if ( string.IsNullOrEmpty( thisRow.Name ) )
			{
				errorResult.AddError( globExpGridView.GetExclusionPageWithColumn( SubroutineNameColumn.Index ), SubroutineNameColumn.Index, row, globExpGridView._mappedColumn.DisplayedColumnIndex( SubroutineNameColumn.Index ), "No name associated with the expression" );
			}
			else if ( thisRow.Name.EndsWith( " " ) )
			{
				errorResult.AddError( globExpGridView.GetExclusionPageWithColumn( SubroutineNameColumn.Index ), SubroutineNameColumn.Index, row, globExpGridView._mappedColumn.DisplayedColumnIndex( SubroutineNameColumn.Index ), "Name cannot end with a space" );
			}

			return errorResult;
		}


		//GlobalExpressionWindow Unique check
		private ValidationResult SessionValidate_GlobalExpressionsTable_UniqueCheck( System.Collections.IList table )
		{
			// Besides repeats inside this list, the first time a name is seen it is also compared
			// with the expressions of every extended global table in
			// mainFormControl.uniqueIDPKTables.
			ValidationResult errorResult = new ValidationResult(  );

			Hashtable hashTable = new Hashtable(  ); //hashtable with expression name as key, index as value;

			for ( int i = 0; i < table.Count; i++ )
			{
				// The element is read as a ControlExpression for its name and later as a
				// GlobalExpression for the cross-table search, so each element must satisfy both
				// casts.
				String expName = ( (ControlExpression)table[i] ).Name;
				if ( !String.IsNullOrEmpty( expName ) )
				{
					// A repeat inside this list is paired with its first row, in the same way as
					// the other unique checks.
					if ( hashTable.ContainsKey( expName ) ) //found duplicate error
					{
						int firstRow = (int)hashTable[expName];
						errorResult.AddError( globExpGridView.GetExclusionPageWithColumn( SubroutineNameColumn.Index ), SubroutineNameColumn.Index, i, globExpGridView._mappedColumn.DisplayedColumnIndex( SubroutineNameColumn.Index ), "Duplicate expression name was found for row index " + i + " and " + firstRow );
						errorResult.AddError( globExpGridView.GetExclusionPageWithColumn( SubroutineNameColumn.Index ), SubroutineNameColumn.Index, firstRow, globExpGridView._mappedColumn.DisplayedColumnIndex( SubroutineNameColumn.Index ), "Duplicate expression name was found for row index " + i + " and " + firstRow );
					}
					else
					{
						// The cross-table search below runs only for a name that is not yet in
						// hashTable.
						bool found_duplicate = false;

						ExtendedGlobalTable t = null;
						// The dictionary is walked entry by entry, and each Value is cast to
						// ExtendedGlobalTable.
						IDictionaryEnumerator numerator = mainFormControl.uniqueIDPKTables.extendedGlobalTables.GetEnumerator(  );
						while ( numerator.MoveNext(  ) )
						{
							t = (ExtendedGlobalTable)numerator.Value;
							// A table whose unfiltered list contains this row's object is skipped,
							// so the row is never matched against the table it belongs to.
							if ( !t.globalExpressionTableEntries.GetUnfilteredList(  ).Contains( (GlobalExpression)table[i] ) )
							{
								foreach ( GlobalExpression exp in t.globalExpressionTableEntries.GetUnfilteredList(  ) )
								{
									// Names are compared with ordinary string equality, which is
									// case-sensitive: "Start" and "start" do not clash.
									if ( exp.Name == ( (GlobalExpression)table[i] ).Name )
									{
										// Only this row is marked, and the message names the other
										// table instead of a row index.
										errorResult.AddError( globExpGridView.GetExclusionPageWithColumn( SubroutineNameColumn.Index ), SubroutineNameColumn.Index, i, globExpGridView._mappedColumn.DisplayedColumnIndex( SubroutineNameColumn.Index ), "Duplicate expression name exists in subroutines table " + t.Name );
										found_duplicate = true;
										// The inner break stops at the first match in a table. The
										// outer break below then stops the table walk, so a row
										// gets at most one cross-table error.
										break;
									}
								}
								if ( found_duplicate )
								{
									break;
								}
							}

						}

						// A name that clashes with another table is not stored. Example: rows 0
						// and 3 are both "X", and "X" exists in table T. Row 0 gets a cross-table
						// error and is not stored, so row 3 also gets a cross-table error, and no
						// in-list pair error is raised for rows 0 and 3.
						if ( !found_duplicate )
						{
							hashTable[expName] = i;
						}
					}
				}
			}

			return errorResult;

		}



		//Validate function for monitorWall
		private ValidationResult SessionValidate_MonitorWallTable( System.Collections.IList table, int row )
		{
			// The row is cast to LayoutTable and its name is checked in the monitor wall grid's
			// name column, in the same way as the global expression row check.
			ValidationResult errorResult = new ValidationResult(  );
			LayoutTable thisRow = (LayoutTable)table[row];

			if ( string.IsNullOrEmpty( thisRow.Name ) )
			{
				errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, row, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "No name assigned to layout" );
			}
			else if ( thisRow.Name.EndsWith( " " ) )
			{
				errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, row, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "Name cannot end with a space" );
			}

			return errorResult;
		}

		/// <summary>
		/// The LCP panel layout rows report their errors in the monitor wall grid and its name
		/// column.
		/// </summary>
		private ValidationResult SessionValidate_LcpPanelLayoutTable( System.Collections.IList table, int row )
		{
			ValidationResult errorResult = new ValidationResult(  );
			// GetType is compared exactly, so a subclass of LCPPanelLayout is also turned away. In
			// that case the mismatch is logged and an empty result is returned, so the row gets no
			// errors. A null element throws here.
			if ( table[row].GetType(  ) != typeof( LCPPanelLayout ) )
			{
				// The log text includes the runtime type name of the row that was turned away.
				Trace.LogError( string.Format( "Validation handler error in {0} row type is {1} ", Utils.__FUNCTION__( "SessionValidate_LcpPanelLayoutTable" ), table[row].GetType(  ).ToString(  ) ) );
				return errorResult;
			}
			LCPPanelLayout thisRow = (LCPPanelLayout)table[row];

			if ( string.IsNullOrEmpty( thisRow.Name ) )
			{
				errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, row, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "No name assigned to layout" );
			}
			else if ( thisRow.Name.EndsWith( " " ) )
			{
				errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, row, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "Name cannot end with a space" );
			}

			return errorResult;
		}

		/// <summary>
		/// Unlike the panel check, there is no type guard here. An element that is not an
		/// LCPProfileLayout throws at the cast.
		/// </summary>
		private ValidationResult SessionValidate_LcpProfileLayoutTable( System.Collections.IList table, int row )
		{
			ValidationResult errorResult = new ValidationResult(  );
			LCPProfileLayout thisRow = (LCPProfileLayout)table[row];

			if ( string.IsNullOrEmpty( thisRow.Name ) )
			{
				errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, row, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "No name assigned to layout" );
			}
			else if ( thisRow.Name.EndsWith( " " ) )
			{
				errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, row, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "Name cannot end with a space" );
			}


			return errorResult;
		}

		/// <summary>
		/// This is the entry point for an edit in the LCP profile setup grid.
		/// InitializePassiveValidation must run first: it supplies the bound list and clears the
		/// row's old error text. When canValidate comes back false, the result has no data source
		/// and nothing is checked or shown.
		/// </summary>
		public ValidationResult SessionValidate_LcpProfileSetupEditorRow( object sender, int row )
		{
			//common part for all session changing events
			ValidationResult errorResult = InitializePassiveValidation( sender, row, out bool canValidate );
			if ( canValidate ) // we have find the row we want to validate against
			{
				// The table is the grid's bound list. The row check looks at the edited row only,
				// while the unique check scans the whole list, so an edit can add errors to other
				// rows as well.
				System.Collections.IList table = errorResult.DataSource;
				errorResult.AppendListOfErrors( SessionValidate_LcpProfileSetupTable( table, row ).GetErrorList(  ) );
				errorResult.AppendListOfErrors( SessionValidate_LcpProfileSetupTable_UniqueCheck( table ).GetErrorList(  ) );
				// Errors are written to the cells only after both error lists have been appended,
				// so one pass paints everything.
				ShowValidationErrorsOnTable( errorResult );
			}

			return errorResult;
		}

		/// <summary>
		/// Uses the same first-index scheme as the other unique checks, placing errors in the
		/// monitor wall name column. Every element must be an LCPProfileLayout.
		/// </summary>
		private ValidationResult SessionValidate_LcpProfileLayoutTable_UniqueCheck( System.Collections.IList table )
		{
			ValidationResult errorResult = new ValidationResult(  );

			Hashtable hashTable = new Hashtable(  ); //hashtable with layout name as key, index as value;


			for ( int i = 0; i < table.Count; i++ )
			{
				String layoutName = ( (LCPProfileLayout)table[i] ).Name;
				if ( !String.IsNullOrEmpty( layoutName ) )
				{
					if ( hashTable.ContainsKey( layoutName ) ) //found duplicate error
					{
						int firstRow = (int)hashTable[layoutName];
						errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, i, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "Duplicate LCP Profile name was found for row index " + i + " and " + firstRow );
						errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, firstRow, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "Duplicate LCP Profile was found for row index " + i + " and " + firstRow );
					}
					else
					{
						hashTable[layoutName] = i;
					}
				}
			}

			return errorResult;
		}

		/// <summary>
		/// Rows that are not exactly LCPPanelLayout are logged and skipped. They neither raise
		/// errors nor register a name, so they cannot hide a duplicate between the rows around
		/// them.
		/// </summary>
		private ValidationResult SessionValidate_LcpPanelLayoutTable_UniqueCheck( System.Collections.IList table )
		{
			ValidationResult errorResult = new ValidationResult(  );

			Hashtable hashTable = new Hashtable(  ); //hashtable with layout name as key, index as value;

			for ( int i = 0; i < table.Count; i++ )
			{
				if ( table[i].GetType(  ) != typeof( LCPPanelLayout ) )
				{
					// The error is written to the file log and the loop continues. i still
					// advances, so the row indices reported later remain list indices.
					Utils.WriteErrorLog( "validation failed - unexpected type ", Utils.__FUNCTION__( "SessionValidate_LcpPanelLayoutTable_UniqueCheck" ), Utils.__LINE__( 3318 ), Utils.ErrorLogMode.FILE, true );
					continue;
				}
				String layoutName = ( (LCPPanelLayout)table[i] ).Name;
				if ( !String.IsNullOrEmpty( layoutName ) )
				{
					if ( hashTable.ContainsKey( layoutName ) ) //found duplicate error
					{
						int firstRow = (int)hashTable[layoutName];
						errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, i, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "Duplicate LCP Panel Layout name was found for row index " + i + " and " + firstRow );
						errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, firstRow, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "Duplicate LCP Panel Layout was found for row index " + i + " and " + firstRow );
					}
					else
					{
						hashTable[layoutName] = i;
					}
				}
			}

			return errorResult;
		}

		/// <summary>
		/// Duplicate layout names in the monitor wall list are paired by first index. Null and
		/// empty names are ignored.
		/// </summary>
		private ValidationResult SessionValidate_MonitorWallTable_UniqueCheck( System.Collections.IList table )
		{
			ValidationResult errorResult = new ValidationResult(  );

			Hashtable hashTable = new Hashtable(  ); //hashtable with layout name as key, index as value;

			for ( int i = 0; i < table.Count; i++ )
			{
				String layoutName = ( (LayoutTable)table[i] ).Name;
				if ( !String.IsNullOrEmpty( layoutName ) )
				{
					if ( hashTable.ContainsKey( layoutName ) ) //found duplicate error
					{
						int firstRow = (int)hashTable[layoutName];
						errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, i, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "Duplicate layout name was found for row index " + i + " and " + firstRow );
						errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, firstRow, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "Duplicate layout name was found for row index " + i + " and " + firstRow );
					}
					else
					{
						hashTable[layoutName] = i;
					}
				}
			}

			return errorResult;
		}

		//Validate function for RCP Layout Table rows
		private ValidationResult SessionValidate_RCPLayoutsTable( System.Collections.IList table, int row )
		{
			ValidationResult errorResult = new ValidationResult(  );
			// The RCP layout row is cast and its errors go to the monitor wall grid's name column,
			// the same as the layout tables above.
			RCPLayout thisRow = (RCPLayout)table[row];

			if ( string.IsNullOrEmpty( thisRow.Name ) )
			{
				errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, row, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "No name assigned to RCP layout" );
			}
			else if ( thisRow.Name.EndsWith( " " ) )
			{
				errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, row, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "Name cannot end with a space" );
			}

			return errorResult;
		}

		//Uniqueness check function for RCP Layout Table
		private ValidationResult SessionValidate_RCPLayoutsTable_UniqueCheck( System.Collections.IList table )
		{
			// Every element must be an RCPLayout. A repeat marks both the current row and the
			// first row that used the name.
			ValidationResult errorResult = new ValidationResult(  );

			Hashtable hashTable = new Hashtable(  ); //hashtable with layout name as key, index as value;

			for ( int i = 0; i < table.Count; i++ )
			{
				String layoutName = ( (RCPLayout)table[i] ).Name;
				if ( !String.IsNullOrEmpty( layoutName ) )
				{
					if ( hashTable.ContainsKey( layoutName ) ) //found duplicate error
					{
						int firstRow = (int)hashTable[layoutName];
						errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, i, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "Duplicate RCP layout name was found for row index " + i + " and " + firstRow );
						errorResult.AddError( monitorWallGridView.GetExclusionPageWithColumn( MonitorWallNameColumn.Index ), MonitorWallNameColumn.Index, firstRow, monitorWallGridView._mappedColumn.DisplayedColumnIndex( MonitorWallNameColumn.Index ), "Duplicate RCP layout name was found for row index " + i + " and " + firstRow );
					}
					else
					{
						hashTable[layoutName] = i;
					}
				}
			}

			return errorResult;
		}

		//Validate function for RCP Button groups
		private ValidationResult SessionValidate_RCPButtonGroupsTable( System.Collections.IList table, int row )
		{
			ValidationResult errorResult = new ValidationResult(  );
			// Button group names are checked in RCPBtnGroupsNameColumn of the RCP button groups
			// grid.
			RCPButtonGroup thisRow = (RCPButtonGroup)table[row];

			if ( string.IsNullOrEmpty( thisRow.Name ) )
			{
				errorResult.AddError( RCPButtonGroupsGridView.GetExclusionPageWithColumn( RCPBtnGroupsNameColumn.Index ), RCPBtnGroupsNameColumn.Index, row, RCPButtonGroupsGridView._mappedColumn.DisplayedColumnIndex( RCPBtnGroupsNameColumn.Index ), "No name assigned to RCP button group" );
			}
			else if ( thisRow.Name.EndsWith( " " ) )
			{
				errorResult.AddError( RCPButtonGroupsGridView.GetExclusionPageWithColumn( RCPBtnGroupsNameColumn.Index ), RCPBtnGroupsNameColumn.Index, row, RCPButtonGroupsGridView._mappedColumn.DisplayedColumnIndex( RCPBtnGroupsNameColumn.Index ), "Name cannot end with a space" );
			}

			return errorResult;
		}

		//Uniqueness check for RCP Button groups table
		private ValidationResult SessionValidate_RCPButtonGroupsTable_UniqueCheck( System.Collections.IList table )
		{
			// Every element must be an RCPButtonGroup. Duplicate group names are paired with their
			// first row.
			ValidationResult errorResult = new ValidationResult(  );

			Hashtable hashTable = new Hashtable(  ); //hashtable with group name as key, index as value;

			for ( int i = 0; i < table.Count; i++ )
			{
				String buttonGroupName = ( (RCPButtonGroup)table[i] ).Name;
				if ( !String.IsNullOrEmpty( buttonGroupName ) )
				{
					if ( hashTable.ContainsKey( buttonGroupName ) ) //found duplicate error
					{
						int firstRow = (int)hashTable[buttonGroupName];
						errorResult.AddError( RCPButtonGroupsGridView.GetExclusionPageWithColumn( RCPBtnGroupsNameColumn.Index ), RCPBtnGroupsNameColumn.Index, i, RCPButtonGroupsGridView._mappedColumn.DisplayedColumnIndex( RCPBtnGroupsNameColumn.Index ), "Duplicate RCP group name was found for row index " + i + " and " + firstRow );
						errorResult.AddError( RCPButtonGroupsGridView.GetExclusionPageWithColumn( RCPBtnGroupsNameColumn.Index ), RCPBtnGroupsNameColumn.Index, firstRow, RCPButtonGroupsGridView._mappedColumn.DisplayedColumnIndex( RCPBtnGroupsNameColumn.Index ), "Duplicate RCP group name was found for row index " + i + " and " + firstRow );
					}
					else
					{
						hashTable[buttonGroupName] = i;
					}
				}
			}

			return errorResult;
		}

		//Input definition window validate function for a row
		private ValidationResult SessionValidate_GPIInputDefinitionTable( System.Collections.IList table, int row )
		{


			// Two independent checks run: the alias (Name) in the primary column and the input
			// number (Value) in gpiInputNumberColumn. One row can receive an error from each.
			ValidationResult errorResult = new ValidationResult(  );

			GPIInputDefinition thisRow = (GPIInputDefinition)table[row];

			if ( string.IsNullOrEmpty( thisRow.Name ) )
			{
				errorResult.AddError( GPIInputDefinitionGridView.GetExclusionPageWithColumn( GPIInputDefinitionGridView.PrimaryColumnIndex ), GPIInputDefinitionGridView.PrimaryColumnIndex, row, GPIInputDefinitionGridView._mappedColumn.DisplayedColumnIndex( GPIInputDefinitionGridView.PrimaryColumnIndex ), "No alias assigned to GPI input definition" );
			}
			else if ( thisRow.Name.EndsWith( " " ) )
			{
				errorResult.AddError( GPIInputDefinitionGridView.GetExclusionPageWithColumn( GPIInputDefinitionGridView.PrimaryColumnIndex ), GPIInputDefinitionGridView.PrimaryColumnIndex, row, GPIInputDefinitionGridView._mappedColumn.DisplayedColumnIndex( GPIInputDefinitionGridView.PrimaryColumnIndex ), "Name cannot end with a space" );
			}

			// Value is held as a string, so it is checked for emptiness before any numeric test.
			if ( string.IsNullOrEmpty( thisRow.Value ) )
			{
				errorResult.AddError( GPIInputDefinitionGridView.GetExclusionPageWithColumn( gpiInputNumberColumn.Index ), gpiInputNumberColumn.Index, row, GPIInputDefinitionGridView._mappedColumn.DisplayedColumnIndex( gpiInputNumberColumn.Index ), "No input # specified for GPI input definition" );
			}
			else if ( Utils.IsNumeric( thisRow.Value ) )
			{
				// Values below 1, such as "0" or "-3", are rejected. A value that passes
				// Utils.IsNumeric is handed to Convert.ToInt32, which throws FormatException or
				// OverflowException for a string that is not a whole number within int range.
				if ( Convert.ToInt32( thisRow.Value ) < 1 )
				{
					errorResult.AddError( GPIInputDefinitionGridView.GetExclusionPageWithColumn( gpiInputNumberColumn.Index ), gpiInputNumberColumn.Index, row, GPIInputDefinitionGridView._mappedColumn.DisplayedColumnIndex( gpiInputNumberColumn.Index ), "Input # for GPI input definition must be a number starting from 1" );
				}
			}
			else
			{
				// Non-numeric text gets the same message as an out-of-range number.
				errorResult.AddError( GPIInputDefinitionGridView.GetExclusionPageWithColumn( gpiInputNumberColumn.Index ), gpiInputNumberColumn.Index, row, GPIInputDefinitionGridView._mappedColumn.DisplayedColumnIndex( gpiInputNumberColumn.Index ), "Input # for GPI input definition must be a number starting from 1" );
			}


			return errorResult;
		}

		//Input definition window uniqueness check function
		private ValidationResult SessionValidate_GPIInputDefinitionTable_UniqueCheck( System.Collections.IList table )
		{
			// Two separate tables let duplicate aliases and duplicate numbers be found
			// independently in the same single pass.
			ValidationResult errorResult = new ValidationResult(  );

			Hashtable hashTableAlias = new Hashtable(  ); //hashtable with input alias as key, index as value;
			Hashtable hashTableNumber = new Hashtable(  ); //hashtable with input number as key, index as value;

			for ( int i = 0; i < table.Count; i++ )
			{
				String alias = ( (GPIInputDefinition)table[i] ).Name;
				// Numbers are compared as raw strings, so "1" and "01" count as different inputs
				// and are not reported as duplicates.
				String number = ( (GPIInputDefinition)table[i] ).Value;
				if ( !String.IsNullOrEmpty( alias ) )
				{
					if ( hashTableAlias.ContainsKey( alias ) ) //found duplicate error
					{
						int firstRow = (int)hashTableAlias[alias];
						errorResult.AddError( GPIInputDefinitionGridView.GetExclusionPageWithColumn( GPIInputDefinitionGridView.PrimaryColumnIndex ), GPIInputDefinitionGridView.PrimaryColumnIndex, i, GPIInputDefinitionGridView._mappedColumn.DisplayedColumnIndex( GPIInputDefinitionGridView.PrimaryColumnIndex ), "Duplicate GPI input definition name was found for row index " + i + " and " + firstRow );
						errorResult.AddError( GPIInputDefinitionGridView.GetExclusionPageWithColumn( GPIInputDefinitionGridView.PrimaryColumnIndex ), GPIInputDefinitionGridView.PrimaryColumnIndex, firstRow, GPIInputDefinitionGridView._mappedColumn.DisplayedColumnIndex( GPIInputDefinitionGridView.PrimaryColumnIndex ), "Duplicate GPI input definition name was found for row index " + i + " and " + firstRow );
					}
					else
					{
						hashTableAlias[alias] = i;
					}
				}

				// A repeated number marks both rows in the number column, whether or not their
				// aliases also clash.
				if ( !String.IsNullOrEmpty( number ) )
				{
					if ( hashTableNumber.ContainsKey( number ) ) //found duplicate error
					{
						int firstRow = (int)hashTableNumber[number];
						errorResult.AddError( GPIInputDefinitionGridView.GetExclusionPageWithColumn( gpiInputNumberColumn.Index ), gpiInputNumberColumn.Index, i, GPIInputDefinitionGridView._mappedColumn.DisplayedColumnIndex( gpiInputNumberColumn.Index ), "Duplicate GPI input number was found for row index " + i + " and " + firstRow );
						errorResult.AddError( GPIInputDefinitionGridView.GetExclusionPageWithColumn( gpiInputNumberColumn.Index ), gpiInputNumberColumn.Index, firstRow, GPIInputDefinitionGridView._mappedColumn.DisplayedColumnIndex( gpiInputNumberColumn.Index ), "Duplicate GPI input number was found for row index " + i + " and " + firstRow );
					}
					else
					{
						hashTableNumber[number] = i;
					}
				}



			}

			return errorResult;

		}

		//RCP macro definitions window validate function for a row
		private ValidationResult SessionValidate_RCPMacroDefinitionTable( System.Collections.IList table, int row )
		{
			// The macro name must be non-empty and must not end with a space. Errors are placed in
			// RCPMacroNameColumn.
			ValidationResult errorResult = new ValidationResult(  );

			RCPMacroDefinition thisRow = (RCPMacroDefinition)table[row];

			if ( string.IsNullOrEmpty( thisRow.Name ) )
			{
				errorResult.AddError( macroEditorGridView.GetExclusionPageWithColumn( RCPMacroNameColumn.Index ), RCPMacroNameColumn.Index, row, macroEditorGridView._mappedColumn.DisplayedColumnIndex( RCPMacroNameColumn.Index ), "No macro name was assigned" );
			}
			else if ( thisRow.Name.EndsWith( " " ) )
			{
				errorResult.AddError( macroEditorGridView.GetExclusionPageWithColumn( RCPMacroNameColumn.Index ), RCPMacroNameColumn.Index, row, macroEditorGridView._mappedColumn.DisplayedColumnIndex( RCPMacroNameColumn.Index ), "Name cannot end with a space" );
			}


			return errorResult;
		}

		//RCP macro definition window uniqueness check function
		private ValidationResult SessionValidate_RCPMacroDefinitionTable_UniqueCheck( System.Collections.IList table )
		{
			// Every element must be an RCPMacroDefinition. Duplicate errors are placed in the
			// grid's PrimaryColumnIndex column.
			ValidationResult errorResult = new ValidationResult(  );

			Hashtable hashTable = new Hashtable(  ); //hashtable with macro name as key, index as value;

			for ( int i = 0; i < table.Count; i++ )
			{
				String macroName = ( (RCPMacroDefinition)table[i] ).Name;
				if ( !String.IsNullOrEmpty( macroName ) )
				{
					if ( hashTable.ContainsKey( macroName ) ) //found duplicate error
					{
						int firstRow = (int)hashTable[macroName];
						errorResult.AddError( macroEditorGridView.GetExclusionPageWithColumn( macroEditorGridView.PrimaryColumnIndex ), macroEditorGridView.PrimaryColumnIndex, i, macroEditorGridView._mappedColumn.DisplayedColumnIndex( macroEditorGridView.PrimaryColumnIndex ), "Duplicate RCP macro identifier was found for row index " + i + " and " + firstRow );
						errorResult.AddError( macroEditorGridView.GetExclusionPageWithColumn( macroEditorGridView.PrimaryColumnIndex ), macroEditorGridView.PrimaryColumnIndex, firstRow, macroEditorGridView._mappedColumn.DisplayedColumnIndex( macroEditorGridView.PrimaryColumnIndex ), "Duplicate RCP macro identifier was found for row index " + i + " and " + firstRow );
					}
					else
					{
						hashTable[macroName] = i;
					}
				}

			}

			return errorResult;

		}

		//TallyMap inputs window validate function
		private ValidationResult SessionValidate_TallyMapInputTable_UniqueCheck( System.Collections.IList table )
		{
			// A duplicate here is a repeated pair of input name and output device type. The same
			// name with different device types is allowed.
			ValidationResult errorResult = new ValidationResult(  );

			//hashtable with input alias as first key, output device type as second key and index as value
			MultiLevelHashTable.L2Hashtable hashMap = new MultiLevelHashTable.L2Hashtable(  );

			for ( int i = 0; i < table.Count; i++ )
			{
				TallyMapInput thisRow = (TallyMapInput)table[i];
				// Rows with a null name or a null device type are skipped. An empty name is not
				// null, so it still takes part.
				if ( thisRow.Name != null && thisRow.OutputDeviceType != null )
				{
					// A null level-1 entry means the name has not been seen yet. Add creates the
					// entry with this device type as its first sub-key.
					if ( hashMap[thisRow.Name] == null )
					{
						hashMap.Add( thisRow.Name, thisRow.OutputDeviceType, i ); //add the row
					}
					else
					{
						// The level-1 value is cast to Hashtable, and its keys are the device
						// types already seen for this name.
						if ( ( ( (Hashtable)hashMap.GetLevel1Value( thisRow.Name ) ).ContainsKey( thisRow.OutputDeviceType ) ) ) //found duplicate error
						{
							// The null check guards the unboxing cast to int below.
							object value = hashMap.GetLevel2Value( thisRow.Name, thisRow.OutputDeviceType );
							if ( value != null )
							{
								int firstRow = (int)value;
								// Both rows of the pair are marked in the output device type
								// column.
								errorResult.AddError(
									tallyMapInputsGridView.GetExclusionPageWithColumn( tallyMapOutputTypeColumn.Index ),
									tallyMapOutputTypeColumn.Index,
									i,
									tallyMapInputsGridView._mappedColumn.DisplayedColumnIndex( tallyMapOutputTypeColumn.Index ),
									"Duplicate output device types for row index " + i + " and " + firstRow );

								errorResult.AddError(
									tallyMapInputsGridView.GetExclusionPageWithColumn( tallyMapOutputTypeColumn.Index ),
									tallyMapOutputTypeColumn.Index,
									firstRow,
									tallyMapInputsGridView._mappedColumn.DisplayedColumnIndex( tallyMapOutputTypeColumn.Index ),
										"Duplicate output device types for row index " + i + " and " + firstRow );
							}
						}
						else //its not a duplicate - we just need to add the new sub key to the old first key
						{
							// Example: rows 0 (A, T1), 1 (A, T2) and 2 (A, T1). Row 1 adds T2
							// under A here, and row 2 is then reported together with row 0.
							hashMap.Add( thisRow.Name, thisRow.OutputDeviceType, i );
						}
					}

				}
			}

			return errorResult;

		}

		//return the number of chars available for device name in the status bar
		private int MaxStatusDeviceNameLength()
		{
			// Reads the limit from Config each time it is called.
			return Config.MaxStatusDeviceNameLength;
		}

		/// <summary>
		/// Given the validation result set creating by validation check, show any reported errors on the table
		/// </summary>
		/// <param name="result"></param>
		private void ShowValidationErrorsOnTable( ValidationResult result )
		{
			// A result whose DataSource is null, such as one returned when canValidate is false,
			// shows nothing.
			if ( result.DataSource != null )
			{
				//subsequent exception check is here because I was getting an exception I couldn't catch - too quickly generated.
				foreach ( ValidationResult.ErrorEntry error in result.GetErrorList(  ) )
				{
					// Entries with column index -1 are not tied to a cell and are left off the
					// grid.
					if ( error._errColIdx != -1 )
					{
						DynamicTableGridView view = result.GridView;
						// Error row indices come from the bound list, so they are checked against
						// the grid's row count. The new-row placeholder is never marked. Example:
						// in a grid of 5 rows where row 4 is the new row, an error for row 4 is
						// dropped.
						if ( ( error._errRowIdx < view.RowCount ) && ( view.Rows[error._errRowIdx].IsNewRow == false ) )
						{
							// Setting ErrorText shows the DataGridView error icon, with the reason
							// as its tooltip. A later error for the same cell overwrites an
							// earlier one, so a first row with two duplicate partners shows only
							// the last message.
							view[error._errColIdx, error._errRowIdx].ErrorText = error._reason;
						}
					}
				}
			}
		}




		/// <summary>
		/// Initialize common elements for validation inside the call structure of an event handler call relating to a database session change event directly
		/// or through an intermediary function
		/// There are 2 cases of validation handler operation - one is passive, and the other is triggered by a user event - lets call them passive and active
		/// </summary>
		/// <param name="sender">the caller object who has DataSource property</param>
		/// <param name="row">row that has been add/delete/edited</param>
		/// <param name="canValidate">output parameter, true if we can proceed for validation - i.e. the sender object has done their passive validation</param>
		/// <returns>the validation result that has datasource value set</returns>
		public ValidationResult InitializePassiveValidation( object sender, int row, out bool canValidate )
		{
			// sender must be a DynamicTableGridView, or the cast throws.
			ValidationResult result = new ValidationResult(  );
			// When PassiveValidate is false, the result is returned without a grid or data source,
			// and canValidate is set to false.
			if ( ( (DynamicTableGridView)sender ).PassiveValidate ) //only applies to code execution flowing through a passive validation - if it is true, then we can continue with the rest of the validation to get the last validation result into this object
			{
				result.GridView = (DynamicTableGridView)sender;
				// The grid's DataSource must implement IList. Any other source makes this cast
				// throw.
				result.DataSource = (System.Collections.IList)result.GridView.DataSource;
				// Only rows that exist in the grid and are not the new-row placeholder are cleared
				// and validated.
				if ( ( result.DataSource != null ) && ( row < result.GridView.RowCount ) && ( !result.GridView.Rows[row].IsNewRow ) ) //now we wanna remove any previous validation error at this row
				{
					// Only visible columns are cleared. Hidden columns keep any error text they
					// already had.
					foreach ( DataGridViewColumn col in result.GridView.Columns )
					{
						if ( col.Visible )
						{
							result.GridView[col.Index, row].ErrorText = "";
						}
					}

					// canValidate is true only on this path, where the grid, the list and the
					// cleared row are all in place.
					canValidate = true;
					return result;
				}
			}

			canValidate = false;
			return result;
		}


		//Added so we can comply with Winform GUI thread constraints for our multithreaded applications
		private void portDeviceConfigPanel_MVPList_SetColoursValid( bool valid )
		{
			// InvokeRequired is true off the UI thread. BeginInvoke then queues this same method
			// with the same flag on the UI thread, where InvokeRequired is false, so the call
			// makes only one hop and the caller does not wait for it.
			if ( !InvokeRequired )
			{
				// This is the correct thread which can make changes
				if ( !valid )
				{
					// Pink marks the control as invalid. The Window known colour puts back the
					// system's default background.
					mvpIPListBox.BackColor = System.Drawing.Color.Pink;
				}
				else
				{
					mvpIPListBox.BackColor = System.Drawing.Color.FromKnownColor( System.Drawing.KnownColor.Window );
				}
			}
			else
			{
				BeginInvoke( new SetColoursValidDelegate( portDeviceConfigPanel_MVPList_SetColoursValid ), new object[] { valid } );
			}
		}

		/// <summary>
		/// Follows the same thread hop and colour rule for UserName_textBox.
		/// </summary>
		private void portDeviceConfigPanel_UserName_SetColoursValid( bool valid )
		{
			if ( !InvokeRequired )
			{
				// This is the correct thread which can make changes
				if ( !valid )
				{
					UserName_textBox.BackColor = System.Drawing.Color.Pink;
				}
				else
				{
					UserName_textBox.BackColor = System.Drawing.Color.FromKnownColor( System.Drawing.KnownColor.Window );
				}
			}
			else
			{
				BeginInvoke( new SetColoursValidDelegate( portDeviceConfigPanel_UserName_SetColoursValid ), new object[] { valid } );
			}
		}


		/// <summary>
		/// Password_textBox is coloured the same way, and off-thread calls are queued to the UI
		/// thread.
		/// </summary>
		private void portDeviceConfigPanel_Password_SetColoursValid( bool valid )
		{

			if ( !InvokeRequired )
			{
				// This is the correct thread which can make changes
				if ( !valid )
				{
					Password_textBox.BackColor = System.Drawing.Color.Pink;
				}
				else
				{
					Password_textBox.BackColor = System.Drawing.Color.FromKnownColor( System.Drawing.KnownColor.Window );
				}
			}
			else
			{
				BeginInvoke( new SetColoursValidDelegate( portDeviceConfigPanel_Password_SetColoursValid ), new object[] { valid } );
			}
		}


		/// <summary>
		/// DeviceUrl_textbox turns pink when invalid and returns to the window colour when valid.
		/// </summary>
		private void portDeviceConfigPanel_DeviceUrl_SetColoursValid( bool valid )
		{
			if ( !InvokeRequired )
			{
				// This is the correct thread which can make changes
				if ( !valid )
				{
					DeviceUrl_textbox.BackColor = System.Drawing.Color.Pink;
				}
				else
				{
					DeviceUrl_textbox.BackColor = System.Drawing.Color.FromKnownColor( System.Drawing.KnownColor.Window );
				}
			}
			else
			{
				BeginInvoke( new SetColoursValidDelegate( portDeviceConfigPanel_DeviceUrl_SetColoursValid ), new object[] { valid } );
			}
		}

		/// <summary>
		/// Applies the pattern to portDeviceAddress. A call from a worker thread returns before the
		/// colour actually changes.
		/// </summary>
		private void portDeviceConfigPanel_DeviceAddress_SetColoursValid( bool valid )
		{
			if ( !InvokeRequired )
			{
				// This is the correct thread which can make changes
				if ( !valid )
				{
					portDeviceAddress.BackColor = System.Drawing.Color.Pink;
				}
				else
				{
					portDeviceAddress.BackColor = System.Drawing.Color.FromKnownColor( System.Drawing.KnownColor.Window );
				}
			}
			else
			{
				BeginInvoke( new SetColoursValidDelegate( portDeviceConfigPanel_DeviceAddress_SetColoursValid ), new object[] { valid } );
			}
		}


		/// <summary>
		/// Colours portPrimaryCOM, queuing itself on the UI thread when needed.
		/// </summary>
		private void portDeviceConfigPanel_PrimaryCOM_SetColoursValid( bool valid )
		{
			if ( !InvokeRequired )
			{
				// This is the correct thread which can make changes
				if ( !valid )
				{
					portPrimaryCOM.BackColor = System.Drawing.Color.Pink;
				}
				else
				{
					portPrimaryCOM.BackColor = System.Drawing.Color.FromKnownColor( System.Drawing.KnownColor.Window );
				}
			}
			else
			{
				BeginInvoke( new SetColoursValidDelegate( portDeviceConfigPanel_PrimaryCOM_SetColoursValid ), new object[] { valid } );
			}
		}

		/// <summary>
		/// Colours portSecondaryCOM, queuing itself on the UI thread when needed.
		/// </summary>
		private void portDeviceConfigPanel_SecondaryCOM_SetColoursValid( bool valid )
		{
			if ( !InvokeRequired )
			{
				// This is the correct thread which can make changes
				if ( !valid )
				{
					portSecondaryCOM.BackColor = System.Drawing.Color.Pink;
				}
				else
				{
					portSecondaryCOM.BackColor = System.Drawing.Color.FromKnownColor( System.Drawing.KnownColor.Window );
				}
			}
			else
			{
				BeginInvoke( new SetColoursValidDelegate( portDeviceConfigPanel_SecondaryCOM_SetColoursValid ), new object[] { valid } );
			}
		}


		/// <summary>
		/// Colours portIP1 by the same rule: pink for false, the window colour for true.
		/// </summary>
		private void portDeviceConfigPanel_PrimaryIP_SetColoursValid( bool valid )
		{
			if ( !InvokeRequired )
			{
				// This is the correct thread which can make changes
				if ( !valid )
				{
					portIP1.BackColor = System.Drawing.Color.Pink;
				}
				else
				{
					portIP1.BackColor = System.Drawing.Color.FromKnownColor( System.Drawing.KnownColor.Window );
				}
			}
			else
			{
				BeginInvoke( new SetColoursValidDelegate( portDeviceConfigPanel_PrimaryIP_SetColoursValid ), new object[] { valid } );
			}
		}
	}
}
