namespace gc_commons.HttpModels.Flex
{
    /// <summary>
    /// Post leaves out null strings, but DHCP, NetworkType and SecurityMode are value types. They
    /// are always sent, as false or 0 when not set.
    /// </summary>
    public class Network : PostableModel
    {
        
        public const int SECURITY_OPEN = 0;
        public const int SECURITY_WEP = 1;
        public const int SECURITY_WPA = 2;
        public const int SECURITY_WPA2 = 3;

        /// <summary>
        /// NetworkType defaults to 0, which matches neither type constant.
        /// </summary>
        public const int TYPE_INFRASTRUCTURE = 1;
        public const int TYPE_ADHOC = 2;

        protected override string PATH { get { return "/api/v1/network/"; } }
        protected override string QUERY { get { return null;  } }

	   // check for DHCP, else use Ip Address below
		public bool DHCP { get; set; }
		public string Gateway { get; set; }
		public string IpAddress { get; set; }
		public string SubnetMask { get; set; }
		public string PrimaryDNSServer { get; set; }
		public string SecondaryDNSServer { get; set; }
		public string NetBIOSName { get; set; }
		// 1 == infrastructure mode, 2 == adhoc mode
		public int NetworkType { get; set; }
		public string Ssid { get; set; }
		// set to SECURITY_OPEN unless connecting to an SSID that needs security
		// Should not be nullable
		public int SecurityMode { get; set; }
		// Only needed when SecurityMode is not SECURITY_OPEN
		public string SecurityKey { get; set; }
    }
}
