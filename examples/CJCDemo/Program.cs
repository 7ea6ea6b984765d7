/*
 * Builds a CModule from the arguments, connects it through a CIO to an in-memory DconModule at the
 * module's address with the same channel count, sends EventCenter failures to message boxes, and
 * shows one ChCJCCtrl in a form sized to it.
 */
using System;
using System.Windows.Forms;
using LANNOTRA;
using Protocol;

// Hosts the CJC Offset panel on the stand-in module: CJCDemo [ID] [channels]
static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        CModule module = new CModule();
        module.ID = args.Length > 0 ? args[0] : "87019R";
        module.aiCh = args.Length > 1 ? short.Parse(args[1]) : (short)8;
        CIO io = new CIO(module, new DconModule(module.Address, module.aiCh));
        EventCenter.Raised += (message, title) => MessageBox.Show(message, title);

        ChCJCCtrl ctrl = new ChCJCCtrl(io, false);
        Form form = new Form();
        form.Text = "CJC Offset " + module.ID;
        form.Controls.Add(ctrl);
        form.ClientSize = ctrl.Size;
        Application.Run(form);
    }
}
