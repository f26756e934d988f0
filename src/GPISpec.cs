/*
 * Parses a GPI address spec string of the form port::physical:logical or port::offset and exposes
 * the resulting physical address, logical address and port device. Fixed specs keep the addresses
 * parsed at construction. Offset specs recompute them from the port's ParallelAddressBlock each
 * time an address property is read. Each such read also refreshes the validity flag that
 * IsValidFormat returns.
 */
using System;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class GPISpec
    {
        private bool _valid;
        private int _physicalAddress;
        private int _logicalAddress;
        private int _offsetFromPort;
        private bool _isOffsetSpec;

        // Pointer to portdevice is useful for user-directed addresses
        // when the parallel IO is retrieving the address
        // Means we have to dynamically calculate the address in 
        // case the parallelinputaddressblock changes
        private PortDevice _gpiPortDevice;

        public GPISpec(string gpispec)
        {
            // Validity is decided once here and updated again only when an offset spec's address
            // is read, so IsValidFormat reflects the most recent read.
            _valid = Parse(gpispec);
        }

        public int LogicalInput
        {
            get
            {
                // Both getters recompute from the port only for an offset spec; a
                // "port::phys:log" spec keeps its parsed addresses.
                if (_isOffsetSpec)
                {
                    CalculateCurrentAddress();
                    _valid = GPISpecIsValid();
                }
                return _logicalAddress;
            }
        }

        public int PhysicalAddress
        {
            get
            {
                if (_isOffsetSpec)
                {
                    CalculateCurrentAddress();
                    _valid = GPISpecIsValid();
                }
                return _physicalAddress;
            }
        }

        public PortDevice GPIPortDevice
        {
            get { return _gpiPortDevice; }
        }

        /// <summary>
        /// Only the port and the physical address are checked; for an offset spec the logical
        /// address is derived as physical plus one, so it needs no separate check.
        /// </summary>
        private bool GPISpecIsValid()
        {
            if ((_gpiPortDevice != null) && (_physicalAddress != -1))
                return true;
            else
                return false;
        }

        private void CalculateCurrentAddress()
        {
            try
            {
                if (_gpiPortDevice != null)
                {
                    // Worked example: a ParallelAddressBlock of 100 with offset 10 gives physical
                    // 110 and logical 111; with no port, physical is -1 and logical becomes 0.
                    _physicalAddress = Convert.ToInt32(_gpiPortDevice.ParallelAddressBlock) + _offsetFromPort;
                }
                else
                {
                    _physicalAddress = -1;
                }
                _logicalAddress = _physicalAddress + 1;
            }
            catch (Exception e)
            {
                // If the conversion throws, the exception is passed to Trace.WriteException and
                // both addresses keep their previous values.
                Trace.WriteException(e);
            }
        }

        private bool Parse(string gpispec)
        {
            int pos = gpispec.IndexOf("::");
            bool ret = false;
            // pos > 0 requires a non-empty port name before "::"; a spec that starts with "::" or
            // has none falls through to the reset at the end.
            if (pos > 0)
            {
                string rhs = gpispec.Substring(pos+2);
                int pos2 = rhs.IndexOf(":");
                if (pos2 > 0) // it is a phys:log pair
                {
                    try
                    {
                        // Example: "GPIDEV::5:6" gives physical 5 and logical 6; a non-numeric
                        // part throws, the empty catch swallows it, and control falls through to
                        // the reset below.
                        _physicalAddress = Convert.ToInt32(rhs.Substring(0, pos2)); // phys
                        _logicalAddress = Convert.ToInt32(rhs.Substring(pos2 + 1));

                        _gpiPortDevice = PortDeviceList.GetPortDevice(gpispec.Substring(0, pos));
                        if ((_gpiPortDevice != null) && (_physicalAddress != -1) && (_logicalAddress != -1))
                            ret = true;
                        else
                            ret = false;
                        return ret;
                    }
                    catch
                    { }
                }
                else // it is a portname::offset, which should be handled by user-directed io.
                {
                    // e.g. GPIDEV::10
                    try
                    {
                        _gpiPortDevice = PortDeviceList.GetPortDevice(gpispec.Substring(0, pos));
                        _offsetFromPort = Convert.ToInt32(rhs);
                        // Only this branch sets the flag, which switches both address getters to
                        // recomputing on each read.
                        _isOffsetSpec = true;
                        CalculateCurrentAddress();
                        ret = GPISpecIsValid();
                        return ret;
                    }
                    catch
                    { }
                }
            }

            // Reached only when no branch returned, meaning there was no "::" after the first
            // character or a conversion threw; the spec is left with both addresses -1 and no
            // port.
            _physicalAddress = -1;
            _logicalAddress = -1;
            _gpiPortDevice = null;
            return ret;
        }

        public bool IsValidFormat()
        {
            return _valid;
        }
    }
}
