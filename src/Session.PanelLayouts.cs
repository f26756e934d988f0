/*
 * Reads and writes the panel layout sections of a session XML file, and also reads macro
 * definitions and writes monitor walls. LoadSessionPanelLayout walks one section with a
 * forward-only XmlTextReader. It resolves layout, device and profile names through Tables, builds
 * one panel object per layout_object on the shared rcpLayoutControl, and adds that object to its
 * layout table once a height has been applied. The three Save methods write the matching
 * rcp_panel_layout, lcp_panel_layout and lcp_profile_layout sections, and profile groups go
 * through WriteLcpProfileGroupEntry and its resource and button list helpers. The reader checks
 * each child of a layout_object by name in one fixed sequence and cannot go back, so the writers
 * must keep this order: association, object_type, panel_id, assigned_panel_buttons, lcp_groups,
 * x_pos, y_pos, width, height.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Renci.SshNet;

namespace TallyConsoleApplication
{
    public partial class Session
    {
        /// <summary>
        /// Loads one panel layout section whose start tag must be under the reader. Returns true
        /// when the section's end tag is consumed, when the input ends, or when the section is
        /// empty. Returns false, with ex set, when anything throws, including the missing-tag
        /// exception raised below. A *_layout_name element selects layoutTable, and each
        /// layout_object fills the locals below in order. A layout_entry end tag clears
        /// layoutTable, so every entry needs its own name element before its objects.
        /// </summary>
        bool LoadSessionPanelLayout(XmlTextReader reader, string section, ref Exception ex)
        {
            // Layout chosen by the latest *_layout_name element. Objects are added to it, and it
            // is set back to null when its layout_entry closes.
            LayoutTable layoutTable = null;
            // Object built for the current layout_object. It stays null when the device or profile
            // was not found or object_type was missing; the buttons are then read and dropped, and
            // the position elements log errors.
            _PanelObject panelObject = null;
            // Device named by either associated_rcp_device or associated_lcp_panel; both are
            // looked up with GetFirstInterfaceDevice and stored here.
            _CPDevice cpDevice = null;
            // Profile named by associated_lcp_profile; only the profile branch under object_type
            // checks it.
            LCPProfile lcpProfile = null;
            // Profile view of panelObject, used when lcp_group_entry elements add groups. It is
            // only assigned when a profile object is created and is not cleared when a new
            // layout_object starts.
            LCPProfileObject lcpProfileObject = null;
            bool useControlStyle = false;
            // Starts as UMD_SINGLE_16x9, which none of the three object branches handle. It is not
            // reset per layout_object, so an object without object_type is handled with the type
            // of the object read before it.
            LayoutObjectType layoutObjectType = LayoutObjectType.UMD_SINGLE_16x9;
            // Per-button attribute values. They are reset at the start of each rcp_button or
            // lcp_button, so a missing attribute gives -1, null or false rather than the previous
            // button's value.
            int buttonIndex = -1;
            int orderIndex = -1;
            string groupName = null;
            string outputLEDname = null;
            string controlStyle = null;
            // True only after a height was applied to an existing panel object. It gates adding
            // the object to its layout and is cleared at each new layout_object and after each
            // add.
            bool isHeightLoaded = false;

            Utils.__LINE__();

            try
            {
                // The reader must already be on the section's start tag. Any other node leads to
                // the exception in the else branch, which the catch turns into a false result.
                if (reader.Name == section)
                {
                    // An empty section element is consumed with Read further down, and the method
                    // then returns true with nothing loaded.
                    if (!reader.IsEmptyElement)
                    {
                        // Consumes the section start tag, so the loop begins at its first child
                        // node.
                        reader.ReadStartElement(section);

                        // Each pass handles one node. A start tag is consumed and dispatched by
                        // name. An end tag is consumed, clearing layoutTable for layout_entry or
                        // returning for the section. Any other node, such as text, is skipped.
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // The name and emptiness are captured before ReadStartElement,
                                // because after that call the reader is already on the next node.
                                string elementName = reader.Name;
                                bool isEmptyElement = reader.IsEmptyElement;

                                // After this the reader is on the first child, or on the next
                                // sibling when the element was empty.
                                reader.ReadStartElement(elementName);

                                // Empty elements such as <layout_object/> are consumed by the call
                                // above and get no further handling.
                                if (!isEmptyElement)
                                {
                                    /*
                                     * 
                                     * REMOTE PANEL LAYOUT SECTION (ELEMENT) - ENTRY : BEGIN
                                     * 
                                     */
                                    if (elementName == "layout_entry")
                                    {
                                        // Nothing is read here. The entry's children come back
                                        // through the outer loop, and its end tag is handled in
                                        // the EndElement branch, where layoutTable is cleared.
                                        Utils.__LINE__();
                                    }
                                    /*
                                     * 
                                     * REMOTE PANEL LAYOUT SECTION (ELEMENT) - ENTRY : END
                                     * 
                                     */
                                    else if (elementName == "lcp_layout_name")
                                    {
                                        // The element's text is not read here. The outer loop
                                        // skips the text node on its next pass and then consumes
                                        // the end tag in the EndElement branch.
                                        Utils.__LINE__();
                                    }
                                    /*
                                    * 
                                    * REMOTE PANEL LAYOUT SECTION (ELEMENT) - RCP LAYOUT NAME : BEGIN
                                    * 
                                    */
                                    else if (elementName == "rcp_layout_name")
                                    {
                                        Utils.__LINE__();
                                        Utils.__LINE__();

                                        // Looks up the RCP layout by the element text. If the
                                        // lookup gives null, no object in this entry is added,
                                        // because the add at the end of layout_object requires a
                                        // table.
                                        layoutTable = Tables.GetRCPLayout(reader.ReadString());
                                        reader.ReadEndElement();
                                    }
                                    /*
                                     * 
                                     * REMOTE PANEL LAYOUT SECTION (ELEMENT) - RCP LAYOUT NAME : END
                                     * 
                                     */
                                    else if (elementName == "lcp_panel_layout_name")
                                    {
                                        Utils.__LINE__();
                                        Utils.__LINE__();

                                        // Same pattern for LCP panel layouts. The table is later
                                        // cast to LCPLayout when an LCP panel object is built from
                                        // it.
                                        layoutTable = Tables.GetLCPPanelLayout(reader.ReadString());
                                        reader.ReadEndElement();
                                    }
                                    else if (elementName == "lcp_profile_layout_name")
                                    {
                                        Utils.__LINE__();
                                        Utils.__LINE__();

                                        // Same pattern for LCP profile layouts, which the profile
                                        // branch also casts to LCPLayout.
                                        layoutTable = Tables.GetLCPProfileLayout(reader.ReadString());
                                        reader.ReadEndElement();
                                    }
                                    else if (elementName == "layout_object")
                                    {
                                        Utils.__LINE__();
                                        // Clears per-object state so that a missing association
                                        // element or height in this object cannot reuse the
                                        // previous object's values.
                                        panelObject = null;
                                        cpDevice = null;
                                        lcpProfile = null;
                                        isHeightLoaded = false;
                                        Utils.__LINE__();

                                        /*
                                         * RCP PANEL LAYOUT
                                         */
                                        if (reader.Name == "associated_rcp_device")
                                        {
                                            Utils.__LINE__();

                                            // An empty association element leaves cpDevice null,
                                            // so no panel object is created for this
                                            // layout_object.
                                            if (reader.IsEmptyElement)
                                                reader.Read();
                                            else
                                            {
                                                // ReadStartElement, ReadString and ReadEndElement
                                                // together read a text-only element and leave the
                                                // reader on its next sibling, where the following
                                                // name checks look.
                                                reader.ReadStartElement(reader.Name);
                                                // A null result leaves cpDevice null. A device of a
                                                // class other than _CPDevice makes the cast throw,
                                                // which ends the whole load through the catch.
                                                cpDevice = (_CPDevice)Tables.GetFirstInterfaceDevice(reader.ReadString());
                                                reader.ReadEndElement();
                                            }
                                        }
                                        /*
                                         * LCP PANEL LAYOUT
                                         */
                                        else if (reader.Name == "associated_lcp_panel")
                                        {
                                            Utils.__LINE__();

                                            if (reader.IsEmptyElement)
                                                reader.Read();
                                            else
                                            {
                                                reader.ReadStartElement(reader.Name);
                                                // LCP panels come from the same device lookup and go
                                                // into the same cpDevice variable as RCP devices.
                                                // The object_type branch below decides which device
                                                // class the value is cast to.
                                                cpDevice = (_CPDevice)Tables.GetFirstInterfaceDevice(reader.ReadString());
                                                reader.ReadEndElement();
                                            }
                                        }
                                        /*
                                         * LCP PROFILE LAYOUT
                                         */
                                        else if (reader.Name == "associated_lcp_profile")
                                        {
                                            Utils.__LINE__();

                                            if (reader.IsEmptyElement)
                                                reader.Read();
                                            else
                                            {
                                                reader.ReadStartElement(reader.Name);
                                                // A profile is kept apart from cpDevice because it
                                                // is a different kind of object; only the profile
                                                // branch below reads it.
                                                lcpProfile = Tables.GetLCPProfile(reader.ReadString());
                                                reader.ReadEndElement();
                                            }
                                        }
                                        /*
                                         * 
                                         * SHARED PANEL LAYOUT
                                         * 
                                         */
                                        if (reader.Name == "object_type")
                                        {
                                            // This check is not chained with else to the
                                            // association checks, so object_type is read whichever
                                            // association element came before it, or if none did.
                                            Utils.__LINE__();

                                            if (reader.IsEmptyElement)
                                                reader.Read();
                                            else
                                            {
                                                Utils.__LINE__();

                                                reader.ReadStartElement(reader.Name);
                                                // Enum.Parse throws on a name that is not in
                                                // LayoutObjectType, which ends the load through the
                                                // catch.
                                                layoutObjectType = (LayoutObjectType)Enum.Parse(typeof(LayoutObjectType), reader.ReadString());
                                                // REMOTE_CONTROL_PANEL, which
                                                // SaveSessionRCPPanelLayout writes for older session
                                                // versions, is mapped to RCP_LAYOUT_OBJECT so both
                                                // spellings build the same object.
                                                layoutObjectType = (layoutObjectType == LayoutObjectType.REMOTE_CONTROL_PANEL) ? LayoutObjectType.RCP_LAYOUT_OBJECT : layoutObjectType;
                                                reader.ReadEndElement();

                                                Utils.__LINE__();

                                                /*
                                                 * RCP PANEL LAYOUT
                                                 */
                                                if (layoutObjectType == LayoutObjectType.RCP_LAYOUT_OBJECT)
                                                {
                                                    Utils.__LINE__();

                                                    // Without a device no object is made. The later
                                                    // elements are still consumed so the reader stays in
                                                    // step with the file.
                                                    if (cpDevice != null)
                                                    {
                                                        CPLayoutControl cltlf = frmTallySystem.mainFormControl.rcpLayoutControl;
                                                        // The layout is made current on the shared control
                                                        // before construction, because the constructor
                                                        // receives it back through GetCurrentRCPLayout.
                                                        // Casting layoutTable to RCPLayout throws if the
                                                        // table is of another class.
                                                        cltlf.SetCurrentRCPLayout((RCPLayout)layoutTable);
                                                        panelObject = new CameraDelegationPanel(cltlf, (RCPLayout)cltlf.GetCurrentRCPLayout(), (RCPDevice)cpDevice, 0, 0, 0);
                                                        if (panelObject == null)
                                                        {
                                                            Trace.LogError("Warning: Layout object in LoadSessionRCPPanelLayout could not be created...");
                                                        }
                                                    }
                                                }
                                                /*
                                                 * LCP PANEL LAYOUT
                                                 */
                                                else if (layoutObjectType == LayoutObjectType.LCP_PANEL_LAYOUT_OBJECT)
                                                {
                                                    Utils.__LINE__();

                                                    if (cpDevice != null)
                                                    {
                                                        CPLayoutControl cltlf = frmTallySystem.mainFormControl.rcpLayoutControl;
                                                        cltlf.SetCurrentLCPLayout((LCPLayout)layoutTable);
                                                        // Same order as the RCP branch: the LCP layout is
                                                        // made current first and then passed in through
                                                        // GetCurrentLCPLayout, with the device cast to
                                                        // LCPDevice.
                                                        panelObject = new LcpCameraDelegationPanel(cltlf, cltlf.GetCurrentLCPLayout(), (LCPDevice)cpDevice, 0, 0, 0);
                                                        if (panelObject == null)
                                                        {
                                                            Trace.LogError("Warning: Layout object in LoadSessionPanelLayout could not be created...");
                                                        }
                                                    }

                                                }
                                                /*
                                                 * LCP PROFILE LAYOUT
                                                 */
                                                else if (layoutObjectType == LayoutObjectType.LCP_PROFILE_LAYOUT_OBJECT)
                                                {
                                                    Utils.__LINE__();

                                                    // A profile object depends on lcpProfile, not
                                                    // cpDevice, so a profile layout needs
                                                    // associated_lcp_profile to have resolved.
                                                    if (lcpProfile != null)
                                                    {
                                                        CPLayoutControl cltlf = frmTallySystem.mainFormControl.rcpLayoutControl;
                                                        // Profile layouts are made current through
                                                        // SetCurrentLCPLayout on the same shared control as
                                                        // panel layouts.
                                                        cltlf.SetCurrentLCPLayout((LCPLayout)layoutTable);
                                                        panelObject = new LcpCameraDelegationProfile(cltlf, cltlf.GetCurrentLCPLayout(), lcpProfile, 0, 0, 0);
                                                        // The profile view is kept so that group entries
                                                        // under lcp_groups can be attached to this object
                                                        // with LCPGroupAdd.
                                                        lcpProfileObject = ((LCPProfileObject)panelObject);
                                                        if (panelObject == null)
                                                        {
                                                            Trace.LogError("Warning: Layout object in LoadSessionanelLayout could not be created...");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        /*
                                         * 
                                         * SHARED PANEL LAYOUT TO LOAD
                                         * 
                                         */
                                        if (reader.Name == "panel_id")
                                        {
                                            // The ID is read even without a panel object so the
                                            // reader moves past the element. It is only stored
                                            // when an object exists.
                                            if (reader.IsEmptyElement)
                                                reader.Read();
                                            else
                                            {
                                                reader.ReadStartElement(reader.Name);
                                                // ReadContentAsInt reads the text content as an int
                                                // and throws on text that is not a number, which
                                                // ends the load.
                                                int panelID = reader.ReadContentAsInt();
                                                reader.ReadEndElement();
                                                if (panelObject != null)
                                                {
                                                    panelObject.PanelID = panelID;
                                                }
                                            }

                                        }
                                        /*
                                         * 
                                         * SHARED PANEL LAYOUT
                                         * 
                                         */
                                        Utils.__LINE__();


                                        // Button children keep all their data in attributes. Each
                                        // one is read as a unit by walking its attributes and then
                                        // calling Read.
                                        if (reader.Name == "assigned_panel_buttons")
                                        {
                                            if (reader.IsEmptyElement)
                                                reader.Read();
                                            else
                                            {
                                                reader.ReadStartElement(reader.Name);

                                                Utils.__LINE__();

                                                // The loop stops at the first node that is neither
                                                // rcp_button nor lcp_button. That node needs to be
                                                // this element's end tag for the ReadEndElement
                                                // below.
                                                while (!reader.EOF && (reader.Name == "rcp_button" || reader.Name == "lcp_button"))
                                                {
                                                    // Every button starts from these defaults. For
                                                    // example, a button without order_index gets -1
                                                    // rather than the previous button's order.
                                                    useControlStyle = false;
                                                    buttonIndex = -1;
                                                    orderIndex = -1;
                                                    groupName = null;
                                                    outputLEDname = null;
                                                    controlStyle = null;
                                                    _ButtonOverlay.LCPSpecialButtonType lcpButtonType = _ButtonOverlay.LCPSpecialButtonType.NORMAL;

                                                    Utils.__LINE__();

                                                    // Attribute names not listed here are ignored.
                                                    // Convert.ToInt32 throws on index or order_index
                                                    // text that is not a number, which ends the load.
                                                    while (reader.MoveToNextAttribute())
                                                    {
                                                        if (reader.Name == "index")
                                                        {
                                                            buttonIndex = Convert.ToInt32(reader.Value);
                                                        }
                                                        else if (reader.Name == "led_output_name")
                                                        {
                                                            outputLEDname = reader.Value;
                                                        }
                                                        else if (reader.Name == "group_name")
                                                        {
                                                            groupName = reader.Value;
                                                        }
                                                        else if (reader.Name == "order_index")
                                                        {
                                                            orderIndex = Convert.ToInt32(reader.Value);
                                                        }
                                                        else if (reader.Name == "lcp_type")
                                                        {
                                                            // GetLcpButtonTypeEnum converts the lcp_type text,
                                                            // which the LCP writers in this file produce with
                                                            // LcpButtonType.ToString.
                                                            lcpButtonType = _ButtonOverlay.GetLcpButtonTypeEnum(reader.Value);
                                                        }
                                                        else if (reader.Name == "control_style")
                                                        {
                                                            // Records that the attribute was present at all,
                                                            // even with an empty value. Only the RCP Load call
                                                            // receives this flag.
                                                            useControlStyle = true;
                                                            controlStyle = reader.Value;
                                                        }
                                                    }
                                                    // Read moves from the last attribute past the button
                                                    // element. This depends on saved buttons having no
                                                    // child content, which holds for the writers below.
                                                    reader.Read();

                                                    // The button goes to the Load of the class chosen by
                                                    // object_type. A null panelObject casts to null and
                                                    // the button is dropped, while an object of another
                                                    // class makes the cast throw.
                                                    if (layoutObjectType == LayoutObjectType.RCP_LAYOUT_OBJECT)
                                                    {
                                                        RCPPanelObject rcpPanelObject = (RCPPanelObject)panelObject;
                                                        if (rcpPanelObject != null)
                                                        {
                                                            // Only this call receives the device, group name,
                                                            // LED output name and the flag for control_style.
                                                            rcpPanelObject.Load(panelObject, cpDevice, groupName, buttonIndex, orderIndex, outputLEDname, controlStyle, useControlStyle);
                                                        }
                                                    }
                                                    else if (layoutObjectType == LayoutObjectType.LCP_PANEL_LAYOUT_OBJECT)
                                                    {
                                                        LCPPanelObject lcpPanelObject = (LCPPanelObject)panelObject;
                                                        if (lcpPanelObject != null)
                                                        {
                                                            // The LCP panel form takes only index, order and
                                                            // style; led_output_name and group_name are parsed
                                                            // but not passed on.
                                                            lcpPanelObject.Load(panelObject, buttonIndex, orderIndex, controlStyle);
                                                        }
                                                    }
                                                    else if (layoutObjectType == LayoutObjectType.LCP_PROFILE_LAYOUT_OBJECT)
                                                    {
                                                        LCPProfileObject lcpProfileObject2 = (LCPProfileObject)panelObject;
                                                        if (lcpProfileObject2 != null)
                                                        {
                                                            // The profile form also takes the special button
                                                            // type from lcp_type, which is NORMAL when the
                                                            // attribute is missing.
                                                            lcpProfileObject2.Load(panelObject, buttonIndex, orderIndex, controlStyle, lcpButtonType);
                                                        }
                                                    }
                                                }

                                                Utils.__LINE__();

                                                reader.ReadEndElement();
                                            }
                                        }
                                        /* LCP GROUPS START */
                                        if (!reader.EOF && reader.Name == "lcp_groups")
                                        {
                                            Utils.__LINE__();

                                            if (reader.IsEmptyElement)
                                                reader.Read();
                                            else
                                            {
                                                reader.ReadStartElement(reader.Name);

                                                /*
                                                 * 
                                                 * SHARED PANEL LAYOUT
                                                 * 
                                                 */
                                                if (layoutObjectType == LayoutObjectType.LCP_PROFILE_LAYOUT_OBJECT)
                                                {
                                                    // Groups are built only for profile objects. For
                                                    // other types, no group entries are read before the
                                                    // end tag is consumed below.
                                                    Utils.__LINE__();


                                                    // Each lcp_group_entry holds its attributes, then an
                                                    // optional resource_list, then an optional
                                                    // button_list, and is checked in that order.
                                                    while (!reader.EOF && reader.Name == "lcp_group_entry")
                                                    {
                                                        // An empty entry is passed over, and no group is
                                                        // created for it.
                                                        if (reader.IsEmptyElement)
                                                            reader.Read();
                                                        else
                                                        {
                                                            // A new group per entry. It is attached to the
                                                            // profile only if it ends with a type other than
                                                            // NULL and at least one button.
                                                            _PanelObject.LCPGroup lcpGroup = new _PanelObject.LCPGroup();

                                                            Utils.__LINE__();

                                                            // These are separate if statements rather than an
                                                            // else chain, so each attribute name is tested
                                                            // against all three.
                                                            while (reader.MoveToNextAttribute())
                                                            {
                                                                Utils.__LINE__();

                                                                if (reader.Name == "start_of_button_list")
                                                                {
                                                                    // Convert.ToInt32 throws on text that is not a
                                                                    // number, which ends the load.
                                                                    lcpGroup.buttonListStart = Convert.ToInt32(reader.Value);
                                                                }
                                                                if (reader.Name == "start_of_resource_list")
                                                                {
                                                                    // Whatever value is stored, resourceListStart is set
                                                                    // to 0 whenever this attribute is present.
                                                                    lcpGroup.resourceListStart = 0;
                                                                }
                                                                if (reader.Name == "group_type")
                                                                {
                                                                    // Enum.Parse throws on a group type name that
                                                                    // GroupType does not define, which ends the load.
                                                                    lcpGroup.groupType = (_PanelObject.LCPGroup.GroupType)Enum.Parse(typeof(_PanelObject.LCPGroup.GroupType), reader.Value);
                                                                }
                                                            }
                                                            // Read moves past the entry's start tag to its first
                                                            // child, where resource_list and button_list are
                                                            // looked for.
                                                            reader.Read();

                                                            ///////////////////////////////////////////////////
                                                            //
                                                            // Resource List
                                                            //
                                                            if (!reader.EOF && reader.Name == "resource_list")
                                                            {
                                                                // Declared outside the group_resource loop, so a
                                                                // resource without resource_index or
                                                                // resource_reference reuses the previous resource's
                                                                // value within the same list.
                                                                int resourceIndex = -1;
                                                                string entryRef = null;

                                                                Utils.__LINE__();

                                                                // An empty resource_list adds no resources, and the
                                                                // group keeps whatever it started with.
                                                                if (reader.IsEmptyElement)
                                                                    reader.Read();
                                                                else
                                                                {
                                                                    reader.ReadStartElement(reader.Name);

                                                                    while (!reader.EOF && reader.Name == "group_resource")
                                                                    {
                                                                        // A fresh object per resource, so type, target and
                                                                        // reference never carry over from one resource to
                                                                        // the next.
                                                                        TargetReferenceObject tro = new TargetReferenceObject();

                                                                        Utils.__LINE__();

                                                                        while (reader.MoveToNextAttribute())
                                                                        {
                                                                            if (reader.Name == "resource_index")
                                                                            {
                                                                                resourceIndex = Convert.ToInt32(reader.Value);
                                                                            }
                                                                            else if (reader.Name == "resource_type")
                                                                            {
                                                                                // Enum.Parse throws on a resource type name that
                                                                                // DragDropObjectType does not define, which ends the
                                                                                // load.
                                                                                tro.type = (DragDropObjectType)Enum.Parse(typeof(DragDropObjectType), reader.Value);
                                                                            }
                                                                            else if (reader.Name == "resource_target")
                                                                            {
                                                                                tro.target = reader.Value;
                                                                            }
                                                                            else if (reader.Name == "resource_reference")
                                                                            {
                                                                                entryRef = reader.Value;
                                                                            }
                                                                        }
                                                                        // Read moves past the self-contained group_resource
                                                                        // element to its next sibling.
                                                                        reader.Read();

                                                                        Utils.__LINE__();

                                                                        // Resources read before any resource_index appeared
                                                                        // in this list are discarded.
                                                                        if (resourceIndex != -1)
                                                                        {
                                                                            // The saved reference text is resolved against the
                                                                            // current tables. Types other than SOURCE and
                                                                            // TALLY_AREA keep whatever reference the new
                                                                            // TargetReferenceObject started with.
                                                                            switch (tro.type)
                                                                            {
                                                                                case DragDropObjectType.SOURCE:
                                                                                    // When no source matches, the resource is flagged as
                                                                                    // a placeholder and given a new Source built from
                                                                                    // resource_target, so the group still holds an
                                                                                    // object at this index. For example, a reference to
                                                                                    // a source that no longer exists gives
                                                                                    // lcpPlaceholder true and a Source for the saved
                                                                                    // target text.
                                                                                    tro.reference = Tables.GetSourceEntry(entryRef);
                                                                                    tro.lcpPlaceholder = tro.reference == null;
                                                                                    tro.reference = (tro.reference == null) ? new Source(tro.target) : tro.reference;
                                                                                    break;
                                                                                case DragDropObjectType.TALLY_AREA:
                                                                                    // Tally areas follow the same rule through the
                                                                                    // MultiCR tally area table, falling back to a new
                                                                                    // TallyArea built from the target text.
                                                                                    tro.reference = Tables.GetMultiCRTallyArea(entryRef);
                                                                                    tro.lcpPlaceholder = tro.reference == null;
                                                                                    tro.reference = (tro.reference == null) ? new TallyArea(tro.target) : tro.reference;
                                                                                    break;
                                                                            }

                                                                            // Places the resource at the saved index, which
                                                                            // WriteLcpProfileResourceList numbers from 0 in list
                                                                            // order. The function name and line values are
                                                                            // passed along with it.
                                                                            lcpGroup.ReplaceResource(resourceIndex, tro, Utils.__FUNCTION__("LoadSessionPanelLayout"), Utils.__LINE__());
                                                                        }
                                                                    }
                                                                    // Consumes </resource_list>, leaving the reader
                                                                    // where the button_list check looks.
                                                                    reader.ReadEndElement();
                                                                }
                                                            }
                                                            //
                                                            // Resource List
                                                            //
                                                            ///////////////////////////////////////////////////


                                                            ///////////////////////////////////////////////////
                                                            //
                                                            // Button List
                                                            //
                                                            if (!reader.EOF && reader.Name == "button_list")
                                                            {
                                                                Utils.__LINE__();

                                                                if (reader.IsEmptyElement)
                                                                    reader.Read();
                                                                else
                                                                {
                                                                    // ReadStartElement moves into the list. An empty
                                                                    // button_list was consumed by Read above and adds no
                                                                    // buttons, so the group is then dropped.
                                                                    reader.ReadStartElement(reader.Name);

                                                                    // Each group_button gives its position in the group
                                                                    // and, as group_button_id, the button Index used to
                                                                    // pick the overlay from the panel object.
                                                                    while (!reader.EOF && reader.Name == "group_button")
                                                                    {
                                                                        Utils.__LINE__();

                                                                        // Both start at -1. A button without
                                                                        // group_button_index is read and skipped below.
                                                                        int groupButtonIndex = -1;
                                                                        int groupButtonID = -1;
                                                                        // Declared per button, so a button without
                                                                        // group_button_type sets its overlay's type to
                                                                        // NORMAL below.
                                                                        _ButtonOverlay.LCPSpecialButtonType lcpButtonType = _ButtonOverlay.LCPSpecialButtonType.NORMAL;

                                                                        while (reader.MoveToNextAttribute())
                                                                        {
                                                                            if (reader.Name == "group_button_index")
                                                                            {
                                                                                groupButtonIndex = Convert.ToInt32(reader.Value);
                                                                            }
                                                                            else if (reader.Name == "group_button_id")
                                                                            {
                                                                                groupButtonID = Convert.ToInt32(reader.Value);
                                                                            }
                                                                            else if (reader.Name == "group_button_resource")
                                                                            {
                                                                                // The value is converted but the result is not kept.
                                                                                // Text that is not a number still throws and ends
                                                                                // the load.
                                                                                Convert.ToInt32(reader.Value);
                                                                            }
                                                                            else if (reader.Name == "group_button_type")
                                                                            {
                                                                                lcpButtonType = _ButtonOverlay.GetLcpButtonTypeEnum(reader.Value);
                                                                            }
                                                                        }
                                                                        // Read moves past the self-contained group_button
                                                                        // element.
                                                                        reader.Read();

                                                                        // Buttons are linked only when a position was given
                                                                        // and a panel object exists. group_button_id is not
                                                                        // checked and is used directly as the overlay index.
                                                                        if (groupButtonIndex != -1 && panelObject != null)
                                                                        {
                                                                            Utils.__LINE__();

                                                                            // The type is set on the overlay before the same
                                                                            // overlay goes to UpdateGroupButton together with
                                                                            // the panel object and both indices.
                                                                            panelObject.GetButtonOverlays()[groupButtonID].LcpButtonType = lcpButtonType;
                                                                            lcpGroup.UpdateGroupButton(panelObject, groupButtonIndex, groupButtonID, panelObject.GetButtonOverlays()[groupButtonID]);
                                                                        }
                                                                    }
                                                                    // Consumes </button_list>.
                                                                    reader.ReadEndElement();
                                                                }
                                                            }
                                                            //
                                                            // Button List
                                                            //
                                                            ///////////////////////////////////////////////////

                                                            if (lcpGroup.groupType != _PanelObject.LCPGroup.GroupType.NULL && lcpGroup.ButtonList.Count > 0)
                                                            {
                                                                lcpProfileObject.LCPGroupAdd(lcpGroup);
                                                            }
                                                            // Consumes </lcp_group_entry>, so the next pass
                                                            // starts at the following entry or at the end of
                                                            // lcp_groups.
                                                            reader.ReadEndElement();
                                                        }
                                                    }
                                                }
                                                // Consumes </lcp_groups> for every object type.
                                                reader.ReadEndElement();
                                            }
                                        }
                                        /* LCP GROUPS END */
                                        /*
                                         * 
                                         * SHARED PANEL LAYOUT TO LOAD
                                         * 
                                         */
                                        if (reader.Name == "x_pos")
                                        {
                                            // An empty <x_pos/> is consumed and leaves Left
                                            // unchanged.
                                            if (reader.IsEmptyElement)
                                                reader.Read();
                                            else
                                            {
                                                reader.ReadStartElement(reader.Name);
                                                // Without an object, the value text is stepped over
                                                // with Read so the ReadEndElement below finds
                                                // </x_pos>.
                                                if (panelObject != null)
                                                {
                                                    panelObject.Left = reader.ReadContentAsInt();
                                                    // UpdatePosition runs after each single coordinate
                                                    // or size, so it can run up to four times per object
                                                    // as x, y, width and height arrive.
                                                    panelObject.UpdatePosition();
                                                }
                                                else
                                                {
                                                    reader.Read();
                                                    Trace.LogError("Cannot set layout object property x_pos because layout object was not found");
                                                }
                                                // Consumes </x_pos> in both branches, leaving the
                                                // reader on y_pos or the next sibling.
                                                reader.ReadEndElement();
                                            }
                                        }
                                        /*
                                         * 
                                         * SHARED PANEL LAYOUT TO LOAD
                                         * 
                                         */
                                        Utils.__LINE__();

                                        if (reader.Name == "y_pos")
                                        {
                                            if (reader.IsEmptyElement)
                                                reader.Read();
                                            else
                                            {
                                                reader.ReadStartElement(reader.Name);
                                                if (panelObject != null)
                                                {
                                                    // ReadContentAsInt throws on text that is not a
                                                    // number, which ends the load as for x_pos.
                                                    panelObject.Top = reader.ReadContentAsInt();
                                                    panelObject.UpdatePosition();
                                                }
                                                else
                                                {
                                                    reader.Read();
                                                    Trace.LogError("Cannot set layout object property y_pos because layout object was not found");
                                                }
                                                // Consumes </y_pos>, leaving the reader on width or
                                                // the next sibling.
                                                reader.ReadEndElement();
                                            }
                                        }
                                        /*
                                         * 
                                         * SHARED PANEL LAYOUT TO LOAD
                                         * 
                                         */
                                        Utils.__LINE__();

                                        if (reader.Name == "width")
                                        {
                                            if (reader.IsEmptyElement)
                                                reader.Read();
                                            else
                                            {
                                                reader.ReadStartElement(reader.Name);
                                                if (panelObject != null)
                                                {
                                                    // A saved width of zero or less falls back to 180.
                                                    // For example, <width>0</width> or <width>-5</width>
                                                    // both give 180, while a width of 250 is applied as
                                                    // read.
                                                    int width = reader.ReadContentAsInt();
                                                    if (width <= 0)
                                                    {
                                                        width = 180;
                                                    }
                                                    panelObject.Width = width;
                                                    panelObject.UpdatePosition();
                                                }
                                                else
                                                {
                                                    reader.Read();
                                                    // Logged the same way as the position elements,
                                                    // after stepping over the value text.
                                                    Trace.LogError("Cannot set layout object property width because layout object was not found");
                                                }
                                                reader.ReadEndElement();
                                            }
                                        }
                                        /*
                                         * 
                                         * SHARED PANEL LAYOUT TO LOAD
                                         * 
                                         */
                                        Utils.__LINE__();

                                        if (reader.Name == "height")
                                        {
                                            if (reader.IsEmptyElement)
                                                reader.Read();
                                            else
                                            {
                                                reader.ReadStartElement(reader.Name);
                                                if (panelObject != null)
                                                {
                                                    // Height has no fallback like width, so zero or
                                                    // negative values are applied as read.
                                                    panelObject.Height = reader.ReadContentAsInt();
                                                    panelObject.UpdatePosition();
                                                    // Marks the object as ready. The add below happens
                                                    // only if this element was present and applied to an
                                                    // existing object.
                                                    isHeightLoaded = true;
                                                }
                                                else
                                                {
                                                    reader.Read();
                                                    Trace.LogError("Cannot set layout object property height because layout object was not found");
                                                }
                                                reader.ReadEndElement();
                                            }
                                        }
                                        /*
                                         * 
                                         * SHARED PANEL LAYOUT TO LOAD
                                         * 
                                         */
                                        Utils.__LINE__();

                                        // All three must hold: a layout named in this entry, a
                                        // built object, and an applied height. The object is added
                                        // to that layout, and the shared control is pointed at the
                                        // same layout once per added object.
                                        if (layoutTable != null && panelObject != null && isHeightLoaded)
                                        {
                                            layoutTable.Layout.AddLayoutObject(panelObject, null);
                                            frmTallySystem.mainFormControl.rcpLayoutControl.LayoutSource = layoutTable.Layout;
                                            // Cleared after the add, and again at the next
                                            // layout_object, so one height never adds two objects.
                                            isHeightLoaded = false;
                                        }
                                        else
                                            Utils.Breakpoint();
                                    }
                                    else
                                    {
                                        Utils.__LINE__();

                                        // Logs the unknown element with this method's name from
                                        // the current stack frame, then calls Skip on the node
                                        // that follows its start tag.
                                        Trace.Write1(new System.Diagnostics.StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + elementName + ">.  Skipping...");
                                        reader.Skip();
                                    }
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                Utils.__LINE__();

                                // Closing a layout_entry clears layoutTable, so objects in the
                                // next entry need that entry's own name element first.
                                if (reader.Name == "layout_entry")
                                {
                                    if (layoutTable != null)
                                        layoutTable = null;

                                }
                                else if (reader.Name == section)
                                {
                                    // The section's end tag is the normal exit. It is consumed and
                                    // true is returned, leaving the reader after the section.
                                    reader.ReadEndElement();
                                    return true;
                                }
                                // Any other end tag, such as </layout_object>, </layout_entry> or
                                // a name element's end left after skipping its text, is consumed
                                // here.
                                reader.ReadEndElement();
                            }
                            else
                                reader.Skip();
                        }
                    }
                    else
                        reader.Read();
                }
                else
                    throw new Exception("Missing <" + section + "> tag in XML file");

                // Reached when the loop hits EOF before the section's end tag, or after an empty
                // section was consumed.
                return (true);

            }
            catch (Exception e)
            {
                // The exception is logged and handed back through ex. Objects already added to
                // layouts before the failure stay added.
                Trace.WriteException(e, false, true);
                ex = e;
            }
            return (false);
        }

        /// <summary>
        /// Consumes lcp_groups only when the reader is on it as an empty element. It returns false
        /// in every case, even after consuming that element.
        /// </summary>
        bool LoadSessionLCPProfielButtonGroups(XmlTextReader reader, string section, ref Exception ex)
        {
            if (reader.Name == "lcp_groups" && reader.IsEmptyElement)
                reader.Read();

            return (false);
        }

        /// <summary>
        /// Writes every editable, named RCP layout as a layout_entry inside one rcp_panel_layout
        /// element, in the element order LoadSessionPanelLayout expects. Each grid object becomes a
        /// layout_object. Only RCPPanelObject instances carry device, type, ID and buttons, while
        /// every object gets x_pos, y_pos, width and height.
        /// </summary>
        void SaveSessionRCPPanelLayout(XmlTextWriter writer)
        {
                    writer.WriteStartElement("rcp_panel_layout");

                    foreach (RCPLayout rcpLayout in Tables.RCPLayoutList)
                    {
                        // Read-only layouts and layouts with a null or empty name are left out of
                        // the file.
                        if (!rcpLayout.ReadOnly && !String.IsNullOrEmpty(rcpLayout.Name))
                        {
                            writer.WriteStartElement("layout_entry");

                            // The name element comes first in the entry, so on load the layout
                            // table is known before any layout_object in it.
                            WriteXMLElementSet(writer, "rcp_layout_name", rcpLayout.Name);

                            foreach (LayoutObject alo in rcpLayout.Layout.GridObjects)
                            {
                                writer.WriteStartElement("layout_object");

                                // RCP PANEL OBJECT
                                if (alo is RCPPanelObject)
                                {
                                    RCPPanelObject cptobj = (RCPPanelObject)alo;
                                    // The device is saved by name and looked up again on load with
                                    // GetFirstInterfaceDevice.
                                    WriteXMLElementSet(writer, "associated_rcp_device", cptobj.GetRCPPanel().Name);

                                    // The real object type is written when LCP port devices exist,
                                    // when no session version is set, or when CompareVersions
                                    // against 3.8 returns zero or more. Otherwise
                                    // REMOTE_CONTROL_PANEL is written, which the loader maps back
                                    // to RCP_LAYOUT_OBJECT. For example, if CompareVersions ranks
                                    // the session version below 3.8 and no LCP ports are listed,
                                    // REMOTE_CONTROL_PANEL is written.
                                    if (PortDeviceList.lcpPortDeviceList.Count != 0)
                                    {
                                        WriteXMLElementSet(writer, "object_type", alo.LayoutObjectType.ToString());
                                    }
                                    else if (TallyConsoleApplication.Session.Version == null)
                                    {
                                        WriteXMLElementSet(writer, "object_type", alo.LayoutObjectType.ToString());
                                    }
                                    else
                                    {
                                        if (Utils.CompareVersions(TallyConsoleApplication.Session.Version, "3.8") >= 0)
                                        {
                                            WriteXMLElementSet(writer, "object_type", alo.LayoutObjectType.ToString());
                                        }
                                        else
                                        {
                                            WriteXMLElementSet(writer, "object_type", LayoutObjectType.REMOTE_CONTROL_PANEL.ToString());
                                        }
                                    }

                                    // Written after object_type, where the loader checks for
                                    // panel_id next.
                                    WriteXMLElementSet(writer, "panel_id", cptobj.PanelID.ToString());


                                    writer.WriteStartElement("assigned_panel_buttons");

                                    // Each button is an rcp_button element with attributes only,
                                    // which the loader depends on when it calls Read after the
                                    // last attribute.
                                    foreach (RCPButton pbutton in cptobj.GetPanelButtons())
                                    {
                                        /*
                                         *
                                         * RCP BUTTON ASSIGNMENTS
                                         *
                                         */
                                        writer.WriteStartElement("rcp_button");
                                        writer.WriteStartAttribute("index");
                                        writer.WriteString(pbutton.Index.ToString());
                                        writer.WriteEndAttribute();
                                        // An attribute with nothing to write is still opened and
                                        // closed, giving an empty value. On load that empty string
                                        // is stored as it is, not as null.
                                        writer.WriteStartAttribute("led_output_name");
                                        if (pbutton.LEDOutputEntry != null)
                                            writer.WriteString(pbutton.LEDOutputEntry.Name);
                                        writer.WriteEndAttribute();
                                        // Like led_output_name, group_name is left empty when the
                                        // button has no group.
                                        writer.WriteStartAttribute("group_name");
                                        if (pbutton.Group != null)
                                            writer.WriteString(pbutton.Group.Name.ToString());
                                        writer.WriteEndAttribute();
                                        writer.WriteStartAttribute("order_index");
                                        writer.WriteString(pbutton.PhysicalOrderIndex.ToString());
                                        writer.WriteEndAttribute();
                                        // control_style is always written, so every RCP button
                                        // read back from this output has useControlStyle set to
                                        // true.
                                        writer.WriteStartAttribute("control_style");
                                        writer.WriteString(pbutton.ButtonStyleName);
                                        writer.WriteEndAttribute();
                                        // With only attributes written, the writer closes the
                                        // button as an empty element.
                                        writer.WriteEndElement();
                                    }
                                    writer.WriteEndElement();
                                }

                                // Position and size are written for every grid object, including
                                // objects that are not RCP panel objects. On load, such objects
                                // get no panel object and are not added.
                                WriteXMLElementSet(writer, "x_pos", alo.Left.ToString());
                                WriteXMLElementSet(writer, "y_pos", alo.Top.ToString());

                                WriteXMLElementSet(writer, "width", alo.Width.ToString());
                                WriteXMLElementSet(writer, "height", alo.Height.ToString());



                                // Closes layout_object. The loader consumes this end tag in its
                                // EndElement branch.
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
        }

        /// <summary>
        /// Writes LCP panel layouts the same way as the RCP writer. When no LCP port devices are
        /// listed, nothing is written at all, not even the lcp_panel_layout element.
        /// </summary>
        void SaveSessionLCPPanelLayout(XmlTextWriter writer)
        {
            if (PortDeviceList.lcpPortDeviceList.Count == 0)
                return;

            writer.WriteStartElement("lcp_panel_layout");

            foreach (LCPLayout lcpLayout in Tables.LCPPanelLayoutList)
            {
                // The same editability and name filter as for RCP layouts.
                if (!lcpLayout.ReadOnly && !String.IsNullOrEmpty(lcpLayout.Name))
                {
                    writer.WriteStartElement("layout_entry");

                    // On load, this name selects the table through Tables.GetLCPPanelLayout.
                    WriteXMLElementSet(writer, "lcp_panel_layout_name", lcpLayout.Name);

                    foreach (LayoutObject alo in lcpLayout.Layout.GridObjects)
                    {
                        writer.WriteStartElement("layout_object");

                        if (alo is LCPPanelObject)
                        {
                            LCPPanelObject lcpPanelObject = (LCPPanelObject)alo;
                            // The panel is saved by name and found again through the same device
                            // lookup as RCP devices.
                            WriteXMLElementSet(writer, "associated_lcp_panel", lcpPanelObject.GetLCPPanel().Name);

                            // The object type is always written as it is here, with no version
                            // check.
                            WriteXMLElementSet(writer, "object_type", alo.LayoutObjectType.ToString());

                            WriteXMLElementSet(writer, "panel_id", lcpPanelObject.PanelID.ToString());

                            writer.WriteStartElement("assigned_panel_buttons");

                            // Unlike RCP buttons, these carry lcp_type, take control_style from
                            // the assigned profile's displayed name, and have no group_name
                            // attribute.
                            foreach (LCPButton pbutton in lcpPanelObject.GetLCPButtons())
                            {
                                /*
                                 *
                                 * LCP PANEL LAYOUT
                                 *
                                 */
                                writer.WriteStartElement("lcp_button");
                                writer.WriteStartAttribute("index");
                                writer.WriteString(pbutton.Index.ToString());

                                writer.WriteEndAttribute();
                                writer.WriteStartAttribute("led_output_name");
                                if (pbutton.LEDOutputEntry != null)
                                    writer.WriteString(pbutton.LEDOutputEntry.Name);
                                writer.WriteEndAttribute();
                                writer.WriteStartAttribute("order_index");
                                writer.WriteString(pbutton.PhysicalOrderIndex.ToString());
                                writer.WriteEndAttribute();
                                writer.WriteStartAttribute("control_style");
                                // With no assigned profile, control_style is empty.
                                if (pbutton.AssignedProfile != null)
                                    writer.WriteString(pbutton.AssignedProfile.DisplayedName);
                                writer.WriteEndAttribute();
                                writer.WriteStartAttribute("lcp_type");
                                // The loader converts this text back with GetLcpButtonTypeEnum and
                                // passes it only to the profile Load, not to the LCP panel Load.
                                writer.WriteString(pbutton.PButtonOverlay.LcpButtonType.ToString());
                                writer.WriteEndAttribute();
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }

                        // Written for every grid object, so objects of other classes still get
                        // position and size but are not rebuilt on load.
                        WriteXMLElementSet(writer, "x_pos", alo.Left.ToString());
                        WriteXMLElementSet(writer, "y_pos", alo.Top.ToString());

                        WriteXMLElementSet(writer, "width", alo.Width.ToString());
                        WriteXMLElementSet(writer, "height", alo.Height.ToString());

                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes LCP profile layouts, and nothing when no LCP port devices are listed. Each
        /// LCPProfileObject also gets an lcp_groups element with its button groups.
        /// </summary>
        void SaveSessionLCPProfileLayout(XmlTextWriter writer)
        {
            if (PortDeviceList.lcpPortDeviceList.Count == 0)
                return;

            writer.WriteStartElement("lcp_profile_layout");

            foreach (LCPLayout lcpLayout in Tables.LCPProfileLayoutList)
            {
                if (!lcpLayout.ReadOnly && !String.IsNullOrEmpty(lcpLayout.Name))
                {
                    writer.WriteStartElement("layout_entry");

                    // On load, this name selects the table through Tables.GetLCPProfileLayout.
                    WriteXMLElementSet(writer, "lcp_profile_layout_name", lcpLayout.Name);

                    foreach (LayoutObject alo in lcpLayout.Layout.GridObjects)
                    {
                        writer.WriteStartElement("layout_object");

                        // Position and size are written inside this branch, so a grid object of
                        // any other class gets an empty layout_object.
                        if (alo is LCPProfileObject)
                        {
                            LCPProfileObject lcpProfObject = (LCPProfileObject)alo;
                            // The profile is saved by name and found again on load with
                            // Tables.GetLCPProfile.
                            WriteXMLElementSet(writer, "associated_lcp_profile", lcpProfObject.Profile.Name);

                            WriteXMLElementSet(writer, "object_type", alo.LayoutObjectType.ToString());

                            WriteXMLElementSet(writer, "panel_id", lcpProfObject.PanelID.ToString());

                            writer.WriteStartElement("assigned_panel_buttons");

                            foreach (LCPButton pbutton in lcpProfObject.GetLCPButtons())
                            {
                                /*
                                 *
                                 * LCP PANEL LAYOUT
                                 *
                                 */
                                writer.WriteStartElement("lcp_button");
                                writer.WriteStartAttribute("index");
                                writer.WriteString(pbutton.Index.ToString());
                                writer.WriteEndAttribute();
                                writer.WriteStartAttribute("led_output_name");
                                if (pbutton.LEDOutputEntry != null)
                                    writer.WriteString(pbutton.LEDOutputEntry.Name);
                                writer.WriteEndAttribute();
                                writer.WriteStartAttribute("order_index");
                                writer.WriteString(pbutton.PhysicalOrderIndex.ToString());
                                writer.WriteEndAttribute();
                                writer.WriteStartAttribute("control_style");
                                // Here control_style comes from the button's style name, as in the
                                // RCP writer, not from an assigned profile.
                                writer.WriteString(pbutton.ButtonStyleName);
                                writer.WriteEndAttribute();
                                writer.WriteStartAttribute("lcp_type");
                                writer.WriteString(pbutton.PButtonOverlay.LcpButtonType.ToString());
                                writer.WriteEndAttribute();
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();

                            // lcp_groups comes after assigned_panel_buttons and before x_pos, the
                            // order in which the loader checks for them.
                            writer.WriteStartElement("lcp_groups");
                            LCPProfileObject lcpProfileObject = (LCPProfileObject)alo;
                            int lcpGroupItr = 0;
                            // Groups are walked with an iterator index passed by reference.
                            // NextLCPGroup advances it, and the loop ends when a null group comes
                            // back.
                            _PanelObject.LCPGroup lcpGroup = lcpProfileObject.FirstLCPGroup(ref lcpGroupItr);
                            while (lcpGroup != null)
                            {
                                // A group without buttons writes nothing, so lcp_groups can end up
                                // empty.
                                WriteLcpProfileGroupEntry(writer, lcpGroup);
                                lcpGroup = lcpProfileObject.NextLCPGroup(ref lcpGroupItr);
                            }
                            writer.WriteEndElement();

                            // Written from the profile object after its groups, matching the
                            // loader's order.
                            WriteXMLElementSet(writer, "x_pos", lcpProfObject.Left.ToString());
                            WriteXMLElementSet(writer, "y_pos", lcpProfObject.Top.ToString());

                            WriteXMLElementSet(writer, "width", lcpProfObject.Width.ToString());
                            WriteXMLElementSet(writer, "height", lcpProfObject.Height.ToString());
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one lcp_group_entry, or nothing when the group has no buttons. The loader
        /// likewise drops groups without buttons or with type NULL.
        /// </summary>
        void WriteLcpProfileGroupEntry(XmlTextWriter writer, _PanelObject.LCPGroup lcpGroup)
        {
            if (lcpGroup.ButtonList.Count == 0)
                return;
            /*
             * 
             * LCP PROFILE LAYOUT : ASSIGNED GROUP
             * 
             */
            writer.WriteStartElement("lcp_group_entry");
            // The loader reads this back into buttonListStart with Convert.ToInt32.
            writer.WriteStartAttribute("start_of_button_list");
            writer.WriteString(lcpGroup.buttonListStart.ToString());
            writer.WriteEndAttribute();
            // resourceListStart is written, but the loader sets it to 0 whenever the attribute is
            // present.
            writer.WriteStartAttribute("start_of_resource_list");
            writer.WriteString(lcpGroup.resourceListStart.ToString());
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("group_type");
            // Written as the enum name, which the loader parses back with Enum.Parse.
            writer.WriteString(lcpGroup.groupType.ToString());
            writer.WriteEndAttribute();

            // The resource list must come before the button list, because the loader checks for
            // resource_list first and cannot go back.
            WriteLcpProfileResourceList(writer, lcpGroup);
            WriteLcpProfileButtonList(writer, lcpGroup);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes button_list with one group_button per button in the group, numbered from 0 in
        /// iteration order.
        /// </summary>
        void WriteLcpProfileButtonList(XmlTextWriter writer, _PanelObject.LCPGroup lcpGroup)
        {
            writer.WriteStartElement("button_list");
            int lcpGroupButtonItr = 0;
            int groupButtonIndex = 0;
            // Buttons are walked with an iterator passed by reference until NextButton returns
            // null.
            _PanelObject.LCPGroupButtonOverlay lcpGroupButton = lcpGroup.FirstButton(ref lcpGroupButtonItr);
            while (lcpGroupButton != null)
            {
                /*
                 *
                 * LCP PANEL LAYOUT : BUTTON ASSIGNMENTS
                 *
                 */
                writer.WriteStartElement("group_button");
                // group_button_index is the button's position in the group, and group_button_id is
                // the Index of the button behind its assigned overlay. For example, a group whose
                // second button is button 7 writes index 1 with id 7, and the loader uses 7 to
                // pick the overlay.
                writer.WriteStartAttribute("group_button_index");
                writer.WriteString(groupButtonIndex.ToString());
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("group_button_id");
                writer.WriteString(lcpGroupButton.assignedOverlay.PButton.Index.ToString());
                writer.WriteEndAttribute();
                // group_button_name is written empty and is not read on load. No group_button_type
                // attribute is written, so on load the overlay type falls back to NORMAL at that
                // step.
                writer.WriteStartAttribute("group_button_name");
                writer.WriteEndAttribute();
                writer.WriteEndElement();

                lcpGroupButton = lcpGroup.NextButton(ref lcpGroupButtonItr);
                // The position counter advances in step with the iterator, so positions are
                // contiguous from 0.
                groupButtonIndex++;
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes resource_list with one group_resource per resource, numbered from 0. The loader
        /// passes that number to ReplaceResource as the slot index.
        /// </summary>
        void WriteLcpProfileResourceList(XmlTextWriter writer, _PanelObject.LCPGroup lcpGroup)
        {
            writer.WriteStartElement("resource_list");
            int lcpGroupResourceItr = 0;
            int groupResourceIndex = 0;
            // Resources are walked with an iterator passed by reference until NextResource returns
            // null.
            TargetReferenceObject tro = lcpGroup.FirstResource(ref lcpGroupResourceItr);
            while (tro != null)
            {
                /*
                 *
                 * LCP PANEL LAYOUT - SPECIAL BUTTON ASSIGNMENTS
                 *
                 */
                writer.WriteStartElement("group_resource");
                writer.WriteStartAttribute("resource_index");
                writer.WriteString(groupResourceIndex.ToString());
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("resource_type");
                // The loader parses this back into DragDropObjectType with Enum.Parse, and only
                // SOURCE and TALLY_AREA get their reference resolved.
                writer.WriteString(tro.type.ToString());
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("resource_target");
                // The target text is what the loader uses to build a placeholder when the
                // reference no longer resolves.
                writer.WriteString(tro.target);
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("resource_reference");
                // The reference is saved as its ToString text and resolved by that text on load.
                // It must be non-null here, since ToString is called on it.
                writer.WriteString(tro.reference.ToString());
                writer.WriteEndAttribute();
                writer.WriteEndElement();

                tro = lcpGroup.NextResource(ref lcpGroupResourceItr);
                // The index advances with the iterator, so indices are contiguous from 0.
                groupResourceIndex++;
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads macro_entry elements of a macro_definitions section into a new list, setting
        /// ReadOnly on each as requested. Returns the list only when the reader ends on
        /// &lt;/macro_definitions&gt;. Otherwise, or when an exception is caught and stored in ex,
        /// it returns null.
        /// </summary>
        SortableBindingList<RCPMacroDefinition> ReadMacroDefinitionEntries(XmlTextReader reader, bool loadFileAsReadOnly, ref Exception ex)
        {
            SortableBindingList<RCPMacroDefinition> macroDefinitions = new SortableBindingList<RCPMacroDefinition>();
            RCPMacroDefinition macro_definition;
            // The macro definitions grid view is handed to ReadSectionSortAttributes together with
            // the new list.
            DynamicTableGridView dgrvw = frmTallySystem.GetGridView(GridType.RCP_MACRO_DEFINITIONS);
            try
            {
                // When ReadSectionSortAttributes returns false, the macro_definitions start tag is
                // consumed here instead.
                if (!ReadSectionSortAttributes(reader, dgrvw, macroDefinitions))
                    reader.ReadStartElement("macro_definitions");

                // The loop runs while the current node is named macro_entry. Each entry keeps its
                // data in attributes.
                while (!reader.EOF && reader.Name == "macro_entry")
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        macro_definition = new RCPMacroDefinition();
                        // Every definition from this call gets the same ReadOnly value.
                        macro_definition.ReadOnly = loadFileAsReadOnly;

                        // Each attribute is optional, and a missing one leaves that property as
                        // RCPMacroDefinition sets it. MoveToAttribute goes to the attribute, and
                        // ReadAttributeValue moves to its value.
                        if (reader.MoveToAttribute("name"))
                        {
                            reader.ReadAttributeValue();
                            macro_definition.Name = reader.Value;
                        }
                        if (reader.MoveToAttribute("value"))
                        {
                            reader.ReadAttributeValue();
                            macro_definition.Value = reader.Value;
                        }
                        if (reader.MoveToAttribute("comments"))
                        {
                            reader.ReadAttributeValue();
                            macro_definition.Comment = reader.Value;
                        }

                        // Read moves from the attribute past the entry element to the next node.
                        reader.Read();
                        // Entries are added in file order.
                        macroDefinitions.Add(macro_definition);
                    }
                }

                // Stopping on any other node gives null without an exception.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "macro_definitions")
                {
                    reader.ReadEndElement();
                    return (macroDefinitions);
                }
            }
            catch (Exception e)
            {
                Trace.WriteException(e, false, false);
                ex = e;
            }
            return (null);
        }

        /// <summary>
        /// Writes monitor_walls with the sort attributes from the monitor wall grid view, then one
        /// monitor_wall_entry for each editable, named wall.
        /// </summary>
        void SaveSessionMonitorWalls(XmlTextWriter writer)
        {
            DynamicTableGridView dgrvw = frmTallySystem.GetGridView(GridType.MONITOR_WALL);

            writer.WriteStartElement("monitor_walls");

            WriteSectionSortAttributes(writer, dgrvw, Tables.monitorWallList);

            // The unsorted list is written, so entry order follows that list rather than the
            // grid's sort; the sort settings are saved as attributes instead.
            foreach (MonitorWall monWall in Tables.monitorWallList.GetUnsortedList())
            {
                // Read-only walls and walls with a null or empty name are left out.
                if (!monWall.ReadOnly && !String.IsNullOrEmpty(monWall.Name))
                {
                    writer.WriteStartElement("monitor_wall_entry");
                    // Only the name is written for each wall.
                    WriteXMLElementSet(writer, "name", monWall.Name);

                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }
    }
}
