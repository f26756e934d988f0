namespace TallyConsoleApplication
{
    /// <summary>
    /// One networked-TSI record of a discovery reply (item 0x10 "II:type,id,ip"): the field
    /// instance II, the network type, and the attached TSI's interface ID and IP address.
    /// </summary>
    public class NetInfoType
    {
        public int FieldInstance { get; set; }
        public NetType NetType { get; set; }
        public string TSIInterfaceID { get; set; }
        public string TSIIPAddress { get; set; }
    }
}
