/*
 * Drives ChCJCCtrl against a DconModule stream. Each test connects a CIO, builds the control, then
 * clicks its buttons or calls its Set, Get and Update methods. It checks both the text boxes and
 * the counts the module now holds, which Connect keeps reachable through the line field.
 */
using System.Windows.Forms;
using LANNOTRA;
using Protocol;
using Xunit;

public class ChCJCCtrlTests
{
    private DconModule line;

    // A module of moduleCh channels on the line, known to the host as aiCh channels
    private CIO Connect(string id, short aiCh, int moduleCh)
    {
        line = new DconModule("01", moduleCh);
        // CModule's default address "01" matches the line's, so the module answers; an aiCh larger
        // than moduleCh makes the higher channels ones that the module refuses.
        return new CIO(new CModule { ID = id, aiCh = aiCh }, line);
    }

    private static string Click(ChCJCCtrl ctrl, string button, int times)
    {
        for (int i = 0; i < times; i++)
            ((Button)ctrl.Controls[button]).PerformClick();
        // The step buttons are "CP" or "CN" plus the channel, so dropping two characters gives the
        // channel's box, e.g. "CP3" to "CJC3".
        return ctrl.Controls["CJC" + button.Substring(2)].Text;
    }

    private static bool Enabled(ChCJCCtrl ctrl, int ch)
    {
        return ctrl.Controls["CP" + ch].Enabled && ctrl.Controls["CN" + ch].Enabled;
    }

    [Fact]
    public void OpenLaysOutAndReadsEachChannel()
    {
        CIO io = Connect("87019R", 8, 8);
        CmdDebug status = new CmdDebug("test");
        // 125 counts divided by 100 on a 19 model should read back as "+1.25" when the control
        // opens.
        Assert.Equal(0, AIProtocol.SetCJCOffset(io, ref status, 3, 125));

        ChCJCCtrl ctrl = new ChCJCCtrl(io, false);

        for (int ch = 0; ch < 8; ch++)
        {
            Assert.Equal(ch == 3 ? "+1.25" : "+0.00", ctrl.Controls["CJC" + ch].Text);
            Assert.Equal("+", ctrl.Controls["CP" + ch].Text);
            Assert.Equal("-", ctrl.Controls["CN" + ch].Text);
        }
        Assert.Null(ctrl.Controls["CJC8"]);
    }

    [Theory]
    [InlineData("87018Z", 1)]
    [InlineData("87019R", 10)]
    public void StepWritesTheModuleAndShowsWhatItHolds(string id, int countsPerStep)
    {
        ChCJCCtrl ctrl = new ChCJCCtrl(Connect(id, 2, 2), false);

        Assert.Equal("+0.30", Click(ctrl, "CP0", 3));
        // Three clicks show +0.30, so each step is 0.1 degrees: 3 counts at /10 on the 18 model,
        // 30 at /100 on the 19. Five steps down from +0.30 then give -0.20.
        Assert.Equal(3 * countsPerStep, line.Counts[0]);
        Assert.Equal("-0.20", Click(ctrl, "CN0", 5));
        Assert.Equal(-2 * countsPerStep, line.Counts[0]);
        Assert.Equal(0, line.Counts[1]);
    }

    [Fact]
    public void StepStopsAt40()
    {
        ChCJCCtrl ctrl = new ChCJCCtrl(Connect("87019R", 1, 1), false);

        // 39.95 is written as 3995 counts and read back, so two steps up would pass 40 without the
        // limit; the box and the module both stop at 40.00.
        ctrl.SetChCJCOffset(0, 39.95f);
        ctrl.GetChCJCOffset(0);
        Assert.Equal("+40.00", Click(ctrl, "CP0", 2));
        Assert.Equal(4000, line.Counts[0]);

        ctrl.SetChCJCOffset(0, -39.95f);
        ctrl.GetChCJCOffset(0);
        Assert.Equal("-40.00", Click(ctrl, "CN0", 2));
        Assert.Equal(-4000, line.Counts[0]);
    }

    [Fact]
    public void SetScalesByIdAndGetReadsBack()
    {
        ChCJCCtrl ctrl18 = new ChCJCCtrl(Connect("87018Z", 2, 2), false);
        // -1.26 at /10 is -12.6 counts, stored as -13, which reads back as -1.3 and shows "-1.30";
        // on the 19 model 1.26 is exactly 126.
        Assert.Equal(0, ctrl18.SetChCJCOffset(1, -1.26f));
        Assert.Equal(-13, line.Counts[1]);
        Assert.Equal(0, ctrl18.GetChCJCOffset(1));
        Assert.Equal("-1.30", ctrl18.Controls["CJC1"].Text);

        ChCJCCtrl ctrl19 = new ChCJCCtrl(Connect("87019R", 2, 2), false);
        Assert.Equal(0, ctrl19.SetChCJCOffset(1, 1.26f));
        Assert.Equal(126, line.Counts[1]);
        Assert.Equal(0, ctrl19.GetChCJCOffset(1));
        Assert.Equal("+1.26", ctrl19.Controls["CJC1"].Text);
    }

