namespace Protocol
{
    // One call to the module: the command sent and the reply
    public struct CmdDebug
    {
        public string Name;
        public string Command;
        public string Reply;

        /// <summary>
        /// Command and Reply start empty; Send fills them through ref.
        /// </summary>
        public CmdDebug(string name)
        {
            Name = name;
            Command = string.Empty;
            Reply = string.Empty;
        }
    }
}
