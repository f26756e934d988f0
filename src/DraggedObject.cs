/*
 * Turns the names of selected tree nodes into typed drag items. Parse clears draggedObjectList,
 * then splits each node's Name on commas with a small state machine. The name has up to four
 * fields: a tab code, a target node kind, an actual name and a display name. The first two fields
 * pick a DraggedNodeType, and one DraggedObjectStruct holding that type and the actual name is
 * appended. The display name is only logged, and any exception is logged and ends parsing, leaving
 * the items added so far.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    class DraggedObject
    {
        /// <summary>
        /// Parse assigns only six of these values; a node whose fields match none of its cases
        /// keeps PORT, the struct's default.
        /// </summary>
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
            TALLYTYPE
        };

        /// <summary>
        /// Steps of the field parser, in the order the comma-separated fields appear.
        /// </summary>
        public enum ParseState
        {
            DEFAULT_PARAM,
            VALIDATION,
            ACTUAL_NAME,
            DEFAULT_NAME
        };

        public struct DraggedObjectStruct
        {
            public DraggedNodeType type;
            public string name;
        };

        /// <summary>
        /// Refilled from scratch by each Parse call, with one entry per node parsed before any
        /// stop.
        /// </summary>
        public List<DraggedObjectStruct> draggedObjectList;

        public DraggedObject()
        {
            draggedObjectList = new List<DraggedObjectStruct>();
        }

        public void Parse(List<TreeNode> selectedNodes)
        {
            // ptr is the index of the comma just found and, after the step, one past it; endPtr is
            // where the next field starts. DEFAULT_PARAM searches from 0, so values left from the
            // previous node are not used.
            int ptr = 0;
            int endPtr = 0;
            string defaultParam = "";
            string targetObject = "";
            string actualName = "";
            string displayName = "";
            ParseState parseState = ParseState.DEFAULT_PARAM;
            bool parsing = true;
  
            try
            {
                draggedObjectList.Clear();
                for (int i = 0; i < selectedNodes.Count; i++)
                {

                    string text = selectedNodes[i].Name;
                    // An empty or null Name stops the whole parse, not just this node; nodes
                    // already parsed stay in the list.
                    if (text == null || text == "") return;
                    DraggedObjectStruct dragObject = new DraggedObjectStruct();
                    // Fields the name lacks must read as empty rather than keep the previous
                    // node's values.
                    targetObject = ""; actualName = ""; displayName = "";
                    // Example: "0,UMD,Cam1,Camera 1" gives tab "0" (next field starts at 2),
                    // target "UMD" (comma at 5), actual name "Cam1" (Substring(6,4)) and display
                    // name "Camera 1" from index 11, so the item is a UMD named Cam1.
                    while (parsing)
                    {
                        switch (parseState)
                        {
                            case ParseState.DEFAULT_PARAM:
                                ptr = text.IndexOf(",", 0); // find comma
                                if (ptr >= 0)
                                {
                                    defaultParam = text.Substring(0, ptr);
                                    parseState = ParseState.VALIDATION;
                                }
                                else
                                {
                                    defaultParam = text;
                                    parsing = false;
                                }
                                break;
                            case ParseState.VALIDATION:
                                ptr = text.IndexOf(",", ptr);  
                                if (ptr >= 0)
                                {
                                    targetObject = text.Substring(endPtr, ptr - endPtr);
                                    parseState = ParseState.ACTUAL_NAME;
                                }
                                else
                                {
                                    // With no further comma the rest of the text is this field,
                                    // and the later fields stay empty.
                                    targetObject = text.Substring(endPtr);
                                    parsing = false;
                                }
                                break;
                            case ParseState.ACTUAL_NAME:
                                ptr = text.IndexOf(",", ptr);
                                if (ptr >= 0)
                                {
                                    // A further comma starts the display name, read in
                                    // DEFAULT_NAME.
                                    actualName = text.Substring(endPtr, ptr - endPtr);
                                    parseState = ParseState.DEFAULT_NAME;
                                }
                                else
                                {
                                    actualName = text.Substring(endPtr);
                                    parsing = false;
                                }
                                break;
                            case ParseState.DEFAULT_NAME:
                                // Takes everything after the third comma, so any further commas
                                // stay part of the display name.
                                displayName = text.Substring(endPtr);
                                parsing = false;
                                break;
                        }
                        // Steps past the comma just found so the next field and the next search
                        // begin after it.
                        ptr++;
                        endPtr = ptr;
                    }
                    // Restores the loop flag and the start state for the next node.
                    parsing = true;
                    parseState = ParseState.DEFAULT_PARAM;
                    Trace.TraceEvent("DragObject #" + i.ToString() + "  parsed tabID: " + defaultParam + "  type: " + dragObject.type.ToString() + "  actual name: " + actualName + "  display name: " + displayName);

                    // Only tab codes "0" and "1" with a known target set the type; any other text
                    // leaves the default.
                    if (defaultParam == "0")
                    {
                        // its through default port editor tabs
                        if (targetObject == "PORTSNODE")
                        {
                                                dragObject.type = DraggedNodeType.PORT;

                        }
                        else if (targetObject == "UMD")
                        {
                            dragObject.type = DraggedNodeType.UMD;
                        }
                        else if (targetObject == "GPIOutNode")
                        {
                            dragObject.type = DraggedNodeType.GPI_OUT;
                        }
                        else if (targetObject == "SourceNode")
                        {
                            dragObject.type = DraggedNodeType.SOURCE;
                        }
                    }
                    else if (defaultParam == "1")
                    {
                        // its through resource governor
                        if (targetObject == "OP")
                        {
                            dragObject.type = DraggedNodeType.RESOURCE_OUT;
                        }
                        else if (targetObject == "IP")
                        {
                            dragObject.type = DraggedNodeType.RESOURCE_IN;
                        }
                    }
                    // The stored name is the third field; the display name is not kept.
                    dragObject.name = actualName;
                    draggedObjectList.Add(dragObject);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }
        }
    }
}
