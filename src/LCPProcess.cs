/*
 * Turns the LCP tables into a flat list of named configuration variables in
 * Tables.lcpConfigurationVariablesList. GenerateLCPConfiguration clears that list, then runs
 * working groups, panels and profiles in that order. The working-group step also fills the shared
 * static root variable, which is added last and only if it got an expression. Variable names carry
 * a leading $, while references inside expressions leave it out. Numbers are list indexes plus
 * one, so pf1 is the first profile. LCPVariable is the table entry type that every step adds.
 */
using System;
using System.Collections.Generic;
using TallyConsoleApplication;

namespace TallyConsoleApplication
{
 	class LCPProcess
    {
        /// <summary>
        /// Created fresh by each GenerateLCPConfiguration call and filled only by
        /// GenerateWorkingGroups, so that step must run after the variable is created.
        /// </summary>
        private static LCPVariable root_variable;

        private LCPProcess()
        {
        }

        public static void GenerateLCPConfiguration()
        {
            root_variable = new LCPVariable();
            root_variable.Name = "$LCP:1";

            // Clearing first keeps variables from an earlier run out of the new list.
            Tables.Clear(Tables.lcpConfigurationVariablesList);

            GenerateWorkingGroups();
            GeneratePanels();
            GenerateProfiles();

            // The root expression stays empty when there are no LCP devices, so nothing is added
            // in that case.
            if (!String.IsNullOrEmpty(root_variable.Expression))
                Tables.Add(Tables.lcpConfigurationVariablesList, root_variable);
        }//GenerateLCPConfiguration

        /// <summary>
        /// Groups devices by GroupName, with ungrouped devices sharing the "_1" key. Writes one
        /// LCPE variable per group that lists its panels, and adds each group's name to the root
        /// expression.
        /// </summary>
        private static void GenerateWorkingGroups()
        {
            Dictionary<String, List<int>> wgDictionary;

            wgDictionary = new Dictionary<String, List<int>>();
            String defWgName = "_1";
            wgDictionary.Clear();

            foreach (LCPDevice lcpDevice in Tables.LCPDeviceList)
            {
                if (String.IsNullOrEmpty(lcpDevice.GroupName))
                {
                    if (!wgDictionary.ContainsKey(defWgName)) 
                        wgDictionary.Add(defWgName, new List<int>());
                    wgDictionary[defWgName].Add(lcpDevice.LcpDeviceIndex);
                }
                else
                {
                    if (!wgDictionary.ContainsKey(lcpDevice.GroupName)) 
                        wgDictionary.Add(lcpDevice.GroupName, new List<int>());
                    wgDictionary[lcpDevice.GroupName].Add(lcpDevice.LcpDeviceIndex);
                }
            }

            int count = 0;
            foreach (KeyValuePair<String, List<int>> k in wgDictionary)
            {
                LCPVariable ws_var = new LCPVariable();
                // Groups are numbered from 1 in enumeration order, so the second group becomes
                // $LCPE:2.
                ws_var.Name = String.Format("${0}{1}", varPfxWgDef, ++count);
                ws_var.Expression = "dim=1,r=";
                // The default group gets nothing after r=, giving for example dim=1,r=,pn1,pn2. A
                // group named Studio gives dim=1,r=_Studio, and the underscore is added only when
                // it is missing.
                if (k.Key != defWgName)
                {
                    String cleanedName = k.Key;
                    if (!cleanedName.StartsWith("_"))
                        cleanedName = cleanedName.Insert(0, "_");
                    ws_var.Expression += cleanedName; 
                }

                // Panels are referenced by device index plus one in the pn form, so device index 0
                // becomes pn1.
                foreach (int panelId in k.Value)
                    ws_var.Expression += String.Format(",{0}{1}", varPfxPnDef, panelId + 1);

                Tables.Add(Tables.lcpConfigurationVariablesList, ws_var);

                // Commas go only between entries, so two groups leave the root as LCPE:1,LCPE:2.
                if (!String.IsNullOrEmpty(root_variable.Expression))
                    root_variable.Expression += ",";
                root_variable.Expression += String.Format("{0}{1}", varPfxWgDef, count);
            }

            // A trailing LCPE:0 is appended once, and only if at least one group was written,
            // giving LCPE:1,LCPE:2,LCPE:0.
            if (!String.IsNullOrEmpty(root_variable.Expression))
                root_variable.Expression += String.Format(",{0}{1}", varPfxWgDef, 0);
        }//GenerateWorkingGroups