    [Fact]
    public void RefusingModuleLeavesTheBoxes()
    {
        // The host expects four channels but the module has two, so channel 3 gets "?01" replies;
        // its box keeps its first text, which differs from the "+0.00" of a channel that read
        // successfully.
        ChCJCCtrl ctrl = new ChCJCCtrl(Connect("87019R", 4, 2), false);

        Assert.Equal("+0.00", ctrl.Controls["CJC1"].Text);
        Assert.Equal("+00.00", ctrl.Controls["CJC3"].Text);
        Assert.NotEqual(0, ctrl.SetChCJCOffset(3, 1f));
        Assert.NotEqual(0, ctrl.GetChCJCOffset(3));
        Assert.Equal("+00.00", Click(ctrl, "CP3", 1));
    }

    [Fact]
    public void UpdateEnablesOnlyThermocoupleTypes()
    {
        ChCJCCtrl ctrl = new ChCJCCtrl(Connect("87019R", 4, 4), false);

        // With true, each entry governs its own channel: codes 14 and 25 enable the buttons, 13
        // and 26 do not.
        ctrl.UpdateCHCJCEnable(true, new byte[] { 13, 14, 25, 26 });
        Assert.Equal(new[] { false, true, true, false }, new[] { Enabled(ctrl, 0), Enabled(ctrl, 1), Enabled(ctrl, 2), Enabled(ctrl, 3) });

        // With false, the first entry decides for every channel: channel 3 follows entry 0 in both
        // calls, whatever its own entry holds.
        ctrl.UpdateCHCJCEnable(false, new byte[] { 14, 0, 0, 0 });
        Assert.True(Enabled(ctrl, 0) && Enabled(ctrl, 3));
        ctrl.UpdateCHCJCEnable(false, new byte[] { 26, 14, 14, 14 });
        Assert.False(Enabled(ctrl, 0) || Enabled(ctrl, 3));
    }

    [Fact]
    public void Ru87KAutoConfigLocksOnlineOnly()
    {
        CIO io = Connect("87019R", 2, 2);
        io.module.ru87K = true;
        io.module.autoConfig = true;
        // With ru87K and autoConfig both set, the buttons stay locked while online, even for code
        // 14; the lock lifts only once isOffline is set.
        ChCJCCtrl ctrl = new ChCJCCtrl(io, false);
        Assert.False(Enabled(ctrl, 0));

        ctrl.UpdateCHCJCEnable(false, new byte[] { 14, 14 });
        Assert.False(Enabled(ctrl, 0) || Enabled(ctrl, 1));

        io.isOffline = true;
        ctrl.UpdateCHCJCEnable(false, new byte[] { 14, 14 });
        Assert.True(Enabled(ctrl, 0) && Enabled(ctrl, 1));
    }

    [Fact]
    public void FailuresReachEventCenter()
    {
        string titles = string.Empty;
        System.Action<string, string> listen = (message, title) => titles += title + ";";
        EventCenter.Raised += listen;
        try
        {
            ChCJCCtrl ctrl = new ChCJCCtrl(Connect("87019R", 1, 1), false);
            // After closing, the next command's Write throws; the control reports this with the
            // Get title and leaves the value it read on opening.
            line.Close();
            ctrl.GetChCJCOffset(0);
            Assert.Equal("+0.00", ctrl.Controls["CJC0"].Text);

            // A control built for zero channels fails with the title "InitAI failed ", trailing
            // space included.
            new ChCJCCtrl(Connect("87019R", 0, 1), false);
        }
        finally
        {
            EventCenter.Raised -= listen;
        }
        Assert.Equal("Exception at GetChCJCOffset;InitAI failed ;", titles);
    }

    [Fact]
    public void StepRoundsOn19Models()
    {
        CIO io = Connect("87019R", 1, 1);
        CmdDebug status = new CmdDebug("test");
        // 13 counts is 0.13, so one step up gives 0.23 and writes exactly 23 counts.
        AIProtocol.SetCJCOffset(io, ref status, 0, 13);
        ChCJCCtrl ctrl = new ChCJCCtrl(io, false);

        Assert.Equal("+0.23", Click(ctrl, "CP0", 1));
        Assert.Equal(23, line.Counts[0]);
    }

    [Fact]
    public void PastTenChannelsTheSecondColumnStartsAtTheTop()
    {
        // With sixteen channels, channel 8 starts a new column at the same top as channel 0,
        // further right.
        ChCJCCtrl ctrl = new ChCJCCtrl(Connect("87019R", 16, 16), false);

        Assert.Equal(ctrl.Controls["CJC0"].Top, ctrl.Controls["CJC8"].Top);
        Assert.True(ctrl.Controls["CJC8"].Left > ctrl.Controls["CJC0"].Left);
    }
}
