/*
 * Shows one CJC offset editor per analog-input channel and keeps each text box in step with the
 * device. The constructor lays out a text box with "+" and "-" buttons for every channel and then
 * reads each channel's current offset through AIProtocol. A click parses the box, moves the value
 * by 0.1 within ±40, writes it, and reads it back only if the write succeeded, so the box shows
 * what the device holds. UpdateCHCJCEnable lets the host turn the buttons on only for channel type
 * codes 14 to 25.
 */
using System;
using System.Windows.Forms;
using Protocol;

namespace LANNOTRA
{
    public class ChCJCCtrl : UserControl
    {
        private CIO gIO;
        private Button[] upCJC;
        private Button[] downCJC;
        private System.Windows.Forms.TextBox[] txtCHCJC;
        private System.Windows.Forms.Label lbChCJC;

        public string assemName = string.Empty;
        public string assemVer = string.Empty;
        private bool OffLineFlag = false;
        private bool actived = false;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Order matters: gIO must be set before InitUI, which reads gIO.module and gIO.isOffline,
        /// and InitUI must create the text boxes before GetChCJCOffset writes into them.
        /// </summary>
        public ChCJCCtrl(CIO io, bool ifOffline)
        {
            System.Reflection.Assembly assemInfo = System.Reflection.Assembly.GetExecutingAssembly();
            // This local shadows the assemName field, so the next line needs this. to store the
            // name in the field.
            System.Reflection.AssemblyName assemName = assemInfo.GetName();
            this.assemName = assemName.Name;
            this.assemVer = assemName.Version.ToString();

            InitializeComponent();
            gIO = io;

            this.OffLineFlag = ifOffline;

            InitUI(gIO.module.aiCh);

            // One read per channel. A failed read leaves that box at its initial "+00.00".
            for (short i = 0; i < gIO.module.aiCh; i++)
                this.GetChCJCOffset(i);
        }

