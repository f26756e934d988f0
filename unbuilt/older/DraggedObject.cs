/*
 * Turns the names of selected tree nodes into typed entries for a drag operation. Parse empties
 * draggedObjectList and then reads each node's Name. A small state machine splits the name on
 * commas into up to four fields: a first field, a validation tag, an actual name and a display
 * name. The first two fields pick a DraggedNodeType, and one DraggedObjectStruct is appended per
 * node. The list is shared state, so each call replaces the previous result.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    class DraggedObject
    {
        /// <summary>
        /// Each state names the comma-separated field Parse reads next. The states are visited in
        /// declaration order, and a field with no comma after it ends parsing at that field.
        /// </summary>
        public enum ParseState
        {
            DEFAULT_PARAM,
            VALIDATION,
            ACTUAL_NAME,
            DEFAULT_NAME
        }

        public enum DraggedNodeType
        {
            PORT,
            SWR_RTR,
            UMD,
            RCP,
            GPI_OUT,
            SOURCE,
            TALLY,
            RESOURCE_IN,
            RESOURCE_OUT,
            GPI_POINT,
            EXPRESSION,
            TALLYTYPE,
        }

        /// <summary>
        /// One parsed node. When the first two fields match no known pair, type keeps its default
        /// value PORT, so PORT also covers nodes that were not recognised.
        /// </summary>
        public struct DraggedObjectStruct
        {
            public DraggedNodeType type;
            public string name;
        }

        /// <summary>
        /// Filled by Parse in selection order and cleared at the start of every call.
        /// </summary>
        public List<DraggedObjectStruct> draggedObjectList;

        public DraggedObject()
        {
            draggedObjectList = new List<DraggedObjectStruct>();
        }

        /// <summary>
        /// Example trace: the Name "0,UMD,Cam1,Camera 1" gives first field "0" (comma at index 1),
        /// validation "UMD" (indexes 2 to 4) and actual name "Cam1" (indexes 6 to 9). The display
        /// name "Camera 1" is taken from index 11, so the entry is a UMD named Cam1.
        /// </summary>
        public void Parse(List<TreeNode> selectedNodes)
        {
            // pos is the index of the comma just found. After each step it moves one past that
            // comma, and prevPos marks where the next field starts.
            int pos = 0;
            int prevPos = 0;
            string parseString="";
            string nodeValid="";
            string nodeName="";
            string nodeDisplayName="";
            ParseState state = ParseState.DEFAULT_PARAM;
            bool isParsing = true;

            try
            {
                draggedObjectList.Clear();
                for (int i = 0; i < selectedNodes.Count; i++)
                {
                    string nodeString = selectedNodes[i].Name;
                    // An empty or null name stops the whole parse. Later nodes are not read, and
                    // the list keeps only the entries already added.
                    if( nodeString == null || nodeString == "")
                    {
                        return;
                    }

                    DraggedObjectStruct newDraggedObj = new DraggedObjectStruct();
                    parseString = "";
                    nodeValid = "";
                    nodeName = "";
                    nodeDisplayName = "";

                    // Each pass reads one field. A field with no comma after it takes the rest of
                    // the string and ends the loop, so "0,OP" yields validation "OP" and empty
                    // names.
                    while (isParsing)
                    {
                        switch (state)
                        {
                            case ParseState.DEFAULT_PARAM:
                                pos = nodeString.IndexOf(",", 0);
                                if (pos >= 0)
                                {
                                    parseString = nodeString.Substring(0, pos);
                                    state = ParseState.VALIDATION;
                                }
                                else
                                {
                                    parseString = nodeString;
                                    isParsing = false;
                                }
                                break;

                            case ParseState.VALIDATION:
                                // pos already equals prevPos here, one past the previous comma, so
                                // the search starts at the beginning of this field.
                                pos = nodeString.IndexOf(",", pos);
                                if (pos >= 0)
                                {
                                    nodeValid = nodeString.Substring(prevPos, (pos - prevPos));
                                    state = ParseState.ACTUAL_NAME;
                                }
                                else
                                {
                                    nodeValid = nodeString.Substring(prevPos);
                                    isParsing = false;
                                }
                                break;

                            case ParseState.ACTUAL_NAME:
                                pos = nodeString.IndexOf(",", pos);
                                if (pos >= 0)
                                {
                                    // When a comma follows the actual name, the rest of the
                                    // string is read as the display name in DEFAULT_NAME.
                                    nodeName = nodeString.Substring(prevPos, (pos - prevPos));
                                    state = ParseState.DEFAULT_NAME;
                                }
                                else
                                {
                                    nodeName = nodeString.Substring(prevPos);
                                    isParsing = false;
                                }
                                break;

                            case ParseState.DEFAULT_NAME:
                                nodeDisplayName = nodeString.Substring(prevPos);
                                isParsing = false;
                                break;

                        }
                        // Steps past the comma found in this pass. After the final pass these
                        // values are not used again before the reset below.
                        pos++;
                        prevPos = pos;
                    }
                    // The parser state is reset for each node.
                    isParsing = true;
                    state = ParseState.DEFAULT_PARAM;
                    pos = 0;
                    prevPos = 0;
                    Trace.TraceEvent("DragObject #" + (i).ToString() + "  parsed tabID: " + parseString + "  type: " + newDraggedObj.type.ToString () + "  actual name: " + nodeName + "  display name: " + nodeDisplayName);
                    // Only the first fields "0" and "1" select a type. Any other value, or an
                    // unmatched validation tag, leaves type at PORT.
                    switch (parseString)
                    {
                        case ("0"):
                            if (nodeValid == "PORTSNODE")
                            {
                                newDraggedObj.type = DraggedNodeType.PORT;
                            }
                            else if (nodeValid == "UMD")
                            {
                                newDraggedObj.type = DraggedNodeType.UMD;
                            }
                            else if (nodeValid == "GPIOutNode")
                            {
                                newDraggedObj.type = DraggedNodeType.GPI_OUT;
                            }
                            else if (nodeValid == "SourceNode")
                            {
                                newDraggedObj.type = DraggedNodeType.SOURCE;
                            }
                            break;

                        case ("1"):
                            if (nodeValid == "OP")
                            {
                                newDraggedObj.type = DraggedNodeType.RESOURCE_OUT;
                            }
                            else if (nodeValid == "IP")
                            {
                                newDraggedObj.type = DraggedNodeType.RESOURCE_IN;
                            }
                            break;

                        default:
                            break;
                    }
                    // The display name is parsed and traced, but only the actual name is stored.
                    newDraggedObj.name = nodeName;
                    draggedObjectList.Add(newDraggedObj);
                }
            }
            catch (Exception e)
            {
                // Any exception ends the parse, and the entries already added stay in the list.
                Trace.WriteException(e);
            }
        }
    }
}