        /// <summary>
        /// Writes one pn variable for each panel object of every panel layout, naming it by PanelID
        /// plus one.
        /// </summary>
        private static void GeneratePanels()
        {
            foreach (LCPLayout lcpLayout in Tables.LCPPanelLayoutList)
            {
                foreach (LayoutObject layoutObject in lcpLayout.Layout.GridObjects)
                {
                    LCPVariable p_var = new LCPVariable();
                    LCPPanelObject lcpPanelObject = (LCPPanelObject)layoutObject;
                    // A panel whose LCP device has no port or TSI yet (flagged in its table) has
                    // no TSI to name; it is left out, as the uploads leave out such devices.
                    if (lcpPanelObject.PanelPortDevice.Port == null || lcpPanelObject.PanelPortDevice.Port.TSISystem == null)
                        continue;
                    p_var.Name = String.Format("${0}{1}", varPfxPnDef, lcpPanelObject.PanelID + 1);
                    // Opens tsi=<TSI index>,<device>(ip=<address> and leaves it open so button
                    // entries can follow before the closing parenthesis.
                    p_var.Expression = String.Format(
                                          "tsi={0},{1}(ip={2}",
                                         lcpPanelObject.PanelPortDevice.TsiInterfaceNumberIndex,
                                         lcpPanelObject.AssignedLcpDevice,
                                         lcpPanelObject.PanelPortDevice.ParallelIPAddress);

                    foreach (LCPButtonOverlay lcpButtonOverlay in lcpPanelObject.GetButtonOverlays())
                    {
                        // Only buttons with an assigned profile are listed. Button index 2 with
                        // the first profile adds ,p=3,pf1.
                        if (lcpButtonOverlay.LcpPanelButton != null &&
                            lcpButtonOverlay.LcpPanelButton.AssignedProfile != null)
                        {
                            p_var.Expression += String.Format(",p={0},{1}{2}",
                                lcpButtonOverlay.LcpPanelButton.Index + 1,
                                varPfxPfDef, lcpButtonOverlay.LcpPanelButton.AssignedProfile.LcpProfileIndex + 1);
                        }//if
                    }//foreach
                    p_var.Expression += ")";

                    Tables.Add(Tables.lcpConfigurationVariablesList, p_var);
                }
            }
        }//GeneratePanels

