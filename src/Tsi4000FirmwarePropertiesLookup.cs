/*
 * Caches one firmware property set per address string, built on first query, and answers feature
 * questions from it. Every query calls Update first, so the SSH download happens lazily inside the
 * Tsi4000FirmwareProperties constructor. For three features, a Config setting can override the
 * unit: 0 uses the unit's reported flag, 1 forces support, and any other value denies it. Entries
 * are never refreshed or removed, so a unit that was inactive or unreachable on first query keeps
 * default flags for the life of this object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;

namespace TallyConsoleApplication
{
    public class Tsi4000FirmwarePropertiesLookup
    {
        /// <summary>
        /// Keys are compared as exact strings, so two spellings of the same address get separate
        /// entries.
        /// </summary>
        private Dictionary<String, Tsi4000FirmwareProperties> Map;


        public Tsi4000FirmwarePropertiesLookup()
        {
            Map = new Dictionary<String, Tsi4000FirmwareProperties>();
        }

        public void Update(String IPAddress, frmTallySystem ts)
        {
            Utils.WriteDebugOutput47($"{Utils.__FUNCTION__("Update")}-{Utils.__LINE__()} tsi={IPAddress} ", "", "", true);
            if (!Map.ContainsKey(IPAddress))
            {
                Tsi4000FirmwareProperties firmwareProperties = new Tsi4000FirmwareProperties(IPAddress, ts);
                // A constructor call never yields null, so an entry is added even when the
                // download failed and defaults were kept.
                if (firmwareProperties != null)
                {
                    Utils.WriteDebugOutput47($"{Utils.__FUNCTION__("Update")}-{Utils.__LINE__()} 3rdp={firmwareProperties.Gpi3rdPartySupported} added to tsiMap ", "", "", true);
                    Map.Add(IPAddress, firmwareProperties);
                }
                else
                    Utils.WriteDebugOutput47($"{Utils.__FUNCTION__("Update")}-{Utils.__LINE__()} (fail) ", "", "", true);
            }
        }

        public Boolean Gpi3rdPartySupport(String IPAddress, frmTallySystem ts)
        {
            Update(IPAddress, ts);
            Utils.WriteDebugOutput47($"{Utils.__FUNCTION__("Gpi3rdPartySupport")}-{Utils.__LINE__()} tsi={IPAddress} 3rdP={Config.Gpi3rdPartyFirmwareSupport}", "", "", true);
            // Example: with the setting at 0 the unit's own flag is returned; at 1 the answer is
            // true; at 2 it is false, whatever the unit reports.
            if (Config.Gpi3rdPartyFirmwareSupport == 0)
            {
                Utils.WriteDebugOutput47($"{Utils.__FUNCTION__("Gpi3rdPartySupport")}-{Utils.__LINE__()} supportMap={Map[IPAddress].Gpi3rdPartySupported}", "", "", true);
                return Map[IPAddress].Gpi3rdPartySupported;
            }
            Utils.WriteDebugOutput47($"{Utils.__FUNCTION__("Gpi3rdPartySupport")}-{Utils.__LINE__()} GenSupport={Config.Gpi3rdPartyFirmwareSupport},{(Config.Gpi3rdPartyFirmwareSupport == 1)}", "", "", true);
            return Config.Gpi3rdPartyFirmwareSupport == 1;
        }
        public Boolean GpioDeviceEnableSupport(String IPAddress, frmTallySystem ts)
        {
            Update(IPAddress, ts);
            if (Config.GpioDeviceEnableFirmwareSupport == 0)
                return Map[IPAddress].GpioDeviceEnableSupported;
            return Config.GpioDeviceEnableFirmwareSupport == 1;
        }
        public Boolean RouterConfigExportSupport(String IPAddress, frmTallySystem ts)
        {
            Update(IPAddress, ts);
            if (Config.RouterConfigExportFirmwareSupport == 0)
                return Map[IPAddress].RouterAsConfigSourceSupported;
            return Config.RouterConfigExportFirmwareSupport == 1;
        }

        public int MaxStatusDeviceNameLength(String IPAddress, frmTallySystem ts)
        {
            Update(IPAddress, ts);
            // No Config override exists here; the value comes only from the unit or the constant
            // default.
            return Map[IPAddress].MaxStatusDeviceNameLength;
        }

        private Boolean RedisWebconsoleSupport(String IPAddress, frmTallySystem ts)
        {
            Update(IPAddress, ts);
            // There is no Config override for this feature, unlike the three public checks above.
            return Map[IPAddress].RedisWebconsoleSupported;
        }
    }
}
