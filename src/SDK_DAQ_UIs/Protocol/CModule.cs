namespace Protocol
{
    // What is known of one module
    public class CModule
    {
        public string ID = string.Empty;
        public short aiCh;
        public string Firmware = string.Empty;
        public bool ru87K;
        public bool autoConfig;
        /// <summary>
        /// Follows "$" in every command and "!" in every reply.
        /// </summary>
        public string Address = "01";
    }
}
