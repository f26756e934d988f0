/*
 * Reads one TSI unit's firmware feature list over SSH and exposes it as public flags. The
 * constructor finds the TSISystem for the address and downloads only when one exists and is
 * Active; otherwise every flag keeps its static default. The download reads the firmware file
 * timestamp first, then the property lines. Once the lines arrive, listed keywords switch features
 * on and key:value lines supply version, time zone, DST, firmware time and name length. The name
 * length also updates a static limit on frmTallySystem that is shared by all units. Updated is set
 * only after time zone, DST and firmware time have all been parsed.
 */
using System;
using System.Text.RegularExpressions;

namespace TallyConsoleApplication
{
    public class Tsi4000FirmwareProperties
    {
        /// <summary>
        /// UNKNOWN is the zero default, so Dst stays UNKNOWN unless a Dst line is read.
        /// </summary>
        public enum DST { UNKNOWN=0, ACTIVE, OFF}
        /// <summary>
        /// Defaults that apply when no download happens; only the Redis web console defaults to
        /// supported.
        /// </summary>
        private static bool Gpi3rdPartySupportedDefault = false;
        private static bool GpioDeviceEnableSupportedDefault = false;
        private static bool RedisWebconsoleSupportedDefault = true;
        private static Boolean RouterAsConfigSourceSupportedDefault = false;
        private TSISystem tsi;
        private String Version;
        private String FirmwareTimeProperty;
        private long TimeZone;
        private DST Dst;
        /// <summary>
        /// Guards DownloadFirmwareProperties against running again on this instance; it is set only
        /// on a fully parsed download.
        /// </summary>
        private Boolean Updated;

        public Boolean Gpi3rdPartySupported = Gpi3rdPartySupportedDefault;
        public Boolean GpioDeviceEnableSupported = GpioDeviceEnableSupportedDefault;
        public Boolean RedisWebconsoleSupported = RedisWebconsoleSupportedDefault;
        public Boolean RouterAsConfigSourceSupported = RouterAsConfigSourceSupportedDefault;
        public int MaxStatusDeviceNameLength = Constants.MAX_STAT_DEV_NAME_LENGTH;

        public Tsi4000FirmwareProperties(String IPAddress, frmTallySystem _ts)
        {
            Utils.WriteDebugOutput20($"TSI4000 firmware upate for TSI {IPAddress} {Utils.__FUNCTION__(".ctor")} {Utils.__LINE__()} ", true);
            // tsi is always null in a freshly constructed instance, so the lookup always runs.
            if (tsi == null)
                tsi = TSISystemList.GetTSISystemFromIpAddress(IPAddress);
            Utils.WriteDebugOutput20($"TSI4000 firmware upate for TSI {IPAddress} {Utils.__FUNCTION__(".ctor")} {Utils.__LINE__()} ", true);
            // With no matching system or an inactive one, the object keeps its default flags and
            // MaxStatusDeviceNameLength.
            if (tsi == null)
                return;
            Utils.WriteDebugOutput20($"TSI4000 firmware upate for TSI {IPAddress} {Utils.__FUNCTION__(".ctor")} {Utils.__LINE__()} ", true);
            if (!tsi.Active)
                return;
            Utils.WriteDebugOutput20($"TSI4000 firmware upate for TSI {IPAddress} {Utils.__FUNCTION__(".ctor")} {Utils.__LINE__()} ", true);
            DownloadFirmwareProperties(IPAddress, _ts);
        }

