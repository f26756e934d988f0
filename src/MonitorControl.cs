/*
 * Binds a monitor to a named control style and keeps four DescriptiveExpression objects filled
 * from that style's ControlExpression: the expression, the primary description, the secondary
 * description and the tally-map input label. Styles are resolved through the SearchTableDelegate
 * passed to the constructor. Changing the style sets all four texts again and then carries over
 * earlier input-parameter assignments whose IDs still appear in the new expression.
 * PropagateExpressionParameters then hands the expression's parameter table to the other three
 * objects. Every style change that passes the name check marks the session as modified.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace TallyConsoleApplication
{
    public class MonitorControl : ICloneable
    {
        #region Public Constructor, Methods and Properties
        /// <summary>
        /// Chooses which text of the control feeds the expression object. SECONDARY falls back to
        /// the primary expression when the secondary one is empty.
        /// </summary>
        public enum ExpressionSelection
        {
            PRIMARY = 0,
            SECONDARY = 1
        }
        private ControlExpression _control;

        /// <summary>
        /// Resolves a style name to its ControlExpression and is called on every style load. The
        /// delegate may return null.
        /// </summary>
        public delegate ControlExpression SearchTableDelegate( string name );
        public SearchTableDelegate searchTableFunction;

        ExpressionSelection _useExpression;

        object ICloneable.Clone()
        {
            return Clone(); // Covariant method return types.
        }

        /// <summary>
        /// Deep-copies the control expression, when there is one, and all four expression objects,
        /// so edits on the clone do not reach the original. MemberwiseClone copies the delegate and
        /// the selection as they are.
        /// </summary>
        public virtual MonitorControl Clone()
        {
            MonitorControl m = (MonitorControl) MemberwiseClone();

            if ( _control != null )
            {
                m._control = _control.Clone();
            }

            m._descriptionObject       = _descriptionObject.Clone();
            m._secondaryDescriptionObject       = _secondaryDescriptionObject.Clone();
            m._expressionObject        = _expressionObject.Clone();
            m._tallyMapInputLabelObject = _tallyMapInputLabelObject.Clone();

            return m;
        }

        /// <summary>
        /// The field initializers create the four expression objects before this body runs;
        /// _control starts as null.
        /// </summary>
        public MonitorControl( SearchTableDelegate searchFunction )
        {
            searchTableFunction = searchFunction;
            UseExpression = ExpressionSelection.PRIMARY;
        }

        public void SetControlExpression( ControlExpression ce )
        {
            _control = ce;
        }

        public ExpressionSelection UseExpression
        {
            set
            {
                _useExpression = value;
            }
            get
            {
                return _useExpression;
            }
        }

        /// <summary>
        /// Setting the name of the style already loaded does nothing. The getter returns null while
        /// no style is set.
        /// </summary>
        public string ControlStyleName
        {
            set
            {
                ChangeStyleHandler( value );
            }
            get
            {
                if ( _control != null )
                {
                    return _control.Name;
                }

                return null;
            }
        }

        /// <summary>
        /// Skips the same-name check, so even an unchanged style name is reloaded; this picks up a
        /// changed UseExpression or an edited style definition.
        /// </summary>
        public void ChangeToStyle( string newStyle )
        {
            ChangeStyleHandler( newStyle, false );
            _expressionObject.GetDescription();
            PropagateExpressionParameters();
        }

        private void ChangeStyleHandler( string newStyle )
        {
            ChangeStyleHandler( newStyle, true );
            _expressionObject.GetDescription();
            // Passes the new parameter table on to the three description-level objects.
            PropagateExpressionParameters();
        }

        private void ChangeStyleHandler( string newStyle, bool checkForStyleChange )
        {
            // With checking on, the code proceeds only if there is no style yet or the name
            // differs; with checking off, it always proceeds. For example, with "Cam" loaded,
            // setting ControlStyleName to "Cam" is skipped, while ChangeToStyle("Cam") reloads it.
            if ( checkForStyleChange && ( _control == null || ( _control != null && _control.Name != newStyle) ) || !checkForStyleChange )
            {
                if ( !string.IsNullOrEmpty( newStyle ) )
                {
                    // A null result leaves _control null, and all four objects keep their previous
                    // text.
                    _control = searchTableFunction( newStyle );

                    if ( _control != null )
                    {
                        // The old list and a shallow clone of the old table are captured before
                        // the new texts are set. The clone still references the same
                        // InputParameter objects.
                        List<ParameterStructure> oldParamTable = new List<ParameterStructure>();
                        
                        foreach ( ParameterStructure a in GetExpressionLevelParameters().GetParameterList() )
                        {
                            oldParamTable.Add( a );
                        }

                        Hashtable oldAssociations = (Hashtable) GetExpressionLevelParameters().GetParameterHashTable().Clone();

                        if ( UseExpression == ExpressionSelection.PRIMARY )
                        {
                            _expressionObject.SetExpression( _control.Expression );
                        }
                        else
                        {
                            if ( !string.IsNullOrEmpty( _control.SecondaryExpression ) )
                            {
                                _expressionObject.SetExpression( _control.SecondaryExpression );
                            }
                            else
                            {
                                _expressionObject.SetExpression( _control.Expression );
                            }
                        }

                        _descriptionObject.SetExpression( _control.Description );
                        _secondaryDescriptionObject.SetExpression( _control.SecondaryDescription );
                        _tallyMapInputLabelObject.SetExpression( _control.TallyMapperInputLabel );

                        // Remove all parameters now in unassigned state
                        int removed = 0;

                        // Drops every old parameter ID not starting with "%" from the current
                        // table, so those parameters start out unassigned. IDs beginning with "%"
                        // are kept.
                        foreach ( ParameterStructure param in oldParamTable )
                        {
                            if ( !param.ParameterName.StartsWith("%") )
                            {   
                                removed++;
                                _expressionObject.GetParameterHashTable().Remove( DescriptiveExpression.GetParameterID( param.ParameterName ) );
                            }
                        }

                        // count is the number of distinct IDs not starting with "%" in the new
                        // expression, and it caps how many old assignments are restored.
                        int count = 0;
                        Hashtable newKeys = new Hashtable();

                        foreach ( ParameterStructure param in _expressionObject.GetParameterList() )
                        {
                            if ( !param.ParameterName.StartsWith("%") && !newKeys.ContainsKey( DescriptiveExpression.GetParameterID( param.ParameterName ) ) )
                            {
                                newKeys[ DescriptiveExpression.GetParameterID( param.ParameterName ) ] = param;
                                count++;
                            }
                        }

                        // now simulate a copy-and-paste operation by dragging and dropping the input parameter onto the parameter(s)
                        // based on the current (new) expression

                        int actualCopies = 0;

                        // Make sure that there are at most as many assignments made as the actual name in the new control
                        for ( int i = 0; i < oldParamTable.Count; i++ )
                        {
                            // Each old assigned ID is rebuilt as a drag-and-drop target from its
                            // stored InputParameter. It is added only while actualCopies is below
                            // count and the ID is not already present. For example, with three old
                            // assigned IDs and two distinct IDs in the new expression, at most two
                            // successful adds are made, in the old list's order.
                            if ( !oldParamTable[ i ].ParameterName.StartsWith( "%" ) )
                            {
                                string id = DescriptiveExpression.GetParameterID( oldParamTable[ i ].ParameterName );

                                if ( oldAssociations.ContainsKey( id ) )
                                {
                                    TargetReferenceObject newParamObj = new TargetReferenceObject();
                                    newParamObj.reference = ((InputParameter)oldAssociations[ id ]).objectReference;
                                    newParamObj.target = ((InputParameter)oldAssociations[ id ]).objectDestination;
                                    newParamObj.type = NodeName.ConvertToDragDropType( ((InputParameter)oldAssociations[ id ]).objectType );

                                    if ( ( actualCopies < count ) && ( !_expressionObject.GetParameterHashTable().ContainsKey( id ) ) )
                                    {
                                        if ( _expressionObject.AddParameter( newParamObj, ((InputParameter)oldAssociations[ id ]).objectType ) )
                                        {
                                            actualCopies++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // An empty or null name clears all four texts, the parameter table and the
                    // style.
                    _expressionObject.SetExpression( null );
                    _descriptionObject.SetExpression( null );
                    _secondaryDescriptionObject.SetExpression( null );
                    _tallyMapInputLabelObject.SetExpression( null );
                    GetExpressionLevelParameters().GetParameterHashTable().Clear();
                    _control = null;
                }


                // Runs on every path that passed the check above, including clearing and a failed
                // lookup.
                frmTallySystem.SetModifiedSession( true, false );
            }
        }

        public string ControlDescription
        {
            // Writes the text into the style object itself, then applies the assigned input
            // parameters again and refreshes the internal XML. The setter is ignored when no style
            // is loaded.
            set 
            {
                if ( _control != null )
                {
                    _control.Description = value;
                    _descriptionObject.SetExpression( _control.Description );
                    _descriptionObject.ApplyInputParameters();
                    _descriptionObject.UpdateInternalXML();
                }
            }
            get
            {
                return _descriptionObject.GetDescription();
            }
        }

        public string SecondaryControlDescription
        {
            set
            {
                if ( _control != null )
                {
                    _control.SecondaryDescription = value;
                    _secondaryDescriptionObject.SetExpression( _control.SecondaryDescription );
                    _secondaryDescriptionObject.ApplyInputParameters();
                    _secondaryDescriptionObject.UpdateInternalXML();
                }
            }
            get
            {
                return _secondaryDescriptionObject.GetDescription();
            }
        }

        public string TallyMapInputLabel
        {
            set
            {
                if ( _control != null )
                {
                    _control.TallyMapperInputLabel = value;
                    _tallyMapInputLabelObject.SetExpression( _control.TallyMapperInputLabel );
                    _tallyMapInputLabelObject.ApplyInputParameters();
                    _tallyMapInputLabelObject.UpdateInternalXML();
                }
            }
            get
            {
                return _tallyMapInputLabelObject.GetDescription();
            }
        }

        /// <summary>
        /// Dereferences _control, so a style must be loaded first. After setting the text again,
        /// each entry not starting with "%" still in the parameter table is assigned to every
        /// ParameterStructure with a matching ID, so a repeated name gets the same input.
        /// </summary>
        public void UpdateExpressionObject()
        {
            if ( UseExpression == ExpressionSelection.PRIMARY )
            {
                _expressionObject.SetExpression( _control.Expression );
            }
            else
            {
                if ( !string.IsNullOrEmpty( _control.SecondaryExpression ) )
                {
                    _expressionObject.SetExpression( _control.SecondaryExpression );
                }
                else
                {
                    _expressionObject.SetExpression( _control.Expression );
                }
            }

            _expressionObject.UpdateInternalXML();

            IDictionaryEnumerator enumerator = _expressionObject.GetParameterHashTable().GetEnumerator();

			while( enumerator.MoveNext() )
			{
                if ( !enumerator.Key.ToString().StartsWith( "%" ) )
                {
				    foreach ( ParameterStructure p in _expressionObject.GetParameterList() )
				    {
					    if ( DescriptiveExpression.GetParameterID( p.ParameterName ) == enumerator.Key.ToString() )
					    {
						    p.SetAssignedInputParameter( (InputParameter) enumerator.Value );
					    }
				    }
                }
			}
        }

        public ControlExpression GetControlExpressionObject()
        {
            return _control; 
        }

        public DescriptiveExpression GetExpressionLevelParameters()
        {
            return _expressionObject;
        }

        public DescriptiveExpression GetDescriptionLevelParameters()
        {
            return _descriptionObject;
        }

        public DescriptiveExpression GetSecondaryDescriptionLevelParameters()
        {
            return _secondaryDescriptionObject;
        }

        public DescriptiveExpression GetTallyMapInputLabelParameters()
        {
            return _tallyMapInputLabelObject;
        }

        /// <summary>
        /// Adds to the expression object, exactly like AddParameter, and not to the tally-map label
        /// object.
        /// </summary>
        public void AddParameterToTallyMapOutput( TargetReferenceObject targetObject, string objectType )
        {
            _expressionObject.AddParameter( targetObject, objectType );
        }

        public void AddParameter( TargetReferenceObject targetObject, string objectType )
        {
            _expressionObject.AddParameter( targetObject, objectType );
        }

        /// <summary>
        /// Makes the same GetDescription call as the label getters, but on the expression object.
        /// </summary>
        public string RawExpression
        {
            get
            {
                return _expressionObject.GetDescription();
            }
        }
        #endregion

        #region Private Members and Methods

        /// <summary>
        /// Each instance gets its own four objects. The last three take their parameter table from
        /// _expressionObject through PropagateExpressionParameters.
        /// </summary>
        private DescriptiveExpression _expressionObject      = new DescriptiveExpression();
        private DescriptiveExpression _descriptionObject     = new DescriptiveExpression();
        private DescriptiveExpression _secondaryDescriptionObject     = new DescriptiveExpression();
        private DescriptiveExpression _tallyMapInputLabelObject = new DescriptiveExpression();

        /// <summary>
        /// Called after every style load and by AssignStyleNameAndParameters, so all four objects
        /// work from the expression's table.
        /// </summary>
        public void PropagateExpressionParameters()
        {
            _descriptionObject.SetParameterHashTable( _expressionObject.GetParameterHashTable() );
            _secondaryDescriptionObject.SetParameterHashTable( _expressionObject.GetParameterHashTable() );
            _tallyMapInputLabelObject.SetParameterHashTable( _expressionObject.GetParameterHashTable() );
        }
        #endregion

        /// <summary>
        /// Order matters here. Setting the name first loads the style and migrates its parameters,
        /// then each given parameter is reassigned by name. Finally, the supplied hashTable
        /// replaces the table and is propagated.
        /// </summary>
        public void AssignStyleNameAndParameters( string styleName, List<ParameterStructure> parameterList, Hashtable hashTable )
        {
            ControlStyleName = styleName;

            foreach ( ParameterStructure param in parameterList )
            {
                _expressionObject.ReassignParameter( param.ParameterName, param.GetAssociatedInputParameter(), true );
            }

            _expressionObject.SetParameterHashTable( hashTable );
            PropagateExpressionParameters();
        }
    }
}
