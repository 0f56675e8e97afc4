using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using Nova.Lct.Framework.Common;
using Nova.Lct.Framework.Common.Other.AsyncCommand;

namespace QuateRel.Example
{
    /// <summary>
    /// 示例：经等待窗体检测 LCT 服务(stubs/ 中的替身)并读取一张扫描板的低灰系数和低灰校正参数
    /// </summary>
    static class Program
    {
        const string CommPort = "COM1";

        [STAThread]
        static void Main()
        {
            // Paired with timeEndPeriod(1) after Application.Run returns, so keep both arguments
            // equal when changing one.
            Global.timeBeginPeriod(1);

            //替身服务：COM1 下一张扫描板(发送卡 0、网口 0、扫描板 0)，启动时给它寄存器值
            var server = new LCTServerStandIn() { IsRegisted = true };
            server.EquipmentTable[CommPort] = new EquipmentInfo() { EquipTypeCount = 1 };
            // The params argument 3 becomes a single byte at the low-gray register. GlobalTests
            // expects a value above 6 (for example 7) to be read back as 2.
            server.SetRegisters(CommPort, 0, 0, 0, (int)AddressMapping.ScannerLowGrayXbitCloseAddr, 3);
            byte[] softSpace = new byte[AddressMapping.ScannerSoftSpaceOccupancy];
            for (int i = 0; i < softSpace.Length; i++)
            {
                // Gives bytes 0x10, 0x11 … 0x1F over the 16 soft-space bytes, so a successful read
                // shows 10-11-…-1F in the label.
                softSpace[i] = (byte)(0x10 + i);
            }
            server.SetRegisters(CommPort, 0, 0, 0, (int)AddressMapping.ScannerSoftSpace, softSpace);

            var form = new Form() { Text = "QuateRel 示例", ClientSize = new Size(480, 160) };
            var button = new Button() { Text = "读取", Location = new Point(12, 12), Size = new Size(100, 28) };
            var label = new Label() { Location = new Point(12, 52), Size = new Size(456, 96) };
            button.Click += (sender, e) =>
            {
                //三个命令依次把结果放进共用的参数数组
                var commands = new List<Func<object[], ResultData>>
                {
                    args => { args[0] = Global.DetectServerIsValid(server, CommPort); return new ResultData() { Values = args }; },
                    args => { args[1] = Global.GetLowGreySlopeValue(server, CommPort, 0, 0, 0); return new ResultData() { Values = args }; },
                    args => { args[2] = Global.GetLowParamsValue(server, CommPort, 0, 0, 0).Params; return new ResultData() { Values = args }; },
                };
                // The arguments are, in order: the command list, one prompt per command, a
                // converter from the result to object[], the shared initial array, the owner form
                // and a flag. DialogTests expects this call to return only after the processing
                // dialog has closed, so values is complete before the label is set.
                object[] values = Global.AsyncCommandTemplateMethod(new object[]
                {
                    commands,
                    new List<string>() { "正在检测服务...", "正在读取低灰系数...", "正在读取低灰校正参数..." },
                    (Func<ResultData, object[]>)(resultData => resultData.Values),
                    new object[3],
                    form,
                    false,
                }, AsyncCommandType.UIAsync);
                // as gives null when slot 2 holds no byte array, for example when no reply left
                // Params null, and the label then shows 无.
                byte[] lowParams = values[2] as byte[];
                label.Text = "服务有效: " + values[0] + Environment.NewLine
                    + "低灰系数: " + values[1] + Environment.NewLine
                    + "低灰校正参数: " + (lowParams == null ? "无" : BitConverter.ToString(lowParams));
                Console.WriteLine(label.Text);
            };
            form.Controls.Add(button);
            form.Controls.Add(label);
            Application.Run(form);

            Global.timeEndPeriod(1);
        }
    }
}