        private void DownloadFirmwareProperties(String IPAddress, frmTallySystem ts)
        {
            if (Updated)
                return;

            SSH_handler.TsiSSH tsiSSH = new SSH_handler.TsiSSH();
         
            String[] get_str_res = new string[100];

            DateTime UnixEpoch = new DateTime(1970, 1, 1);
            DateTime Tsi4000time = tsiSSH.GetTsiFirmwareTimestamp(IPAddress, ts);
            // The SSH helper's result is compared with new DateTime(0), which marks a failed
            // readback here; no flags are touched in that case.
            if (Tsi4000time == new DateTime(0))
            {
                Utils.WriteDebugOutput21($"TSI4000 firmware time for TSI {IPAddress} readback failed {Utils.__FUNCTION__("DownloadFirmwareProperties")} {Utils.__LINE__()}", true);
                return;
            }

            // The timestamp becomes whole seconds since 1970-01-01; for example, 1970-01-02 00:00
            // gives 86400.
            long Tsi4000FsTime = Convert.ToInt64((Tsi4000time-UnixEpoch).TotalSeconds);
            if ((get_str_res = tsiSSH.GetTsiFirmwareProperties(IPAddress, ts)) != null)
            {
                // Once a property list exists, any feature not named in it counts as unsupported,
                // including the Redis web console, which defaults to true.
                Gpi3rdPartySupported = false;
                GpioDeviceEnableSupported = false;
                RedisWebconsoleSupported = false;
                RouterAsConfigSourceSupported = false;
                // -1 marks "no TimeZone line seen" for the check after the loop.
                TimeZone = -1;
                foreach (String s in get_str_res)
                {
                    Utils.WriteDebugOutput47($"{Utils.__FUNCTION__("DownloadFirmwareProperties")}-{Utils.__LINE__()} [{s}] ", "", "", true);
                    // Empty lines and lines starting with ';' are skipped as comments.
                    if (s.Length == 0 || s.Substring(0, 1) == ";")
                        continue;
                    // Keywords must match the whole line exactly, so surrounding spaces stop a
                    // feature from being recognised.
                    if (s == "Gpi3rdPartySupported")
                    {
                        Utils.WriteDebugOutput47($"{Utils.__FUNCTION__("DownloadFirmwareProperties")}-{Utils.__LINE__()} Gpi3rdPartySupported found ", "", "", true);
                        Gpi3rdPartySupported = true;
                    }
                    else if (s == "GpioDeviceEnableSupported")
                        GpioDeviceEnableSupported = true;
                    else if (s == "RedisWebconsoleSupported")
                        RedisWebconsoleSupported = true;
                    else if (s == "RouterAsConfigSourceSupported")
                        RouterAsConfigSourceSupported = true;
                    else if (s.Contains("Version:"))
                    {
                        // Splitting on ':' must give exactly two parts; "Version:2.1" yields
                        // "2.1", while a value containing another colon is ignored.
                        String[] timeZone = Regex.Split(s, ":");
                        if (timeZone.Length == 2)
                            Version = timeZone[1];
                    }
                    else if (s.Contains("TimeZone:"))
                    {
                        String[] timeZone = Regex.Split(s, ":");
                        // A non-numeric value throws from Convert.ToInt64 and escapes through the
                        // constructor.
                        if (timeZone.Length == 2)
                            TimeZone = Convert.ToInt64(timeZone[1]);
                    }
                    else if (s.Contains("Dst:true"))
                        Dst = DST.ACTIVE;
                    else if (s.Contains("Dst:false"))
                        Dst = DST.OFF;
                    else if (s.Contains("MaxStatdevNameLength"))
                    {
                        String[] maxNameLength = Regex.Split(s, ":");
                        if (maxNameLength.Length == 2)
                        {
                        // Rule for the shared static limit: while it still equals the constant, it
                        // can only rise; once changed, it can only fall. For example, one unit
                        // reporting the constant plus 8 raises it, a second reporting the constant
                        // plus 4 lowers it, and a third reporting the constant plus 10 leaves it.
                        int len = Convert.ToInt32(maxNameLength[1]);
                            if (frmTallySystem.MaxStatusDeviceNamelength == Constants.MAX_STAT_DEV_NAME_LENGTH)
                            {
                                if (len > frmTallySystem.MaxStatusDeviceNamelength)
                                    frmTallySystem.MaxStatusDeviceNamelength = len;
                            }
                            else if(len < frmTallySystem.MaxStatusDeviceNamelength)
                                    frmTallySystem.MaxStatusDeviceNamelength = len;

                            // The per-unit value changes only when the report exceeds the
                            // constant; a smaller report leaves the constant in place.
                            MaxStatusDeviceNameLength = len > Constants.MAX_STAT_DEV_NAME_LENGTH ? len : MaxStatusDeviceNameLength;
                        }
                    }
                    else if (s.Contains("FirmwareTime:"))
                    {
                        String[] firmwareTimeProperty = Regex.Split(s, ":");
                        if (firmwareTimeProperty.Length == 2)
                            FirmwareTimeProperty = firmwareTimeProperty[1];
                    }
                }

                // The firmware time, time zone and DST must all have been read; otherwise the
                // method returns early with Updated still false.
                if (string.IsNullOrEmpty(FirmwareTimeProperty))
                {
                    Utils.WriteDebugOutput21($"TSI4000 firmware time for TSI {IPAddress} readback failed {Utils.__FUNCTION__("DownloadFirmwareProperties")} {Utils.__LINE__()}", true);
                    return;
                }
                if (TimeZone == -1)
                {
                    Utils.WriteDebugOutput21($"TSI4000 firmware time for TSI {IPAddress} readback failed {Utils.__FUNCTION__("DownloadFirmwareProperties")} {Utils.__LINE__()}", true);
                    return;
                }
                if (Dst == DST.UNKNOWN)
                {
                    Utils.WriteDebugOutput21($"TSI4000 firmware time for TSI {IPAddress} readback failed {Utils.__FUNCTION__("DownloadFirmwareProperties")} {Utils.__LINE__()}", true);
                    return;
                }
                // Firmware file time plus the TimeZone offset, minus 3600 when DST is active. For
                // example, 1000000 with TimeZone 3600 and DST on gives 1000000. FirmwareTime must
                // parse as a number or Convert.ToInt64 throws.
                long linnuxTime = Convert.ToInt64(Tsi4000FsTime) + Convert.ToInt64(TimeZone) - (Dst == DST.ACTIVE ? 3600 : 0);
                long diff = Math.Abs(linnuxTime - Convert.ToInt64(FirmwareTimeProperty));

                Utils.WriteDebugOutput47($"{Utils.__FUNCTION__("DownloadFirmwareProperties")}-{Utils.__LINE__()} TSI4000 firmware {IPAddress} Ver={Version} fwFileTime={FirmwareTimeProperty} Gpi3rd={Gpi3rdPartySupported} RedisWeb={RedisWebconsoleSupported} ", "", "", true);
                Updated = true;
            }
            else
                Utils.WriteDebugOutput21($"TSI4000 firmware properties file TSI {IPAddress} not found ", true);
        }
    }
}