        /// <summary>
        /// Writes each profile's pf variable. Camera Delegation profiles also get pa, p, pv and pt
        /// helper variables, which their pf variable references.
        /// </summary>
        private static void GenerateProfiles()
        {
            foreach (LCPProfile lcpProfile in Tables.LCPProfileList)
            {
                LCPVariable p_var = new LCPVariable();
                p_var.Name = String.Format("${0}{1}", varPfxPfDef, lcpProfile.LcpProfileIndex+1);

                // A profile of any other type becomes <name>() under $pf<n>. If an extended global
                // entry already has that exact name, nothing is written for the profile.
                if (lcpProfile.TypeName != "Camera Delegation")
                {
                    bool isExtendedGlobal = false;
                    foreach (ExtendedGlobalTable egTable in Tables.extendedGlobalExpList)
                    {
                        if (!String.IsNullOrEmpty(egTable.Name) && egTable.Name == p_var.Name)
                        {
                            isExtendedGlobal = true;
                            break;
                        }
                    }//foreach

                    if (!isExtendedGlobal)
                    {
                        p_var.Expression = String.Format("{0}()", lcpProfile.Name);
                        Tables.Add(Tables.lcpConfigurationVariablesList, p_var);
                    }
                } else {

                    p_var.Expression = String.Format("operation=pc,{0}(",lcpProfile.Name);

                    LCPVariable p_var_pa;
                    String aug = "";
                    int paCount = 0;
                    // Holds the special button type strings in the order their pa variables were
                    // made; at most 10 are kept.
                    String[] stPaArray = new String[10];
                    LCPVariable p_var_pv = new LCPVariable();
                    LCPVariable p_var_pt = new LCPVariable();
                    LCPVariable p_var_pvt = new LCPVariable();
                    // All helper names share the profile number, so the first profile gives $pv1,
                    // $pt1 and $p1.
                    p_var_pv.Name = String.Format("${0}{1}", varPfxPvDef, lcpProfile.LcpProfileIndex + 1);
                    p_var_pt.Name = String.Format("${0}{1}", varPfxPtDef, lcpProfile.LcpProfileIndex + 1);
                    p_var_pvt.Name = String.Format("${0}{1}", varPfxPvtDef, lcpProfile.LcpProfileIndex + 1);

                    foreach (LCPLayout lcpLayout in Tables.LCPProfileLayoutList)
                    {
                        // Only layouts whose PrimaryName equals the profile name feed this
                        // profile, and several matching layouts add to the same helper variables.
                        if (lcpProfile.Name != lcpLayout.PrimaryName) continue;

                        // Without a profile object there are no buttons to read, so the layout is
                        // logged and skipped.
                        if (lcpProfile.ProfileObject == null)
                        {
                            TallyConsoleApplication.Utils.WriteErrorLog("profile [" + lcpProfile.Name + ":" + lcpLayout.PrimaryName + "]: object found", TallyConsoleApplication.Utils.__FUNCTION__("GenerateProfiles"), TallyConsoleApplication.Utils.__LINE__(288), TallyConsoleApplication.Utils.ErrorLogMode.FILE, true);
                            continue;
                        }//if

                        foreach (LCPButtonOverlay lcpButtonOverlay in lcpProfile.ProfileObject.GetButtonOverlays())
                        {
                            if (lcpButtonOverlay.LcpButtonType == _ButtonOverlay.LCPSpecialButtonType.NONE)
                                continue;
                         
                            // Once ten special buttons are kept, any further ones are skipped
                            // instead of overflowing stPaArray.
                            if (paCount >= stPaArray.Length) continue;

                            p_var_pa = new LCPVariable();
                            // The profile number and the button count are joined with no
                            // separator, so the second special button of profile 1 is $pa12.
                            p_var_pa.Name = String.Format("${0}{1}{2}", varPfxPaDef, lcpProfile.LcpProfileIndex + 1, paCount + 1);
                            p_var_pa.Expression = String.Format(
                                "color=darkviolet,p={0},{1}\\5?(\\50,\\3\\5ON())",
                                lcpButtonOverlay.Index + 1,
                                lcpButtonOverlay.LcpButtonTypeString);
                            Tables.Add(Tables.lcpConfigurationVariablesList, p_var_pa);
                            stPaArray[paCount++] = lcpButtonOverlay.LcpButtonTypeString;
                        }//foreach

                        foreach (LayoutObject layoutObject in lcpLayout.Layout.GridObjects)
                        {
                            // Each grid object here is read as an LCPProfileObject. ptGen counts
                            // the pt chunks split off while handling that object.
                            int ptGen = 0;

                            foreach (_PanelObject.LCPGroup lcpGroup in ((LCPProfileObject)layoutObject).GroupList)
                            {
                                // btnCount restarts for every group and counts resources, not
                                // buttons.
                                int btnCount = 0;
                                String pvAugmenter = String.IsNullOrEmpty(p_var_pv.Expression) ? "" : ",";

                                foreach (TargetReferenceObject tro in lcpGroup.ResourceList)
                                {
                                    switch (lcpGroup.groupType)
                                    {
                                        case _PanelObject.LCPGroup.GroupType.SOURCE:
                                            if (String.IsNullOrEmpty(p_var_pt.Expression))
                                                p_var_pt.Expression = String.Format("c=darkgray");

                                            // Each source resource adds
                                            // ,p=<n>,<target>(p<profile>). Resources beyond the
                                            // button count wrap around, with 16 added for each
                                            // full pass over the button list. With 4 buttons, the
                                            // fifth resource uses the first button's overlay index
                                            // plus 17, so an index of 2 gives p=19. A group that
                                            // has resources needs at least one button, or the
                                            // modulo divides by zero.
                                            p_var_pt.Expression += String.Format(
                                                ",p={0},{1}({2}{3})",
                                                lcpGroup.ButtonList[btnCount % lcpGroup.ButtonList.Count].assignedOverlay.Index + 16 * (btnCount / lcpGroup.ButtonList.Count) + 1,
                                                tro.target,
                                                varPfxPvtDef,
                                                lcpProfile.LcpProfileIndex + 1);

                                            // Past 256 characters the text moves into a chunk
                                            // $pt<n>-<k> and pt starts again empty. The next
                                            // source entry then reopens it with c=darkgray.
                                            if (p_var_pt.Expression.Length > 256)
                                            {
                                                LCPVariable pt_var = new LCPVariable();
                                                pt_var.Name = String.Format("{0}-{1}", p_var_pt.Name, ptGen + 1);
                                                pt_var.Expression = p_var_pt.Expression;
                                                Tables.Add(Tables.lcpConfigurationVariablesList, pt_var);
                                                p_var_pt.Expression = "";
                                                ptGen++;
                                            }//if
                                            break;

                                        case _PanelObject.LCPGroup.GroupType.DESTINATION:
                                            if (String.IsNullOrEmpty(p_var_pvt.Expression))
                                            {
                                                // The $p variable is started only once. Each special
                                                // button type string is followed by \5? and the
                                                // strings are joined by commas, with () after the
                                                // list when there is at least one.
                                                p_var_pvt.Expression = String.Format("c=red,{0}(", varPaDef);
                                                for (int glbLoopCount = 0; glbLoopCount < paCount; glbLoopCount++)
                                                {
                                                    if (glbLoopCount != 0) p_var_pvt.Expression += ",";
                                                    p_var_pvt.Expression += String.Format("{0}\\5?", stPaArray[glbLoopCount]);
                                                }
                                                if (paCount > 0)
                                                    p_var_pvt.Expression += "()";
                                            }//if

                                            // The first destination opens pv with
                                            // c=darkorange,_CR?( and every destination adds
                                            // p=<n>,<target>().
                                            if (String.IsNullOrEmpty(p_var_pv.Expression))
                                                p_var_pv.Expression = String.Format("c=darkorange,{0}(", varPaDef);

                                            p_var_pv.Expression += String.Format("{0}p={1},{2}()",
                                                pvAugmenter,
                                                lcpGroup.ButtonList[btnCount % lcpGroup.ButtonList.Count].assignedOverlay.Index + 16 * (btnCount / lcpGroup.ButtonList.Count) + 1,
                                                tro.target);

                                            // The separator is set again for every group. It is
                                            // empty only while the preview expression has no
                                            // resources yet.
                                            pvAugmenter = ",";
                                            break;
                                    }//switch
                                    btnCount++;
                                }//foreach
                            }

                            // After splitting, the remainder becomes one more chunk and pt is
                            // rewritten to list the chunks. Three chunks for profile 1 give
                            // pt1-1,pt1-2,pt1-3.
                            if (ptGen > 0)
                            {
                                if (p_var_pt.Expression.Length > 0)
                                {
                                    LCPVariable pt_var = new LCPVariable();
                                    pt_var.Name = String.Format("{0}-{1}", p_var_pt.Name, ptGen + 1);
                                    pt_var.Expression = p_var_pt.Expression;
                                    Tables.Add(Tables.lcpConfigurationVariablesList, pt_var);
                                    p_var_pt.Expression = "";
                                    ptGen++;
                                }//if
                                for (int ptjoinIndex = 0; ptjoinIndex < ptGen; ptjoinIndex++)
                                {
                                    if (ptjoinIndex != 0) p_var_pt.Expression += ",";
                                    p_var_pt.Expression += String.Format("{0}{1}-{2}", varPfxPtDef, lcpProfile.LcpProfileIndex + 1, ptjoinIndex+1);
                                }//for
                            }//if
                        }//foreach
                    }//foreach

                    // With no destination resources, the $p variable is built here the same way,
                    // so it exists either way.
                    if (String.IsNullOrEmpty(p_var_pvt.Expression))
                    {
                        p_var_pvt.Expression = String.Format("c=red,{0}(", varPaDef);
                        for (int lastLoopCounter = 0; lastLoopCounter < paCount; lastLoopCounter++)
                        {
                            if (lastLoopCounter != 0) p_var_pvt.Expression += ",";
                            p_var_pvt.Expression += String.Format("{0}\\5?", stPaArray[lastLoopCounter]);
                        }
                        if (paCount > 0) p_var_pvt.Expression += "()";
                    }//if

                    // With no destinations, pv falls back to c=black,_CR?( followed by the
                    // profile's default tally area and ().
                    if (String.IsNullOrEmpty(p_var_pv.Expression))
                        p_var_pv.Expression = String.Format("c=black,{0}({1}()", varPaDef, lcpProfile.DefaultTallyArea);

                    // Closes the _CR?( group that was opened for $p.
                    if (!String.IsNullOrEmpty(p_var_pvt.Expression))
                    {
                        p_var_pvt.Expression += ")";
                        Tables.Add(Tables.lcpConfigurationVariablesList, p_var_pvt);
                    }//if

                    // The pa references come first, then pv, then pt, and aug puts commas only
                    // between entries, as in operation=pc,<name>(pa11,pa12,pv1,pt1).
                    for (int aIndex = 0; aIndex < paCount; aIndex++)
                    {
                        if (!String.IsNullOrEmpty(stPaArray[aIndex]))
                        {
                            p_var.Expression += String.Format("{0}{1}{2}{3}", aug, varPfxPaDef, lcpProfile.LcpProfileIndex + 1, aIndex + 1);
                            aug = ",";
                        }
                    }

                    if (!String.IsNullOrEmpty(p_var_pv.Expression))
                    {
                        p_var_pv.Expression += ")";
                        Tables.Add(Tables.lcpConfigurationVariablesList, p_var_pv);
                        p_var.Expression += String.Format("{0}{1}{2}", aug, varPfxPvDef, lcpProfile.LcpProfileIndex + 1);
                        aug = ",";
                    }

                    // pt stays empty when there were no source resources, and it is then neither
                    // added nor referenced.
                    if (!String.IsNullOrEmpty(p_var_pt.Expression))
                    {
                        Tables.Add(Tables.lcpConfigurationVariablesList, p_var_pt);
                        p_var.Expression += String.Format("{0}{1}{2}", aug, varPfxPtDef, lcpProfile.LcpProfileIndex + 1);
                        aug = ",";
                    }

                    p_var.Expression += ")";
                    Tables.Add(Tables.lcpConfigurationVariablesList, p_var);
                }
            }//foreach
        }//GenerateProfiles

        /// <summary>
        /// Each prefix is used in variable names after $ and in references. p is the prefix of the
        /// per-profile variable built from destination groups.
        /// </summary>
        private static String varPfxWgDef = "LCPE:";
        private static String varPfxPnDef = "pn";
        private static String varPfxPfDef = "pf";
        private static String varPfxPvDef = "pv";
        private static String varPfxPtDef = "pt";
        private static String varPfxPvtDef = "p";
        private static String varPfxPaDef = "pa";
        private static String varPaDef = "_CR?";
    }//LCPProcess

    /// <summary>
    /// A named configuration expression stored as a table entry keyed by name.
    /// </summary>
    public class LCPVariable : TableEntry, ITableEntry
    {
        public string Expression;
        public string Name;
        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;

        public PrimaryKeyType PrimaryKeyType
        {
            get { return _pkType; }
        }

        /// <summary>
        /// Copies the key type after the base copy; e must be an LCPVariable.
        /// </summary>
        public override void CopyTo(TableEntry e)
        {
            base.CopyTo(e);
            ((LCPVariable)e)._pkType = this._pkType;
        }//CopyTo
    }//LCPVariable
}
