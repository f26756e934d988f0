/*
 * Represents one UMD display section as a table entry whose key joins port name, serial ID and
 * section number with '/', and builds the expressions that drive the display. The monitor control
 * holds the chosen control style and its parameters. Setting the tally area or the style name
 * writes this device's tally area, device type, section, serial ID and a self-reference into that
 * control's expression-level parameters. UpdateRawExpression then copies the control's expression
 * and parameters into the raw expression, unless a user-defined raw control text is set. Static
 * helpers split a unique ID back into port, serial and section, and the TSI properties compose
 * display strings from the port's status device info. A backup copy of the monitor control lets
 * style edits be rolled back.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using static TallyConsoleApplication.MonitorControl;

namespace TallyConsoleApplication
{
    public class UMDDevice : TableEntry, ICloneable, IPortDevice, IMonitorControl, IRawExpression
    {
        /// <summary>
        /// Pairs a UMD device with a text to show live for it; both values are plain settable
        /// fields with no checks.
        /// </summary>
        public class UMDDeviceLiveDisplayObject
        {
            UMDDevice _umdReference;
            string _displayText = "";

            public UMDDeviceLiveDisplayObject(UMDDevice umd, string displayText)
            {
                _umdReference = umd;
                _displayText = displayText;
            }
            public UMDDevice UMDDevice
            {
                get { return _umdReference; }
                set { _umdReference = value; }
            }
            public string DisplayText
            {
                get { return _displayText; }
                set { _displayText = value; }
            }
        }
        /// <summary>
        /// FormatStatusDeviceNameOnTSI and StatusDeviceNameOnTSI fill this in: components collects
        /// labels for the name parts used, and preFixLength sums the lengths those methods add
        /// ahead of the name.
        /// </summary>
        public class StatusDeviceNameOnTSIInfo
        {
            public int preFixLength;
            public string components;
            public StatusDeviceNameOnTSIInfo()
            {
                preFixLength = 0;
                components = "";
            }
            public void Append(string s)
            {
                components += s;
            }
        }
        private PortDevice _port;
        private TallyArea _tallyArea;
        private string _serialID;
        private string _aliasName;
        private int _totalSections;     // Number of sections this UMD device has
        private int _section;    // Section number
        private int _sectionWidth;
        private int _sectionStart;
        private string _override;
        private string _rawControl;
        private UMDDeviceLiveDisplayObject _liveDisplayContent;
        private DescriptiveExpression _rawExpression;
        /// <summary>
        /// The delegate looks up UMD control expressions by style name in the filtered table, the
        /// same lookup RestoreStyleParameters uses.
        /// </summary>
        MonitorControl monitorControl = new MonitorControl(new SearchTableDelegate(Tables.GetUMDControlExpressionFromFilteredTable));
        /// <summary>
        /// The constructor sets this to the same object as monitorControl; it only becomes a
        /// separate copy after BackupStyleParameters.
        /// </summary>
        MonitorControl originalStyleControl;
        /// <summary>
        /// Edit box that converts the raw control between RTF and plain text; the constructor makes
        /// it single-line with a Tahoma 9 font.
        /// </summary>
        RichEdit50 userRawControlRTF = new RichEdit50();
        /// <summary>
        /// FormatStatusDeviceNameOnTSI replaces this with a new instance on every call, so it
        /// describes only the most recently built name.
        /// </summary>
        public StatusDeviceNameOnTSIInfo InfoStatusDeviceNameOnTSI;
        /// <summary>
        /// Nothing in this class changes it except CopyTo, which copies it from another device.
        /// </summary>
        private PrimaryKeyType _pkType = PrimaryKeyType.UNIQUE_ID;
        object lockUMDName;

        // constructors
        public UMDDevice()
        {
            // Defaults: one section, section 1, width 160, start 0; the serial ID, alias, override
            // and tally area stay null.
            _port = new PortDevice();
            _rawExpression = new DescriptiveExpression();
            _totalSections = 1;
            _section = 1;
            _sectionWidth = 160;
            // Because both fields point to one instance, the "original" follows every edit until
            // BackupStyleParameters takes a real copy.
            originalStyleControl = monitorControl;
            userRawControlRTF.Font = new Font("Tahoma", 9);
            userRawControlRTF.Multiline = false;
            lockUMDName = new Object();
        }
        // IClonable interface member
        object ICloneable.Clone()
        {
            // Forwards to the typed Clone, so callers going through ICloneable get the same copy.
            return this.Clone();
        }
        public virtual UMDDevice Clone()
        {
            // MemberwiseClone copies every field reference, including monitorControl,
            // originalStyleControl and the RTF box, so the copy shares those with this device;
            // only the port, raw expression and tally area are replaced with clones below.
            UMDDevice umd = (UMDDevice)this.MemberwiseClone();
            umd._port = _port != null ? _port.Clone() : null;
            // Relies on _rawExpression being set, as the constructor does.
            umd._rawExpression = _rawExpression.Clone();
            if (_tallyArea != null)
                umd._tallyArea = _tallyArea.Clone();
            else
                umd._tallyArea = null;
            return umd;
        }
        /// <returns>Return null if failed to clone</returns>
        public virtual UMDDevice Clone2()
        {
            UMDDevice umd = (UMDDevice)this.MemberwiseClone();
            // The condition requires a port, a raw expression and a tally area; when Utils.Valid
            // reports it false, null comes back instead of a partial copy, so a device with no
            // tally area can't be cloned this way.
            if (!Utils.Valid( 1 != 0 && _port != null && _rawExpression != null && _tallyArea != null, "Object clone failed", true, Utils.LogTarget.ERRLOG, "Clone2", 126))
                return null;
            if (_port != null)
                umd._port = _port.Clone();
            else
                umd._port = null;
            if (_rawExpression != null)
                umd._rawExpression = _rawExpression.Clone();
            else
                umd._rawExpression = null;
            if (_tallyArea != null)
                umd._tallyArea = _tallyArea.Clone();
            else
                umd._tallyArea = null;
            return umd;
        }
        /// <summary>
        /// Copies references, not copies of the objects, so afterwards both entries share the same
        /// port, controls and expressions; the RTF box text is copied into the copy's own.
        /// </summary>
        public override void CopyTo(TableEntry e)
        {
            // The base class copies the common TableEntry fields first. Each cast assumes e is a
            // UMDDevice and throws InvalidCastException otherwise.
            base.CopyTo(e);
            ((UMDDevice)e)._port = _port;
            ((UMDDevice)e)._aliasName = _aliasName;
            ((UMDDevice)e)._tallyArea = _tallyArea;
            ((UMDDevice)e)._serialID = _serialID;
            ((UMDDevice)e)._totalSections = _totalSections;
            ((UMDDevice)e)._section = _section;
            ((UMDDevice)e)._sectionWidth = _sectionWidth;
            ((UMDDevice)e)._sectionStart = _sectionStart;
            ((UMDDevice)e)._section = _section;
            ((UMDDevice)e)._override = _override;
            ((UMDDevice)e)._rawControl = _rawControl;
            ((UMDDevice)e)._liveDisplayContent = _liveDisplayContent;
            ((UMDDevice)e)._rawExpression = _rawExpression;
            ((UMDDevice)e).monitorControl = monitorControl;
            ((UMDDevice)e).originalStyleControl = originalStyleControl;
            ((UMDDevice)e).userRawControlRTF.Rtf = userRawControlRTF.Rtf;
            ((UMDDevice)e)._pkType = _pkType;
        }
        public PrimaryKeyType PrimaryKeyType
        {
            get { return _pkType; }
        }
        /// <summary>
        /// The primary name is the unique ID, so an entry's key changes whenever its port, serial
        /// or section changes.
        /// </summary>
        public override string PrimaryName
        {
            get { return UniqueID; }
        }
        public override string UniqueID
        {
            get
            {
                // Port "P1", serial "42" and section 2 give "P1/42/2"; with no port this gives
                // "/42/2", and a null serial gives "P1//2". Any exception yields an empty string.
                try
                {
                    if (_port != null)
                        return _port.Name + "/" + SerialID + "/" + Section.ToString();
                    else
                        return "/" + SerialID + "/" + Section.ToString();
                }
                catch
                {
                    return "";
                }
            }
        }
        public int SectionCount
        {
            get { return _totalSections; }
            set { _totalSections = value; }
        }
        public int Section
        {
            get { return _section; }
            set { _section = value; }
        }
        public string SectionString
        {
            get
            {
                return _section.ToString();
            }
            set
            {
                // Null or empty text gives section 1, non-numeric text such as "x" makes
                // Convert.ToInt32 throw and is caught as 1, and "3" gives 3.
                try
                {
                    if (value == null || value == "")
                        _section = 1;
                    else
                        _section = Convert.ToInt32(value);
                }
                catch
                {
                    _section = 1;
                }
            }
        }
        public int SectionWidth
        {
            get { return _sectionWidth; }
            set { _sectionWidth = value; }
        }
        public int SectionStart
        {
            get { return _sectionStart; }
            set { _sectionStart = value; }
        }
        // IPortDevice interface members
        public PortDevice Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public string PortName
        {
            get
            {
                // Each read looks the port up again by name among UMD ports and stores the result,
                // so a port removed from the list makes this return null and leaves _port null.
                if (_port != null)
                {
                    _port = PortDeviceList.GetPortDevice(_port.Name, PortDeviceType.UMD);
                    if (_port != null)
                        return _port.Name;
                }
                return null;
            }
            // The name is resolved against UMD-type ports, and _port takes whatever that lookup
            // returns, including null.
            set { _port = PortDeviceList.GetPortDevice(value, PortDeviceType.UMD); }
        }
        // IPortDevice interface members - end
        public string TallyArea
        {
            get
            {
                if (_tallyArea != null)
                    return _tallyArea.Name;
                else
                    return null;
            }
            set
            {
                // Looks the name up among the multi-CR tally areas, then rewrites the predefined
                // parameters in the monitor control and propagates them, so its expressions see
                // the new area at once.
                _tallyArea = Tables.GetMultiCRTallyArea(value);
                ApplyPredefinedObjectParameters(monitorControl);
                monitorControl.PropagateExpressionParameters();
            }
        }

        public string SerialID
        {
            get
            {
                return _serialID;
            }
            set
            {
                _serialID = value;
            }
        }
        public string AliasName
        {
            get { return _aliasName; }
            set { _aliasName = value; }
        }
        /// <summary>
        /// True only when a port exists and its status device info marks the serial number as an IP
        /// address.
        /// </summary>
        public bool IsSerialID_IPAdrs
        {
            get
            {
                bool b = false;
                if (Port != null)
                {
                    StatusDeviceTemplate.StatusDeviceInfo sdi = Port.GetStatusDeviceInfo();
                    if (sdi != null)
                        b = sdi.SerialnoIsIpaddress;
                }
                return b;
            }
        }
        
        public UMDDeviceLiveDisplayObject LiveDisplayContent
        {
            get { return _liveDisplayContent; }
            set { _liveDisplayContent = value; }
        }
        public string ControlOverride
        {
            get { return _override; }
            set { _override = value; }
        }
        public string ControlStyleName
        {
            get { return monitorControl.ControlStyleName; }
            set
            {
                if (monitorControl.ControlStyleName != value)
                {
                    monitorControl.ControlStyleName = value;
                }
                // The parameters are reapplied and propagated even when the name is unchanged, so
                // assigning the same style name refreshes them.
                ApplyPredefinedObjectParameters(monitorControl);
                monitorControl.PropagateExpressionParameters();
            }
        }
        public string ControlDescription
        {
            get { return monitorControl.ControlDescription; }
            set
            {
                monitorControl.ControlDescription = value;
            }
        }
        public string ControlExpression
        {
            set
            {
                // Write-only. It assumes the control already has an expression object, replaces
                // that object's text, and then has the control update it.
                monitorControl.GetControlExpressionObject().Expression = value;
                monitorControl.UpdateExpressionObject();
            }
        }
        public MonitorControl GetMonitorControl()
        {
            return monitorControl;
        }
        public ControlExpression GetControlExpression()
        {
            return monitorControl.GetControlExpressionObject();
        }
        public DescriptiveExpression GetSecondaryDescriptionLevelParameters()
        {
            return monitorControl.GetSecondaryDescriptionLevelParameters();
        }
        public DescriptiveExpression GetDescriptionLevelParameters()
        {
            return monitorControl.GetDescriptionLevelParameters();
        }
        public DescriptiveExpression GetExpressionLevelParameters()
        {
            return monitorControl.GetExpressionLevelParameters();
        }
        public DescriptiveExpression GetTallyMapInputLabelParameters()
        {
            return monitorControl.GetTallyMapInputLabelParameters();
        }
        public void ApplyPredefinedObjectParameters(MonitorControl mc)
        {
            // For each predefined name, an existing InputParameter is updated in place, so
            // anything holding it sees the new value; otherwise a new one is registered through
            // ReassignParameter. The values are snapshots: section and serial are read at call
            // time, so later changes need another call.
            DescriptiveExpression expressionLevelParameters = mc.GetExpressionLevelParameters();
            StatusDeviceTemplate.StatusDeviceInfo deviceInfo = null;

            if (_port != null)
                deviceInfo = _port.GetStatusDeviceInfo();
            // Tally Area
            if (expressionLevelParameters.GetParameterHashTable().ContainsKey("%TA"))
            {
                InputParameter ip = (InputParameter)expressionLevelParameters.GetParameterHashTable()["%TA"];
                ip.objectReference = _tallyArea;
                ip.objectType = "TallyArea";
            }
            else
                expressionLevelParameters.ReassignParameter("%TA", new InputParameter(_tallyArea, "TallyArea"), true);
            // Device Type
            if (deviceInfo != null)
            {
                // Without port status info, %DT is neither added nor updated, so an existing %DT
                // keeps its last value.
                if (expressionLevelParameters.GetParameterHashTable().ContainsKey("%DT"))
                {
                    InputParameter ip = (InputParameter)expressionLevelParameters.GetParameterHashTable()["%DT"];
                    ip.objectReference = deviceInfo.DeviceType;
                    ip.objectType = "Generic";
                }
                else
                    expressionLevelParameters.ReassignParameter("%DT", new InputParameter(deviceInfo.DeviceType, "Generic"), true);
            }
            // Section
            if (expressionLevelParameters.GetParameterHashTable().ContainsKey("%DS"))
            {
                InputParameter ip = (InputParameter)expressionLevelParameters.GetParameterHashTable()["%DS"];
                ip.objectReference = this.Section;
                ip.objectType = "Generic";
            }
            else
                expressionLevelParameters.ReassignParameter("%DS", new InputParameter(Section, "Generic"), true);
            // Serial ID
            if (expressionLevelParameters.GetParameterHashTable().ContainsKey("%ID"))
            {
                InputParameter ip = (InputParameter)expressionLevelParameters.GetParameterHashTable()["%ID"];
                ip.objectReference = this.SerialID;
                ip.objectType = "Generic";
            }
            else
                expressionLevelParameters.ReassignParameter("%ID", new InputParameter(SerialID, "Generic"), true);
            // UMD object reference
            if (expressionLevelParameters.GetParameterHashTable().ContainsKey("%THIS"))
            {
                InputParameter ip = (InputParameter)expressionLevelParameters.GetParameterHashTable()["%THIS"];
                ip.objectReference = this;
                ip.objectType = "UMD";
            }
            else
                expressionLevelParameters.ReassignParameter("%THIS", new InputParameter(this, "UMD"), true);
        }
        /// <summary>
        /// Pulls parameters and expression information from the MonitorControl and
        /// assembles them into the rawExpression object.  This function is called
        /// whenever the Control for a device is modified in some way.
        /// </summary>
        public void UpdateRawExpression()
        {
            // When a user-defined raw control is set, the whole method does nothing, and the raw
            // expression keeps the text the setter gave it.
            System.Diagnostics.Debug.WriteLine("UpdateRawExpression");
            // Only update the RawExpression from the MonitorControl if theres isn't a raw control override
            if (String.IsNullOrEmpty(UserDefinedRawControl))
            {
                // Get the expression from the MonitorControl.
                if (monitorControl.GetControlExpressionObject() != null)
                {
                    _rawExpression.SetExpression(monitorControl.GetControlExpressionObject().Expression);
                    // Add all the parameters from the expression parameters of the MonitorControl as ParameterStructure objects.
                    foreach (ParameterStructure param in monitorControl.GetExpressionLevelParameters().GetParameterList())
                    {
                        // This will also add an InputParameter object associated with the ParamterStructure object returned.
                        _rawExpression.ReassignParameter(param.ParameterName, param.GetAssociatedInputParameter(), false);
                    }
                    // Add all the InputParameters from MonitorControl Expression parameters. 
                    Hashtable ht = (Hashtable)monitorControl.GetExpressionLevelParameters().GetParameterHashTable().Clone();
                    _rawExpression.SetParameterHashTable(ht);
                }
                else
                    _rawExpression.SetExpression(null);
            }
        }
        public string RawExpression
        {
            get
            {
                // Returns the raw expression's description, which may be the user override text
                // rather than the style's expression.
                return _rawExpression.GetDescription();

            }
        }

        public string UserDefinedRawControl
        {
            get
            {
                return _rawControl;
            }
            set
            {
                // The raw expression takes the text before UpdateRawExpression runs, and that call
                // only rebuilds from the monitor control when the text is null or empty. For
                // example, setting "" clears the override and restores the style's expression.
                _rawExpression.SetExpression(value);
                _rawControl = value;
                this.userRawControlRTF.Text = value;
                this.UpdateRawExpression();
            }
        }

        public string RTFUserDefinedRawControl
        {
            get { return this.userRawControlRTF.Rtf; }
            set 
            {
                // The edit box parses the RTF, and only its plain Text becomes the raw control and
                // the expression, so formatting never reaches the expression.
                this.userRawControlRTF.Rtf = value;
                _rawExpression.SetExpression(this.userRawControlRTF.Text);
                _rawControl = this.userRawControlRTF.Text;
                UpdateRawExpression();
            }
        }

        // static functions

        ///<summary>
        /// Get the PortDevive object from a unique id string.
        ///</summary>
        public static PortDevice GetPortFromUniqueID(string uniqueID)
        {
            // The port name is the text before the first '/', or the whole string when there is
            // none; "P1/42/2" looks up "P1".
            if (String.IsNullOrEmpty(uniqueID))
                return null;
            string portName;
            int pos = uniqueID.IndexOf('/');
            if (pos >= 0)
                portName = uniqueID.Substring(0, pos);
            else
                portName = uniqueID;
            return PortDeviceList.GetPortDevice(portName, PortDeviceType.UMD);
        }
        public static string GetSerialFromUniqueID(string uniqueID)
        {
            // The serial is the text between the first and second '/': "P1/42/2" and "P1/42" both
            // give "42", and a string with no '/' gives "".
            string serialID = "";
            if (String.IsNullOrEmpty(uniqueID))
                return serialID;
            int pos = uniqueID.IndexOf('/');
            if (pos >= 0)
            {
                for (int i = pos + 1; i < uniqueID.Length; ++i)
                {
                    if (uniqueID[i] == '/')
                        return serialID;
                    else
                        serialID += uniqueID[i];
                }
            }
            return serialID;
        }
        public static int GetSectionFromUniqueID(string uniqueID)
        {
            // The section is everything after the second '/', trimmed and converted: "P1/42/ 3"
            // gives 3. A missing second '/', an empty tail or a non-numeric tail gives 0.
            int sectionNum = 0;
            if (String.IsNullOrEmpty(uniqueID))
                return sectionNum;
            // This is the first '/' in the string
            int pos = uniqueID.IndexOf('/');
            if (pos >= 0 && uniqueID.Length > (pos + 1))
            {
                // This should be the second '/' in the string
                int posNext = uniqueID.IndexOf('/', pos + 1);
                // The search starts after the first '/', so a match is always greater than zero;
                // -1 means no second '/'.
                if (posNext > 0)
                {
                    string sectString = uniqueID.Substring(posNext + 1).Trim();
                    try
                    {
                        return Convert.ToInt32(sectString);
                    }
                    catch
                    {
                        return 0;
                    }
                }
            }
            return sectionNum;
        }
        private string PadLeadingZeros(string serialID, int length)
        {
            // Adds '0' on the left up to the given length: "42" with length 5 gives "00042". A
            // longer string, or a length of zero or less, comes back unchanged.
            while (serialID.Length < length)
            {
                serialID = @"0" + serialID;
            }
            return serialID;
        }
        private string GetUniqueUMDPortIndex()
        {
            // Gives the port's UniqueIndex, or null when there is no port.
            if (this.Port != null)
            {
                return this.Port.UniqueIndex;
            }
            return null;
        }
        public string SerialNumberOnTSI
        {
            get
            {
                // The result is an optional prefix chosen by legacy device index, then the serial
                // padded to SerialPaddingValue, then a section letter for index 22. With no port
                // the result is "".
                string sn = "";
                string tmp_serialID = SerialID ?? "";
                if (Port != null)
                {
                    // A port whose GetStatusDeviceInfo returns null gives an empty result.
                    StatusDeviceTemplate.StatusDeviceInfo tsiInfo = Port.GetStatusDeviceInfo();
                    if (tsiInfo == null)
                        return sn;
                    // UMD Display Names
                    if (tsiInfo.LegacyDeviceIndex == 1000) // XD0-MR
                    {
                        // For the XD0-MR index the prefix is a fixed 'E', and the serial,
                        // including any leading 'E', is padded unchanged.
                        sn += 'E';
                    }
                    else if (tsiInfo.LegacyDeviceIndex == 26)       // dWall
                    {
                        string prefix = "";
                        // The prefix is the port's unique index, or "A" when it has none.
                        string uniqueIndex = this.GetUniqueUMDPortIndex();
                        if (!String.IsNullOrEmpty(uniqueIndex))
                        {
                            prefix = uniqueIndex;
                        }
                        else
                        {
                            prefix = "A";
                        }

                        // A null or empty SerialID gives only the prefix. When the
                        // serial starts with 'E', that 'E' is moved ahead of the port prefix, so
                        // "E123" on a port with index "B" becomes "EB" followed by the padded
                        // "123".
                        if (!String.IsNullOrEmpty(SerialID) && SerialID[0] == 'E')
                        {
                            string t = "";
                            if (SerialID.Length > 1)
                            {
                                t = SerialID.Substring(1);
                            }
                            tmp_serialID = t;
                            sn += String.Format("E{0}", prefix);
                        }
                        else
                        {
                            sn += String.Format("{0}", prefix);
                        }
                    }
                    else if (tsiInfo.LegacyDeviceIndex == 23) // XD0
                    {
                        // Same rule as the dWall branch above. For example, port index "B", serial
                        // "E123" and padding 5 give "EB" plus "00123", which is "EB00123".
                        string prefix = "";
                        string uniqueIndex = this.GetUniqueUMDPortIndex();
                        if (!String.IsNullOrEmpty(uniqueIndex))
                        {
                            prefix = uniqueIndex;
                        }
                        else
                        {
                            prefix = "A";
                        }

                        if (!String.IsNullOrEmpty(SerialID) && SerialID[0] == 'E')
                        {
                            string t = "";
                            if (SerialID.Length > 1)
                            {
                                t = SerialID.Substring(1);
                            }
                            tmp_serialID = t;
                            sn += String.Format("E{0}", prefix);
                        }
                        else
                        {
                            sn += String.Format("{0}", prefix);
                        }
                    }
                    else if (tsiInfo.IsScreenDevice || tsiInfo.UsePortPrefixInName)
                    {
                        // Other screen devices, and ports flagged to use the prefix, get the
                        // port's unique index prepended; a null index appends nothing, because
                        // concatenating null adds an empty string.
                        sn += GetUniqueUMDPortIndex();
                    }
                    
                    // tmp_serialID is the serial without its leading 'E' in the two branches
                    // above, and otherwise the serial, or "" when it is null, so PadLeadingZeros
                    // never receives null.
                    sn += PadLeadingZeros(tmp_serialID, tsiInfo.SerialPaddingValue);

                    if (tsiInfo.LegacyDeviceIndex == 22)      // tsiUMD
                    {
                        // Section 1 gives "A" and section 3 gives "C"; the letter is appended
                        // after the padded serial.
                        string section = ((char)('A' + (this.Section - 1))).ToString();
                        sn += section;
                    }
                }
                return sn;
            }
        }
        public string StatusDeviceNameOnTSI
        {
            get
            {
                string name = null;
                if (Port != null)
                {
                    // Reads the port's deviceInfo field directly; a missing port or missing info
                    // gives null.
                    StatusDeviceTemplate.StatusDeviceInfo deviceInfo = (StatusDeviceTemplate.StatusDeviceInfo)Port.deviceInfo;
                    if (deviceInfo != null)
                    {
                        StatusDeviceTemplate.StatusDeviceInfo screenInfo;
                        if (deviceInfo.IsScreenDevice)
                        {
                            // Screen devices take their name from the linked dynamic display entry
                            // instead of their own. A missing entry leaves screenInfo null, and
                            // the plain name is used then.
                            screenInfo = (StatusDeviceTemplate.StatusDeviceInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()[deviceInfo.DynamicDisplayID];

                            name = FormatStatusDeviceNameOnTSI(screenInfo != null ? screenInfo.DeviceID : null);
                        }
                        else
                        {
                            // For non-screen devices on a TCP/IP port, the name gets the hex form
                            // of the port's first IP address, plus a colon and the hex port value
                            // when one exists and the port isn't on its default primary network
                            // port.
                            name = FormatStatusDeviceNameOnTSI(deviceInfo.DeviceID);
                            // Check to see if the port is set to CUSTOM format for the loader, which uses
                            // Hex IPAdresses in the UMD display name.
                            if (((StatusDeviceTemplate.StatusDeviceInfo)this.Port.deviceInfo).Port.UseTCPIP)
                            {
                                IPAddress ip = new IPAddress(Port.IPAddress1);
                                // We have to make sure that the protocol for this port doesn't
                                // use the default port for it's primary network.  If it does, then 
                                // we don't put the port bit in the name.

                                if (!String.IsNullOrEmpty(ip.PortValueHex) && !Port.IsUsingDefaultPrimaryNetworkPort)
                                {
                                    // FormatStatusDeviceNameOnTSI has just created a fresh
                                    // InfoStatusDeviceNameOnTSI, so these fixed amounts are added
                                    // to the prefix length it recorded.
                                    name = ip.Hex + ":" + ip.PortValueHex + name;
                                    this.InfoStatusDeviceNameOnTSI.preFixLength += 13;
                                }
                                else
                                {
                                    name = ip.Hex + name;
                                    this.InfoStatusDeviceNameOnTSI.preFixLength += 8;
                                }
                            }
                        }
                        return name;
                    }
                }
                return null;
            }
        }
        public string FormatStatusDeviceNameOnTSI(string statusDeviceID)
        {
            // Every fallback returns the plain Name and is recorded as "UMDName ": no port, no ID,
            // no library entry, neither group-name nor port-prefix mode, or any exception.
            // Otherwise the result is a "group::" or "port::" prefix followed by the section or
            // the Name. For example, port "P1" in port-prefix mode with section-as-name and
            // section 3 gives "P1::03", with preFixLength 4.
            string name = null;

            this.InfoStatusDeviceNameOnTSI = new StatusDeviceNameOnTSIInfo();
            try
            {
                string tid = Thread.CurrentThread.ManagedThreadId.ToString();

                if (Port == null)
                {
                    this.InfoStatusDeviceNameOnTSI.Append("UMDName ");
                    return Name;
                }
                if (statusDeviceID == null)
                {
                    this.InfoStatusDeviceNameOnTSI.Append("UMDName ");
                    return Name;
                }
                StatusDeviceTemplate.StatusDeviceInfo deviceInfo = (StatusDeviceTemplate.StatusDeviceInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()[statusDeviceID];
                if (deviceInfo == null)
                {
                    this.InfoStatusDeviceNameOnTSI.Append("UMDName ");
                    return Name;
                }
                // Group-name mode is read from the port's own status info, while section-as-name
                // and screen association come from the looked-up deviceInfo.
                if (this.Port.GetStatusDeviceInfo().UseGroupName)
                {
                    // For 'UMD' Names, where a user chooses Use Group Name as part of a
                    // custom port format, if the name is not set at the group level, it should revert
                    // back to use the UMD name from the UMD tab.  We have to look to see if there is a 
                    // group name assigned for this status device name.  If not, then we use the 
                    // UMDName instead.
                    if (!String.IsNullOrEmpty(this.Port.VIPGroupName))
                    {
                        name = this.Port.VIPGroupName + "::";
                        this.InfoStatusDeviceNameOnTSI.preFixLength += 2;
                        this.InfoStatusDeviceNameOnTSI.Append("GroupName, ");
                    }
                    else
                    {
                        this.InfoStatusDeviceNameOnTSI.Append("UMDName ");
                        return Name;
                    }
                }
                else if (this.Port.GetStatusDeviceInfo().UsePortPrefixInName || deviceInfo.IsAssociatedWithScreenDevice)
                {
                    name = PortName + "::";
                    this.InfoStatusDeviceNameOnTSI.preFixLength += 2;
                    this.InfoStatusDeviceNameOnTSI.Append("PortName, ");
                }
                else
                {
                    this.InfoStatusDeviceNameOnTSI.Append("UMDName ");
                    return Name;
                }
                if (deviceInfo.UseSectionAsName)
                {
                    // The d2 format pads to at least two digits: 3 gives "03", 12 gives "12", and
                    // 123 stays "123".
                    name += String.Format("{0:d2}", Section);
                    this.InfoStatusDeviceNameOnTSI.preFixLength += 2;
                }
                else
                {
                    // This label follows "GroupName, " or "PortName, ", so components then reads,
                    // for example, "PortName, UMDName ".
                    this.InfoStatusDeviceNameOnTSI.Append("UMDName ");
                    name += Name;
                }
                return name;
            }
            catch (Exception exc)
            {
                // The exception is traced and the plain Name is returned, so the method still
                // produces a name; components keeps whatever was appended before the failure.
                Trace.WriteException(exc, false);
                return Name;
            }
        }
        public void BackupStyleParameters()
        {
            // Clone gives a separate copy, so later edits to monitorControl leave the backup
            // unchanged.
            originalStyleControl = monitorControl.Clone();
        }
        public void RestoreStyleParameters()
        {
            // Looks the saved style name up again; if it is found, the current control takes that
            // style with the saved parameter list and table, and if not, the style name is
            // cleared. The raw expression is then rebuilt and the main form is told to update the
            // TSI configuration for this device.
            ControlExpression ce = Tables.GetUMDControlExpressionFromFilteredTable(this.originalStyleControl.ControlStyleName);
            if (ce != null)
            {
                monitorControl.AssignStyleNameAndParameters(ce.Name, originalStyleControl.GetExpressionLevelParameters().GetParameterList(), originalStyleControl.GetExpressionLevelParameters().GetParameterHashTable());
            }
            else
                monitorControl.ControlStyleName = null;
            UpdateRawExpression();
            frmTallySystem.mainFormControl.UpdateTSIConfiguration(this, "RestoreStyleParameters", 1017);
        }
        public MonitorControl GetOriginalStyleControl()
        {
            return originalStyleControl;
        }
        public void ResetOriginalStyleControl()
        {
            // Makes the original and the current control the same object again, as after
            // construction, so a later restore uses the current state.
            originalStyleControl = monitorControl;
        }

        public override string EntryInfo
        {
            get
            {
                // Reading PortName here looks the port up again and may change _port, as its
                // getter does.
                return String.Format("{0}\r\nPort: {1}\r\nSerial #: {2}\r\nSection #: {3}\r\nStyle: {4}\r\nDescription: {5}\r\nText Override: {6}\r\nTally Area: {7}\r\nRaw Control: {8}\r\nRaw Expression: {9}\r\n", base.EntryInfo, PortName, SerialID, Section, ControlStyleName, ControlDescription, ControlOverride, TallyArea, UserDefinedRawControl, RawExpression);
            }
        }
    }
}
