// 替身：外部通讯库 Nova.Message.Common、Nova.IO.Port、Nova.Equipment.Protocol.TGProtocol 中 src/ 用到的部分
using System;

namespace Nova.IO.Port
{
    /// <summary>
    /// 通讯结果
    /// </summary>
    public enum CommResults
    {
        None,
        Ok,
    }
}

namespace Nova.Message.Common
{
    using Nova.IO.Port;

    /// <summary>
    /// 包处理结果
    /// </summary>
    public enum PackageResults
    {
        Ok,
    }

    /// <summary>
    /// 请求/应答包
    /// </summary>
    public class PackageBase
    {
        public PackageResults PackResult { get; set; }
        public CommResults CommResult { get; set; }
        public byte AckCode { get; set; }
    }
}

namespace Nova.Equipment.Protocol.TGProtocol
{
    using Nova.Message.Common;

    public enum DeviceTypes
    {
        Scanner = 1,
    }

    /// <summary>
    /// 扫描板寄存器地址
    /// </summary>
    public static class AddressMapping
    {
        public const uint ScannerLowGrayXbitCloseAddr = 0x02000040;
        public const uint ScannerSoftSpace = 0x02000100;
        /// <summary>
        /// 软件空间的长度(字节)
        /// </summary>
        public const int ScannerSoftSpaceOccupancy = 16;
    }

    /// <summary>
    /// 应答结果，Request 为应答的请求包
    /// </summary>
    public class RequestCompletedResult
    {
        public PackageBase Request { get; set; }
    }

    /// <summary>
    /// 读数据请求：从指定扫描板的地址读取指定长度的数据，应答后回调
    /// </summary>
    public class PackageRequestReadData : PackageBase
    {
        public PackageRequestReadData(string commPort, byte destination, byte senderIndex, byte deviceType, byte portIndex,
            ushort scanBoardIndex, ushort addrHigh, ushort addrLow, byte retryCount, int timeout, string tag, int dataLength,
            object userState, Action<object, RequestCompletedResult> callback)
        {
            CommPort = commPort;
            SenderIndex = senderIndex;
            PortIndex = portIndex;
            ScanBoardIndex = scanBoardIndex;
            Address = (addrHigh << 16) | addrLow;
            DataLength = dataLength;
            Callback = callback;
        }

        public string CommPort { get; }
        public byte SenderIndex { get; }
        public byte PortIndex { get; }
        public ushort ScanBoardIndex { get; }
        public int Address { get; }
        public int DataLength { get; }
        public Action<object, RequestCompletedResult> Callback { get; }
        /// <summary>
        /// 应答的数据
        /// </summary>
        public byte[] Data { get; set; }
    }
}
