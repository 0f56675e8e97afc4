/*
 * Holds process-wide state and helpers shared across the application. Static fields and properties
 * carry the UI language, screen mode, scanner feature flags and similar settings. Small utilities
 * cover little-endian byte/integer conversion, time differences, launching processes, MD5 hex
 * hashing and Windows registry lookups. Scanner reads go through CommonReceiveCommand, which turns
 * a 32-bit address into a read request on the server proxy and blocks until the reply callback or
 * the timeout; GetLowGreySlopeValue and GetLowParamsValue build on it. The
 * AsyncCommandTemplateMethod pair runs a list of command functions either by blocking on an event
 * or behind a modal progress form from ProcessHelper that the completion callback closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Nova.LCT.Message.Client;
using Nova.LCT.GigabitSystem.Log;
using Nova.Message.Common;
using Nova.IO.Port;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.LCT.GigabitSystem.Common;
using Nova.Lct.Framework.Common;
using Nova.Lct.Framework.Common.Other.AsyncCommand;
using System.Threading;
using System.Windows.Forms;
using QuateRel.UI;
using System.Security.Cryptography;
using GammaLowParams = LCT.Global.Global.GammaLowParams;

namespace QuateRel
{
    public class Global
    {
        public const int SUBPIXEL_LIGHTTOSCAN_FOUR_MODE = 4;
        public const int SUBPIXEL_LIGHTTOSCAN_SIXORTHREE = 3;
        public const int SUBPIXEL_LIGHTTOSCAN_OFF = 0;
        /// <summary>
        /// 255 is the largest byte value and 65535 the largest ushort, which match the widths
        /// CommonReceiveCommand casts port and scan-board indices to.
        /// </summary>
        public const int PORT_BROADCAST = 255;
        public const int SCANN_BROADCAST = 65535;
        public const int SUBPIXEL_LIGHT_FOUR_MODE = 135;
        public const int SUBPIXEL_LIGHT_THREE_MODE1 = 129;
        public const int SUBPIXEL_LIGHT_THREE_MODE2 = 130;
        public const int SUBPIXEL_LIGHT_THREE_MODE3 = 140;
        public const int SUBPIXEL_LIGHT_THREE_MODE4 = 141;
        public const int SUBPIXEL_LIGHT_SIX_MODE1 = 131;
        public const int SUBPIXEL_LIGHT_SIX_MODE2 = 132;
        public const int SUBPIXEL_LIGHT_SIX_MODE3 = 133;
        public const int SUBPIXEL_LIGHT_SIX_MODE4 = 134;
        public const int SUBPIXEL_LIGHT_EIGHT_MODE1 = 136;
        public const int SUBPIXEL_LIGHT_EIGHT_MODE2 = 137;
        public const int SUBPIXEL_LIGHT_EIGHT_MODE3 = 138;
        public const int SUBPIXEL_LIGHT_EIGHT_MODE4 = 139;
        /// <summary>
        /// 记录当前窗体打开的languageFile文件名
        /// </summary>
        public static string Form_ProcessingEx_LangFileName = String.Empty;
        public static int LedDisplyTypeValue = 0;
        public static bool IsNewVersion_CabinetConstruct = false;
        public static SystemType G_SystemType = default(SystemType);
        /** 拿到当前语言Code  CN ：简体中文
         *                   EN : 英语
         *                   TW : 繁体中文
         * */
        public static string CurrentLanguage { get; set; } = "zh-CN";

        /** 是否度 
         * true  度量单位
         * false 像素个数单位 
         * */
        public static bool MonitorIsDegree { get; set; } = true;
        /** 表示处于虚拟屏
         * */
        public static bool isVirtualScreen = false;
        /** 表示支持虚拟屏
        * */
        public static bool isSupportVirtualScreen = false;

        /** 接收信息时间
         * */
        public static DateTime datetime = DateTime.Now;
        /// <summary>
        /// 自发产品ID
        /// </summary>
        public static string ImagequityIsDemo { get; set; }
        public static bool IsSendScanAllParams = true;

        /// <summary>
        /// 是否判断扫描板版本
        /// </summary>
        public static bool IsCouldFramwareNoUpdate { get; set; } = false;
        /// <summary>
        /// 当前所连接的扫描板的的功能列表
        /// </summary>
        public static Dictionary<ScannerFunctionListEnum, bool> ScannerFunc { get; set; } = new Dictionary<ScannerFunctionListEnum, bool>();
      
        public static bool IsSendScannerParamsSuccess = false; //用于设定1008黑屏检测发送时过滤网络时间

        public static int MonitorIsConnectTBS614
        {
            get; set;
        }

        public static int ImagequalityEditPID { get; set; }

        public static Dictionary<string, string> PointTableMD5List = new Dictionary<string, string>();
        public static bool IsNCPUpdate { get; set; } = false;

        public static bool IsTopoSelect { get; set; } = false;

        public static byte IOExtend { get; set; }

        /// <summary>
        /// Milliseconds. Used both as the timeout inside each PackageRequestReadData and as the
        /// wait limit in CommonReceiveCommand, so a read blocks its caller for at most about this
        /// long.
        /// </summary>
        readonly public static int SENDER_SIMPLYCOMMAND_TIMEOUT = 1000;

        /// <summary>
        /// winmm timer-resolution calls: timeBeginPeriod requests a minimum timer resolution in
        /// milliseconds and should be paired with timeEndPeriod using the same value.
        /// </summary>
        [DllImport("winmm")]
        public static extern void timeBeginPeriod(int t);
        [DllImport("winmm")]
        public static extern void timeEndPeriod(int t);

        /// <summary>
        /// True only for a non-null proxy whose equipment table has at least one entry. Unlike
        /// DetectServerIsValid, it checks no registration or port and takes no lock.
        /// </summary>
        public static bool VerifyLCTServer(ILCTServerBaseProxy serverProxy)
        {
            return serverProxy != null
                && serverProxy.EquipmentTable != null
                && serverProxy.EquipmentTable.Count > 0;
        }

        /// <summary>
        /// Success needs all three: the default PackResult, CommResults.Ok and an ack code of zero.
        /// A null pack throws rather than returning false.
        /// </summary>
        public static bool IsCompleteOK(PackageBase pack)
        {
            return pack.PackResult == default(PackageResults)
                && pack.CommResult == CommResults.Ok
                && pack.AckCode == 0;
        }

        /// <summary>
        /// 将字节数组转为整数，低位在前
        /// </summary>
        public static void ParseData(byte[] data, out int intData)
        {
            // Little-endian accumulation: for {0x34, 0x12}, 0x34 + (0x12 << 8) = 0x1234 = 4660. An
            // empty array leaves the result at 0.
            intData = 0;
            int shift = 0;
            for (int i = 0; i < data.Length; i++)
            {
                intData = intData + (data[i] << shift);
                shift += 8;
            }
        }

        /// <summary>
        /// 计算两个时间的差值
        /// </summary>
        public static string DateDiff(DateTime DateTime1, DateTime DateTime2)
        {
            // Stays null, and null is returned, only if the calculation below throws.
            string dateDiff = null;
            try
            {
                TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
                TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
                // Duration() makes the argument order irrelevant. 10:00:05 against 10:00:00 gives
                // "0天0小时0分钟5秒0毫秒" either way; days are not capped, while hours run 0–23.
                TimeSpan ts = ts1.Subtract(ts2).Duration();
                dateDiff = ts.Days.ToString() + "天"
                    + ts.Hours.ToString() + "小时"
                    + ts.Minutes.ToString() + "分钟"
                    + ts.Seconds.ToString() + "秒"
                    + ts.Milliseconds.ToString() + "毫秒";
            }
            catch
            {
            }
            return dateDiff;
        }

        /// <summary>
        /// 将整数按低位在前拆分为指定长度的字节数组
        /// </summary>
        public static void PatchDataWithoutUnLockCodes(out byte[] bytes, int length, int data)
        {
            // Inverse of ParseData: length 3 and data 0x123456 give {0x56, 0x34, 0x12}. Each cast
            // keeps only the low 8 bits of the shifted value. Length 0 yields an empty array.
            bytes = new byte[length];
            int shift = 0;
            for (int i = 0; i < length; i++)
            {
                bytes[i] = (byte)(data >> shift);
                shift += 8;
            }
        }

        /// <summary>
        /// 解析扫描板双锁码代码是否在规定的范围之内
        /// 三个字节0x53 53 53转为10进制后的110643（表示数是0x53 5353） 
        /// 其实是数据低位在前 高位在后与字节顺序是相反的
        /// 两个字节 0x53 53 转为10进制后的83
        /// </summary>
        /// <returns></returns>
        public static bool ParseScannerDoubleLock(byte[] data, out int intData)
        {
            // Returns true for every input; intData is just ParseData's little-endian value.
            ParseData(data, out intData);
            return true;
        }

        public static bool IsInnerTest()
        {
            try
            {
                // Defaults to false when the IsInnerTest key is absent, when its value does not
                // parse as a bool (bool.TryParse ignores case), or when reading configuration
                // throws.
                bool flag = false;
                if (System.Configuration.ConfigurationManager.AppSettings.AllKeys.Contains("IsInnerTest") &&
                    bool.TryParse(System.Configuration.ConfigurationManager.AppSettings["IsInnerTest"].ToString(), out var override_flag))
                {
                    flag = override_flag;
                }
                return flag;
            }
            catch
            {
                return false;
            }
        }
 
        /// <summary>
        /// 覆盖固件NCP固件文件路径
        /// </summary>
        public static string NCPFilePath { get; set; }
        #region 启动进程
        /// <summary>
        /// Does nothing when exeFile does not exist.
        /// </summary>
        public static void StartProcess(string exeFile, string arguments, bool needExited = true)
        {
            if (File.Exists(exeFile))
            {
                // The working directory is set to the executable's own folder so that relative
                // paths used by the child resolve there. Verb requests the "runas" action.
                Process process = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        WorkingDirectory = new FileInfo(exeFile).Directory.FullName,
                        FileName = exeFile,
                        Arguments = arguments,
                        Verb = "runas" //管理员权限运行
                    }
                };
                process.Start();
                // Polls once a second with no timeout, blocking the calling thread until the child
                // exits.
                if (needExited)
                {
                    while (!process.HasExited)
                    {
                        Thread.Sleep(1000);
                    }
                }
                // Disposing only releases the Process handle. When needExited is false, the child
                // keeps running.
                process.Dispose();
            }
        }
        #endregion
        #region 检验是否有效的Server
        public static bool DetectServerIsValid(ILCTServerBaseProxy serverProxy, string commPortName)
        {
            // Checked before the lock, because locking on a member of a null proxy would throw.
            if (serverProxy == null)
            {
                return false;    
            }

            //20210613 增加lock，解决待机侦测修改后换回然后播放视频，发送拷贝命令会出现空值
            lock (serverProxy.EquimentObject)
            {
                // Short-circuit order matters here: ContainsKey runs before the indexer so an
                // unknown port returns false instead of throwing KeyNotFoundException.
                return serverProxy.IsRegisted
                    && serverProxy.EquipmentTable != null
                    && serverProxy.EquipmentTable.Count > 0
                    //判断当前的连接端口下的扫描板个数是否大于0 当前此方法还会被在设备配置界面中调用,那个地方需要侦测当扫描板只为0的情况
                    && serverProxy.EquipmentTable.ContainsKey(commPortName)
                    && serverProxy.EquipmentTable[commPortName].EquipTypeCount > 0;
            }         
        }
        #endregion
        #region 异步模板命令
        /// <summary>
        /// Argument layout for SyncQueue: args[0] is the command function list, args[1] the
        /// completion function mapping ResultData to the returned object[], and args[2] the
        /// parameters. For other types: args[0] is the functions, args[1] the messages (the first
        /// is the form's initial text), args[2] the completion function, args[3] the parameters,
        /// args[4] the owner Form and args[5] whether to show Cancel.
        /// </summary>
        public static object[] AsyncCommandTemplateMethod(object[] args, AsyncCommandType asyncCommandType)
        {
            object[] objArgs = null;
            if (asyncCommandType == AsyncCommandType.SyncQueue)
            {
                // A fresh event per call. The completion callback sets it after storing objArgs,
                // so objArgs is populated when WaitOne returns.
                AutoResetEvent asyncQueueEvent = new AutoResetEvent(false);
                CommonAsyncCommand asyncCmd = new CommonAsyncCommand(
                    args[0] as List<Func<object[], ResultData>>,
                    (resultData) =>
                    {
                        objArgs = (args[1] as Func<ResultData, object[]>).Invoke(resultData);
                        asyncQueueEvent.Set();
                    },
                    args[2] as object[]);
                asyncCmd.Execute();

                // No timeout: the caller stays blocked until the command's completion callback
                // runs.
                asyncQueueEvent.WaitOne();
            }
            else
            {
                // ResetProcessFormText is passed in so that progress messages from the command can
                // update the modal form's text while it runs.
                UIAsyncCommand asyncCmd = new UIAsyncCommand(
                    args[0] as List<Func<object[], ResultData>>,
                    args[1] as List<string>,
                    (resultData) =>
                    {
                        objArgs = (args[2] as Func<ResultData, object[]>).Invoke(resultData);
                        ProcessHelper.CloseProcessForm();
                    },
                    null,
                    null,
                    args[3] as object[],
                    ProcessHelper.ResetProcessFormText);
                // Execution starts before the form is shown, because ShowDialog blocks this thread
                // until the completion callback closes the form through CloseProcessForm. objArgs
                // is returned after that.
                asyncCmd.Execute();
                //显示等待窗体
                ProcessHelper.ShowProcessForm(args[4] as Form, (args[1] as List<string>)[0], (bool)args[5]);
            }
            return objArgs;
        }
        #endregion

        #region 获取操作系统的相关信息(Win7 64位/Win10 64位)

        /// <summary>
        /// 获取Win操作系统的名称
        /// Win7  32位/Win7  64位
        /// Win10 32位/Win10 64位
        /// </summary>
        public static string WinProductName
        {
            get
            {
                // Falls back to "未知" when the key or value is missing or the registry read fails.
                if(TryGetRegistryKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", out dynamic value))
                {
                    return (string)value;
                }
                return "未知";
            }
        }

        /// <summary>
        /// 获取当前的Windows操作系统的小版本号，用于区分Windows10是20H2还是21H1
        /// 若是采用X64、X32 表示的Windows7的版本，否则就是Win10的小版本，若通过读注册表的方式读取失败，则默认低版本
        /// 
        /// Win10 1809 			    17763
        /// Win10 Version 1903 		18362
        /// Win10 Version 1909 		18363
        /// Win10 Version 2004 		19041
        /// Win10 Version 20H2 		19042
        /// Win10 Version 21H1      19043 及以上
        /// </summary>
        public static uint WinMinorVersion
        {
            get
            {
                // Prefers CurrentMinorVersionNumber. Without it, the code falls back to the part
                // after the dot in the CurrentVersion string.
                if (TryGetRegistryKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMinorVersionNumber", out dynamic value))
                {
                    return (uint)value;
                }
                else
                {
                    if (!TryGetRegistryKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentVersion", out dynamic val))
                    {
                        return 0;
                    }

                    // For example, "6.1" splits into {"6", "1"} and returns 1. A value with other
                    // than exactly two dot-separated parts, or a non-numeric second part, returns
                    // 0.
                    string[] ws = ((string)val).Split('.');
                    if(ws.Length != 2)
                    {
                        return 0;
                    }
                    if(!uint.TryParse(ws[1], out uint result))
                    {
                        return 0;
                    }
                    return result;
                }
            }
        }
        /// <summary>
        /// 判断当前操作系统是否服务端
        /// 1: 表示服务端
        /// 0: 表示客户端
        /// </summary>
        public static uint IsServer
        {
            get
            {
                // Any InstallationType other than "Client", such as "Server", yields 1. A missing
                // value yields 0.
                if (TryGetRegistryKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "InstallationType", out dynamic value))
                {
                    if (!value.Equals("Client"))
                        return 1;
                    return 0;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 尝试从注册表中读取键的信息
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="key">获取相应的Key</param>
        /// <param name="value">获取的Key所对应的值</param>
        /// <returns></returns>
        private static bool TryGetRegistryKey(string path, string key, out dynamic value)
        {
            // Reads from HKEY_LOCAL_MACHINE. Returns false, with value left null, when the subkey
            // or the value is missing or the read throws. On success, value holds the raw registry
            // object.
            value = null;
            try
            {
                using(var rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path))
                {
                    if (rk == null)
                        return false;
                    value = rk.GetValue(key);
                    return value != null;
                }
            }
            catch
            {
                return false;
            }
        }

        #endregion  

        #region 异步模板命令
        /// <summary>
        /// win7 需要处理ui阻塞
        /// </summary>
        public static object[] AsyncCommandTemplateMethod1(object[] args, AsyncCommandType asyncCommandType)
        {
            // Same argument layout and flow as AsyncCommandTemplateMethod. The only difference is
            // that the form is shown through ShowProcessForm1, which makes it TopMost.
            object[] objArgs = null;
            if (asyncCommandType == AsyncCommandType.SyncQueue)
            {
                AutoResetEvent asyncQueueEvent = new AutoResetEvent(false);
                CommonAsyncCommand asyncCmd = new CommonAsyncCommand(
                    args[0] as List<Func<object[], ResultData>>,
                    (resultData) =>
                    {
                        objArgs = (args[1] as Func<ResultData, object[]>).Invoke(resultData);
                        asyncQueueEvent.Set();
                    },
                    args[2] as object[]);
                asyncCmd.Execute();

                asyncQueueEvent.WaitOne();
            }
            else
            {
                UIAsyncCommand asyncCmd = new UIAsyncCommand(
                    args[0] as List<Func<object[], ResultData>>,
                    args[1] as List<string>,
                    (resultData) =>
                    {
                        objArgs = (args[2] as Func<ResultData, object[]>).Invoke(resultData);
                        ProcessHelper.CloseProcessForm();
                    },
                     null,
                     null,
                     args[3] as object[],
                     ProcessHelper.ResetProcessFormText);
                // The command starts first; the modal form then blocks this thread until the
                // completion callback closes it.
                asyncCmd.Execute();
                //显示等待窗体
                ProcessHelper.ShowProcessForm1(args[4] as Form, (args[1] as List<string>)[0], (bool)args[5]);
            }
            return objArgs;
        }
        #endregion

        #region 获取物理地址的MD5
        /// <summary>
        /// Produces lowercase hex, two characters per hash byte, so a 16-byte MD5 becomes 32
        /// characters, and a byte 0x0A becomes "0a". Any exception, for example a null input, is
        /// logged and yields null.
        /// </summary>
        public static string GetMD5Hash(byte[] bytedata)
        {
            try
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] hashBytes = md5.ComputeHash(bytedata);
                md5.Dispose();
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    builder.Append(hashBytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
            catch (Exception e)
            {
                SystemLogCtrl.Error(e.Message);
                return null;
            }
        }
        #endregion

        #region 获取低灰系数
        /// <summary>
        /// Reads one byte at ScannerLowGrayXbitCloseAddr. Values 0 to 6 pass through, so a reply of
        /// {4} returns 4. A missing or empty reply, or a value above 6 such as {9}, falls back to
        /// 2.
        /// </summary>
        public static byte GetLowGreySlopeValue(ILCTServerBaseProxy _proxy, string commPort, int senderIndex, int portIndex, int scanBdIndex)
        {
            var replyData = CommonReceiveCommand(_proxy, commPort, DeviceTypes.Scanner, 
                new ScanBoardPosition() { SenderIndex = senderIndex, PortIndex = portIndex, ScanBdIndex = scanBdIndex }, (int)AddressMapping.ScannerLowGrayXbitCloseAddr, 
                "GetScannerSoftSpace", 1);

            if (replyData == null || replyData.Length == 0)
            {
                return 2;
            }
            else
            {
                if (replyData[0] <= 6)
                {
                    return replyData[0];
                }
                else
                {
                    return 2;
                }
            }
        }
        #endregion

        #region 获取校正参数
        /// <summary>
        /// Reads ScannerSoftSpaceOccupancy bytes from ScannerSoftSpace. A missing or empty reply is
        /// logged and returns a default-constructed GammaLowParams. Otherwise the reply bytes are
        /// passed to the object's ToArray method before it is returned.
        /// </summary>
        public static GammaLowParams GetLowParamsValue(ILCTServerBaseProxy _proxy, string commPort, int senderIndex, int portIndex, int scanBdIndex)
        {
            GammaLowParams _LowParamsValue = new GammaLowParams();
            var replyData = CommonReceiveCommand(_proxy, commPort, DeviceTypes.Scanner,
                new ScanBoardPosition() { SenderIndex = senderIndex, PortIndex = portIndex, ScanBdIndex = scanBdIndex }, (int)AddressMapping.ScannerSoftSpace,
                "GetLowParamsValue", AddressMapping.ScannerSoftSpaceOccupancy);

            if (replyData == null || replyData.Length == 0)
            {
                SystemLogCtrl.Error("GetLowParamsValue Error");
                return _LowParamsValue;
            }
            else
            {
                _LowParamsValue.ToArray(replyData);
                return _LowParamsValue;
            }
        }
        /// <summary>
        /// Synchronous wrapper around the proxy's callback-based read. It builds the request, sends
        /// it, and waits on a per-call event set by the reply callback or by a failed send. A null
        /// result means no reply arrived in time or the send failed; callers treat null or empty as
        /// failure.
        /// </summary>
        private static byte[] CommonReceiveCommand(
            ILCTServerBaseProxy serverProxy,
           string commPort,
           DeviceTypes deviceTypes,
           ScanBoardPosition scanBoardPosition,
           int addr,
           string strTag,
           int replyDataLen)
        {
            AutoResetEvent locker = new AutoResetEvent(false);

            // Splits the 32-bit address into 16-bit halves: 0x00120034 gives hi 0x0012 and lo
            // 0x0034.
            ushort hi = (ushort)((addr >> 16));
            ushort lo = (ushort)(addr & 0xFFFF);

            byte[] data = null;
            // Sender and port indices are narrowed to byte and the scan-board index to ushort, so
            // larger values lose their high bits.
            var request = new PackageRequestReadData(
                commPort,
                254,
                (byte)scanBoardPosition.SenderIndex,
                (byte)deviceTypes,
                (byte)scanBoardPosition.PortIndex,
                (ushort)scanBoardPosition.ScanBdIndex,
                hi,
                lo,
                0,
                SENDER_SIMPLYCOMMAND_TIMEOUT,
                strTag,
                replyDataLen,
                null,
                (reqt, readResult) =>
                {
                    data = (readResult.Request as PackageRequestReadData).Data;
                    locker.Set();
                });
            // If the send is rejected, the event is set at once so the wait below returns
            // immediately with data still null.
            if (!serverProxy.SendRequestReadData(request))
            {
                locker.Set();
            }

            // Returns after the timeout even when no reply came, leaving data null.
            locker.WaitOne(SENDER_SIMPLYCOMMAND_TIMEOUT, false);

            return data;
        }
        #endregion

    }
    /// <summary>
    /// Plain holder for the three indices that CommonReceiveCommand narrows into a read request.
    /// </summary>
    class ScanBoardPosition
    {
        public int SenderIndex { get; set; }
        public int PortIndex { get; set; }
        public int ScanBdIndex { get; set; }
    }
}
