// Stands in for a DCON analog-input module on the line: keeps a CJC count per channel,
// answers $AA9Ci with !AASNNNN and $AA9SNNNNCi with !AA, and ?AA to anything else.
using System;
using System.Globalization;
using System.IO;
using System.Text;

public class DconModule : Stream
{
    public readonly short[] Counts;
    private readonly string address;
    private string command = string.Empty;
    private MemoryStream reply = new MemoryStream();
    private bool open = true;

    public DconModule(string address, int channels)
    {
        this.address = address;
        Counts = new short[channels];
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (!open)
            throw new ObjectDisposedException("DconModule");
        command += Encoding.ASCII.GetString(buffer, offset, count);
        int end = command.IndexOf('\r');
        if (end < 0)
            return;
        reply = new MemoryStream(Encoding.ASCII.GetBytes(Answer(command.Substring(0, end)) + "\r"));
        command = command.Substring(end + 1);
    }

    private string Answer(string cmd)
    {
        string head = "$" + address + "9";
        int c = cmd.LastIndexOf('C');
        int ch, n;
        if (!cmd.StartsWith(head) || c < 0 || !int.TryParse(cmd.Substring(c + 1), out ch) || ch >= Counts.Length)
            return "?" + address;
        string value = cmd.Substring(head.Length, c - head.Length);
        if (value.Length == 0)
            return "!" + address + (Counts[ch] < 0 ? "-" : "+") + Math.Abs(Counts[ch]).ToString("X4");
        if (value.Length != 5 || "+-".IndexOf(value[0]) < 0
            || !int.TryParse(value.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out n))
            return "?" + address;
        Counts[ch] = (short)(value[0] == '-' ? -n : n);
        return "!" + address;
    }

    public override int Read(byte[] buffer, int offset, int count) { return reply.Read(buffer, offset, count); }
    /// <summary>
    /// Closing here only sets a flag that makes later writes throw; Read still returns any pending
    /// reply, unlike a closed SerialPort stream, which throws on reads as well.
    /// </summary>
    protected override void Dispose(bool disposing) { open = false; }
    public override void Flush() { }
    public override bool CanRead { get { return true; } }
    public override bool CanWrite { get { return true; } }
    public override bool CanSeek { get { return false; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
    public override void SetLength(long value) { throw new NotSupportedException(); }
}
