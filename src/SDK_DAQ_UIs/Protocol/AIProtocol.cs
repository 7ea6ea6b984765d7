using System;
using System.Globalization;

namespace Protocol
{
    // DCON per-channel CJC offset; a count on the wire is a sign and 4 hex digits
    public static class AIProtocol
    {
        // $AA9SNNNNCi, reply !AA
        public static short SetCJCOffset(CIO io, ref CmdDebug status, short chIndex, short offset)
        {
            // The sign is sent apart from the magnitude: -300 goes out as "-012C".
            string count = (offset < 0 ? "-" : "+") + Math.Abs(offset).ToString("X4");
            if (io.Send("9" + count + "C" + chIndex, ref status) != "!" + io.module.Address)
                return -1;
            return 0;
        }

        // $AA9Ci, reply !AASNNNN; degrees: count / 10 on "18" models, / 100 on the others
        public static short GetCJCOffset(CIO io, ref CmdDebug status, short chIndex, ref float offset)
        {
            string reply = io.Send("9C" + chIndex, ref status);
            int count;
            // Length 8 holds "!", a two-character address, the sign and four hex digits.
            if (reply.Length != 8 || !reply.StartsWith("!" + io.module.Address) || "+-".IndexOf(reply[3]) < 0
                || !int.TryParse(reply.Substring(4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out count))
                return -1;
            if (reply[3] == '-')
                count = -count;
            // Count -126 is -12.6 degrees on an 87018Z and -1.26 on an 87019R.
            offset = count / (io.module.ID.IndexOf("18") >= 0 ? 10f : 100f);
            return 0;
        }
    }
}
