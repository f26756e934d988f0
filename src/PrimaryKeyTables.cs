using System;
using System.Collections;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Lookup tables, one per kind of entry, used to check and find entries by their primary key.
    /// </summary>
    public class PrimaryKeyTables
    {
        public PrimaryKeyTables()
        {

        }

        /// <summary>
        /// Moves the value to the new key and removes the old one. If the two keys are equal, the
        /// entry is left as it is. A missing old key leaves a null value under the new key.
        /// </summary>
        public void Rename(Hashtable hash, Object oldKey, Object newKey)
        {
            if (Equals(oldKey, newKey))
                return;
            // Both steps must run in this order: removing the old key first would lose the value.
            hash[newKey] = hash[oldKey];
            hash.Remove(oldKey);
        }

        public Hashtable switcherRouterDevices = new Hashtable();
        public Hashtable sources = new Hashtable();
        public Hashtable inputDefinitions = new Hashtable();
        public Hashtable destinations = new Hashtable();
        public Hashtable interconnects = new Hashtable();
        public Hashtable displayUnits = new Hashtable();
        public Hashtable outputControlExp = new Hashtable();
        public Hashtable umdControlExp = new Hashtable();
        public Hashtable gpiControlExp = new Hashtable();
        public Hashtable LEDControlExp = new Hashtable();
        public Hashtable interfaceDevice4211 = new Hashtable();
        public Hashtable interfaceDevice4212 = new Hashtable();
        public Hashtable interfaceDeviceRCP = new Hashtable();
        public Hashtable interfaceDeviceVGPI = new Hashtable();
        public Hashtable interfaceDeviceEmberPlus = new Hashtable();
        /// <summary>
        /// Added 01Sep2011 to support LDK
        /// </summary>
        public Hashtable interfaceDeviceGrassValleyLDK = new Hashtable();
        //added on 11-Apr-2012 to support modbus device types
        public Hashtable interfaceDeviceModbusRtu = new Hashtable();
        public Hashtable interfaceDeviceModbusAscii = new Hashtable();
		//added on 10-Jul-2013 to support smpte2110 device type
		public Hashtable interfaceDeviceSmpte2110 = new Hashtable();
        //added on 16-Apr-2013 to support future device types
        public Hashtable interfaceDeviceFuture = new Hashtable();
        public Hashtable gpiOutputs = new Hashtable();
        public Hashtable globalControlExp = new Hashtable();
        public Hashtable tallyTypes = new Hashtable();
        public Hashtable legacyTallyAreas = new Hashtable();
        public Hashtable newTallyAreas = new Hashtable();
        public Hashtable monitorWalls = new Hashtable();
        public Hashtable RCPLayouts = new Hashtable();
        public Hashtable controlPanels = new Hashtable();
        public Hashtable tsiSystems = new Hashtable();
        public Hashtable portSwitchers = new Hashtable();
        public Hashtable portRouters = new Hashtable();
        public Hashtable portDisplays = new Hashtable();
        public Hashtable portGPIs = new Hashtable();
        public Hashtable portAll = new Hashtable();
        public Hashtable RCPButtonGroups = new Hashtable();
        public Hashtable tallyMaps = new Hashtable();
        public Hashtable interfaceDeviceLCP = new Hashtable();
        public Hashtable portLCP = new Hashtable();
        public Hashtable profileSetupLCP = new Hashtable();
        public Hashtable panelLayoutLCP = new Hashtable();
        public Hashtable profileLayoutLCP = new Hashtable();
        public Hashtable lcpConfigurationVariables = new Hashtable();
        public Hashtable extendedGlobalTables = new Hashtable();
    }
}
