// 替身：外部库 Nova.LCT.Message.Client 的服务代理接口，以及 LCT 服务(它指挥发送卡和扫描板)的简单替身。
// 替身不连接任何设备：它持有设备表和每张扫描板的寄存器字节(由使用者设置)，并用这些字节应答读请求。
using System.Collections.Generic;
using System.Threading;
using Nova.LCT.GigabitSystem.Common;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.IO.Port;

namespace Nova.LCT.Message.Client
{
    public interface ILCTServerBaseProxy
    {
        /// <summary>
        /// 设备表，键为通讯口名
        /// </summary>
        Dictionary<string, EquipmentInfo> EquipmentTable { get; }
        object EquimentObject { get; }
        bool IsRegisted { get; }
        bool SendRequestReadData(PackageRequestReadData request);
    }

    /// <summary>
    /// LCT 服务的替身
    /// </summary>
    public class LCTServerStandIn : ILCTServerBaseProxy
    {
        // 每张扫描板的寄存器：(通讯口, 发送卡, 网口, 扫描板) -> (地址 -> 字节)
        readonly Dictionary<(string, int, int, int), Dictionary<int, byte>> _registers = new Dictionary<(string, int, int, int), Dictionary<int, byte>>();

        public Dictionary<string, EquipmentInfo> EquipmentTable { get; } = new Dictionary<string, EquipmentInfo>();
        public object EquimentObject { get; } = new object();
        public bool IsRegisted { get; set; }

        /// <summary>
        /// 从 addr 起设置一张扫描板的寄存器字节
        /// </summary>
        public void SetRegisters(string commPort, int senderIndex, int portIndex, int scanBdIndex, int addr, params byte[] data)
        {
            lock (_registers)
            {
                var key = (commPort, senderIndex, portIndex, scanBdIndex);
                if (!_registers.TryGetValue(key, out var card))
                {
                    _registers[key] = card = new Dictionary<int, byte>();
                }
                for (int i = 0; i < data.Length; i++)
                {
                    card[addr + i] = data[i];
                }
            }
        }

        /// <summary>
        /// 未注册或没有该通讯口时不接受请求；没有该扫描板时不应答；否则在另一线程应答
        /// </summary>
        public bool SendRequestReadData(PackageRequestReadData request)
        {
            if (!IsRegisted || !EquipmentTable.ContainsKey(request.CommPort))
            {
                return false;
            }
            Dictionary<int, byte> card;
            lock (_registers)
            {
                if (!_registers.TryGetValue((request.CommPort, request.SenderIndex, request.PortIndex, request.ScanBoardIndex), out card))
                {
                    return true;
                }
            }
            ThreadPool.QueueUserWorkItem(_ =>
            {
                byte[] data = new byte[request.DataLength];
                lock (_registers)
                {
                    for (int i = 0; i < data.Length; i++)
                    {
                        card.TryGetValue(request.Address + i, out data[i]);
                    }
                }
                request.Data = data;
                request.CommResult = CommResults.Ok;
                request.Callback(this, new RequestCompletedResult() { Request = request });
            });
            return true;
        }
    }
}