        /// <summary>
        /// Places channels down columns. For aiCh 16, colCount is 8, so channel 9 goes to column
        /// 9/8=1 (x shifted by 330) and row 9%8=1 (y=18+30=48). For aiCh 11, colCount is 5, which
        /// gives three columns.
        /// </summary>
        private void InitUI(int aiCh)
        {
            try
            {
                int colWidth = 330;
                int rowHeight = 30;
                int colCount = 0;
                int x = 20;
                int y = 18;
                upCJC = new System.Windows.Forms.Button[aiCh];
                this.downCJC = new System.Windows.Forms.Button[aiCh];
                this.txtCHCJC = new System.Windows.Forms.TextBox[aiCh];
                // With aiCh of 0, colCount is 0 and the loop never runs. The sizing lines then
                // index -1, and that exception goes to EventCenter.
                if (aiCh <= 10)
                    colCount = aiCh;
                else
                    colCount = aiCh / 2;

                // Module counts of 10 and 20 fill ten rows, so the row pitch drops to 27 pixels to
                // keep them compact.
                if (aiCh == 10 || aiCh == 20)
                    rowHeight = 27;
                else
                    rowHeight = 30;

                for (int i = 0; i < aiCh; ++i)
                {
                    x = 20;
                    this.txtCHCJC[i] = new System.Windows.Forms.TextBox();
                    this.txtCHCJC[i].Width = 40;
                    this.txtCHCJC[i].Height = 20;
                    this.txtCHCJC[i].Name = "CJC" + i;
                    this.txtCHCJC[i].Text = "+00.00";
                    this.txtCHCJC[i].Location = new System.Drawing.Point(x + (i / colCount) * colWidth, y + (i % colCount) * rowHeight);
                    this.Controls.Add(this.txtCHCJC[i]);

                    // The text box is 40 wide, so the "+" button sits at x=65 in its column and
                    // the "-" button sits 20 further, at 85.
                    x += this.txtCHCJC[i].Width + 5;
                    this.upCJC[i] = new System.Windows.Forms.Button();
                    this.upCJC[i].Width = 20;
                    this.upCJC[i].Height = 20;
                    this.upCJC[i].Name = "CP" + i;
                    // The channel index travels in Tag and is parsed back by upEvent and
                    // downEvent.
                    this.upCJC[i].Tag = i;
                    this.upCJC[i].Text = "+";
                    this.upCJC[i].Font = new System.Drawing.Font("Arial", 7f);
                    this.upCJC[i].Location = new System.Drawing.Point(x + (i / colCount) * colWidth, y + (i % colCount) * rowHeight);
                    this.Controls.Add(this.upCJC[i]);
                    this.upCJC[i].Click += new EventHandler(upEvent);

                    this.downCJC[i] = new System.Windows.Forms.Button();
                    this.downCJC[i].Width = 20;
                    this.downCJC[i].Height = 20;
                    this.downCJC[i].Name = "CN" + i;
                    this.downCJC[i].Text = "-";
                    this.downCJC[i].Font = new System.Drawing.Font("Arial", 7f);
                    this.downCJC[i].Tag = i;
                    this.downCJC[i].Location = new System.Drawing.Point(x + (i / colCount) * colWidth + 20, y + (i % colCount) * rowHeight);
                    this.Controls.Add(this.downCJC[i]);
                    this.downCJC[i].Click += new EventHandler(downEvent);

                    // The non-short-circuit & on these two bools locks both buttons when ru87K and
                    // autoConfig are both set and the module is online.
                    if ((gIO.module.ru87K & gIO.module.autoConfig) && gIO.isOffline == false)
                    {
                        this.downCJC[i].Enabled = false;
                        this.upCJC[i].Enabled = false;
                    }
                }

                // Sizes the control from the last channel's "-" button. The last channel falls in
                // the bottom row of the right-most column, so it marks the far corner.
                this.Height = downCJC[gIO.module.aiCh - 1].Top + downCJC[gIO.module.aiCh - 1].Height + 10;
                this.Width = downCJC[gIO.module.aiCh - 1].Left + downCJC[gIO.module.aiCh - 1].Width + 5;
            }

            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "InitAI failed ");
            }
        }

        /// <summary>
        /// The value comes from the box, not the device. For example, "+01.20" becomes 1.3, which
        /// is then written and re-read, and 40.0 is the ceiling. The returned error is not acted
        /// on.
        /// </summary>
        private void upEvent(object sender, EventArgs e)
        {
            short error = 0;
            float offset = 0.0f;
            short index = short.Parse(((System.Windows.Forms.Button)sender).Tag.ToString());
            offset = Utility.Str2Float(this.txtCHCJC[index].Text);
            offset += 0.1f;
            if (offset >= 40.0f) offset = 40.0f;
            error = this.SetChCJCOffset(index, offset);
            if (error == 0) error = this.GetChCJCOffset(index);
        }

        private void downEvent(object sender, EventArgs e)
        {
            float offset = 0.0f;
            short error = 0;
            short index = short.Parse(((System.Windows.Forms.Button)sender).Tag.ToString());
            offset = Utility.Str2Float(this.txtCHCJC[index].Text);
            offset -= 0.1f;
            // The floor is -40.0. Together with the ceiling in upEvent, this keeps every written
            // value within ±40.
            if (offset < -40.0f) offset = -40.0f;
            error = this.SetChCJCOffset(index, offset);
            if (error == 0) error = this.GetChCJCOffset(index);
        }

        /// <summary>
        /// Converts the offset to a fixed-point short, adding or subtracting half a step before the
        /// cast truncates toward zero. With "18" in the ID, 1.26 gives (1.31)*10 → 13 and -1.26
        /// gives -13. With "19", 1.234 gives 123 hundredths. Any other ID sends nothing and returns
        /// 0.
        /// </summary>
        public short SetChCJCOffset(short chIndex, float cjcOffset)
        {
            short error = 0;
            CmdDebug status = new CmdDebug("SetChCJC");

            string ID = gIO.module.ID;

            // "18" is tested first, so an ID containing both "18" and "19" uses tenths.
            if (ID.IndexOf("18") >= 0)
            {
                if (cjcOffset > 0)
                    error = AIProtocol.SetCJCOffset(gIO, ref status, chIndex, (short)((cjcOffset + 0.05) * 10));
                else
                    error = AIProtocol.SetCJCOffset(gIO, ref status, chIndex, (short)((cjcOffset - 0.05) * 10));
            }
            //8019
            else if (ID.IndexOf("19") >= 0)
            {
                if (cjcOffset > 0)
                    error = AIProtocol.SetCJCOffset(gIO, ref status, chIndex, (short)((cjcOffset + 0.005) * 100));
                else
                    error = AIProtocol.SetCJCOffset(gIO, ref status, chIndex, (short)((cjcOffset - 0.005) * 100));
            }

            return error;
        }

        /// <summary>
        /// When isMultiType is set, channelType needs at least AICh entries, one per channel.
        /// Otherwise only channelType[0] is read, and it applies to every channel.
        /// </summary>
        public void UpdateCHCJCEnable(bool isMultiType, byte[] channelType)
        {
            int i;
            if ((gIO.module.ru87K & gIO.module.autoConfig) && gIO.isOffline == false)
            {
                for (i = 0; i < AICh; ++i)
                {
                    this.upCJC[i].Enabled = false;
                    this.downCJC[i].Enabled = false;
                }
            }
            else if (isMultiType)
            {
                for (i = 0; i < AICh; ++i)
                {
                    if (channelType[i] >= 14 && channelType[i] <= 25) 
                    {
                        this.upCJC[i].Enabled = true;
                        this.downCJC[i].Enabled = true;
                    }
                    else
                    {
                        this.upCJC[i].Enabled = false;
                        this.downCJC[i].Enabled = false;
                    }
                }
            }
            else
            {
                for (i = 0; i < AICh; ++i)
                {
                    if (channelType[0] >= 14 && channelType[0] <= 25)
                    {
                        this.upCJC[i].Enabled = true;
                        this.downCJC[i].Enabled = true;
                    }
                    else
                    {
                        this.upCJC[i].Enabled = false;
                        this.downCJC[i].Enabled = false;
                    }
                }
            }
       }

        /// <summary>
        /// On a nonzero error, the box keeps its previous text. If the protocol call throws, error
        /// still holds 0, so callers such as upEvent cannot tell the failure apart from success.
        /// </summary>
        public short GetChCJCOffset(short chIndex)
        {
            short error = 0;
            float cjcOffset = 0.0f;
            CmdDebug status = new CmdDebug("GetChCJC");

            try
            {
                error = AIProtocol.GetCJCOffset(gIO, ref status, chIndex, ref cjcOffset);

                if (error == 0)
                    this.txtCHCJC[chIndex].Text = LANNOTRA.Utility.Float2Str(cjcOffset, 1, 2);
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Exception at GetChCJCOffset");
                return error;
            }

            return error;
        }

        /// <summary>
        /// Firmware, ID and AICh read straight through to gIO.module, so they reflect the module at
        /// the time of each call.
        /// </summary>
        public int Firmware
        {
            get { return Utility.ToFirmware(gIO.module.Firmware); }
        }
        public string ID
        {
            get { return gIO.module.ID; }
        }
        public short AICh
        {
            get { return gIO.module.aiCh; }
        }

        /// <summary>
        /// Disposes the designer container. The buttons and text boxes are in Controls, which the
        /// base disposal handles.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The label occupies y 0–17, which is why InitUI starts the first row at y=18.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbChCJC = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbChCJC
            // 
            this.lbChCJC.Location = new System.Drawing.Point(14, 0);
            this.lbChCJC.Name = "lbChCJC";
            this.lbChCJC.Size = new System.Drawing.Size(74, 17);
            this.lbChCJC.Text = "CJC Offset";
            // 
            // ChCJCCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lbChCJC);
            this.Name = "ChCJCCtrl";
            this.Size = new System.Drawing.Size(136, 335);
            this.ResumeLayout(false);
        }

    }
}
