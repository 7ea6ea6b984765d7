using System.IO;
using System.Text;

namespace Protocol
{
    // One module on one line (on RS-485: an open SerialPort's BaseStream)
    public class CIO
    {
        public CModule module;
        public bool isOffline = false;
        private Stream line;

        public CIO(CModule module, Stream line)
        {
            this.module = module;
            this.line = line;
        }

        // Sends "$" + address + command + CR, returns the reply up to CR
        public string Send(string command, ref CmdDebug status)
        {
            // Kept in status with the reply below, so the caller can show both.
            status.Command = "$" + module.Address + command;
            byte[] buffer = Encoding.ASCII.GetBytes(status.Command + "\r");
            line.Write(buffer, 0, buffer.Length);
            line.Flush();

            StringBuilder reply = new StringBuilder();
            int b;
            // End of stream also ends the reply, returning what came so far; reading byte by byte
            // leaves anything after the CR unread.
            while ((b = line.ReadByte()) >= 0 && b != '\r')
                reply.Append((char)b);
            status.Reply = reply.ToString();
            return status.Reply;
        }
    }
}
