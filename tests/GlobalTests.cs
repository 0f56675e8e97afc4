using System;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.IO.Port;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using Nova.Message.Common;
using Xunit;

namespace QuateRel.Tests
{
    public class GlobalTests
    {
        // 已注册、有 COM1 通讯口(一张扫描板)的服务替身
        static LCTServerStandIn NewServer()
        {
            // No registers are set here, so each read test must call SetRegisters on the card it
            // reads to get any reply.
            var server = new LCTServerStandIn() { IsRegisted = true };
            server.EquipmentTable["COM1"] = new EquipmentInfo() { EquipTypeCount = 1 };
            return server;
        }

        [Fact]
        public void ServerChecks_NeedRegisteredServerWithCardsUnderThePort()
        {
            var server = new LCTServerStandIn();
            // VerifyLCTServer is expected false for null and for an empty equipment table, and
            // true once a port exists even while unregistered.
            Assert.False(Global.VerifyLCTServer(null));
            Assert.False(Global.VerifyLCTServer(server));
            server.EquipmentTable["COM1"] = new EquipmentInfo() { EquipTypeCount = 1 };
            Assert.True(Global.VerifyLCTServer(server));
            // DetectServerIsValid also needs IsRegisted and the named port, so COM2 fails below.
            Assert.False(Global.DetectServerIsValid(server, "COM1"));
            server.IsRegisted = true;
            Assert.True(Global.DetectServerIsValid(server, "COM1"));
            Assert.False(Global.DetectServerIsValid(server, "COM2"));
        }

        [Fact]
        public void DetectServerIsValid_NoCardsUnderThePort_IsFalse()
        {
            var server = NewServer();
            // The port is present but has zero cards, which must still count as invalid.
            server.EquipmentTable["COM2"] = new EquipmentInfo() { EquipTypeCount = 0 };
            Assert.False(Global.DetectServerIsValid(server, "COM2"));
        }

        [Fact]
        public void IsCompleteOK_NeedsOkCommResultAndZeroAckCode()
        {
            // AckCode defaults to 0, so only CommResult differs from the default here; a nonzero
            // AckCode of 1 fails.
            Assert.True(Global.IsCompleteOK(new PackageBase() { CommResult = CommResults.Ok }));
            Assert.False(Global.IsCompleteOK(new PackageBase() { CommResult = CommResults.Ok, AckCode = 1 }));
        }

        [Fact]
        public void Conversions_AreLowByteFirst()
        {
            // 0x34 + (0x12 << 8) = 0x1234, the low byte first.
            Global.ParseData(new byte[] { 0x34, 0x12 }, out int value);
            Assert.Equal(0x1234, value);
            // The length 3 pads the two value bytes with a trailing zero.
            Global.PatchDataWithoutUnLockCodes(out byte[] bytes, 3, 0x1234);
            Assert.Equal(new byte[] { 0x34, 0x12, 0x00 }, bytes);
            // Three 0x53 bytes combine to 0x535353.
            Assert.True(Global.ParseScannerDoubleLock(new byte[] { 0x53, 0x53, 0x53 }, out int lockCode));
            Assert.Equal(0x535353, lockCode);
        }

        [Fact]
        public void ParseData_EmptyArray_IsZero()
        {
            // An empty input gives 0 rather than throwing.
            Global.ParseData(new byte[0], out int value);
            Assert.Equal(0, value);
        }

        [Fact]
        public void DateDiff_TellsTheSpanInEitherOrder()
        {
            var start = new DateTime(2026, 1, 1);
            // The TimeSpan is 1 day, 2 hours, 3 minutes, 4 seconds and 5 milliseconds, and each
            // unit appears in the expected text.
            var end = start.Add(new TimeSpan(1, 2, 3, 4, 5));
            Assert.Equal("1天2小时3分钟4秒5毫秒", Global.DateDiff(end, start));
            // Swapped arguments give the same text, so the span is taken without sign.
            Assert.Equal("1天2小时3分钟4秒5毫秒", Global.DateDiff(start, end));
        }

        [Fact]
        public void IsInnerTest_ReadsTheAppSetting()
        {
            // Passes only when the test process's application settings make this true.
            Assert.True(Global.IsInnerTest());
        }

        [Fact]
        public void StartProcess_WaitsForTheProgram()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string script = Path.Combine(dir, "trace.sh");
            // The script sleeps 1 second and then writes its first argument to trace.txt in its
            // working directory. The assertion therefore expects StartProcess to wait for exit and
            // to run the script in the script's folder.
            File.WriteAllText(script, "#!/bin/sh\nsleep 1\necho \"$1\" > trace.txt\n");
            // Needs a Unix-like system with sh and chmod, and waits so the script is executable
            // before it is started.
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            try
            {
                Global.StartProcess(script, "done");
                Assert.Equal("done", File.ReadAllText(Path.Combine(dir, "trace.txt")).Trim());
            }
            finally
            {
                // Removes the temporary folder recursively whether or not the assertion passed.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void WindowsFacts_AreReadFromTheRegistry()
        {
            const string path = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            // Writes under HKEY_LOCAL_MACHINE, which needs rights to create keys there.
            using (var key = Registry.LocalMachine.CreateSubKey(path))
            {
                key.SetValue("ProductName", "Windows 10 Pro");
                key.SetValue("CurrentMinorVersionNumber", 19043, RegistryValueKind.DWord);
                key.SetValue("InstallationType", "Server");
                try
                {
                    Assert.Equal("Windows 10 Pro", Global.WinProductName);
                    Assert.Equal(19043u, Global.WinMinorVersion);
                    // The InstallationType value "Server" is expected to give 1.
                    Assert.Equal(1u, Global.IsServer);
                }
                finally
                {
                    // The three values are deleted after the assertions, pass or fail.
                    key.DeleteValue("ProductName");
                    key.DeleteValue("CurrentMinorVersionNumber");
                    key.DeleteValue("InstallationType");
                }
            }
        }

        [Fact]
        public void GetMD5Hash_IsLowercaseHex()
        {
            // Expects 32 lowercase hex characters with no separators.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Global.GetMD5Hash(Encoding.ASCII.GetBytes("abc")));
        }

        [Fact]
        public void GetLowGreySlopeValue_ReadsTheCardRegister()
        {
            var server = NewServer();
            // The single byte 5 at the slope register is expected back as 5.
            server.SetRegisters("COM1", 0, 0, 0, (int)AddressMapping.ScannerLowGrayXbitCloseAddr, 5);
            Assert.Equal(5, Global.GetLowGreySlopeValue(server, "COM1", 0, 0, 0));
        }

        [Fact]
        public void GetLowGreySlopeValue_NoReplyOrOverSix_IsTwo()
        {
            var server = NewServer();
            // 7 is above 6, so the expected result is 2.
            server.SetRegisters("COM1", 0, 0, 0, (int)AddressMapping.ScannerLowGrayXbitCloseAddr, 7);
            Assert.Equal(2, Global.GetLowGreySlopeValue(server, "COM1", 0, 0, 0));
            Assert.Equal(2, Global.GetLowGreySlopeValue(server, "COM1", 0, 0, 1));
        }

        [Fact]
        public void GetLowParamsValue_ReadsTheSoftSpace()
        {
            var server = NewServer();
            byte[] softSpace = new byte[AddressMapping.ScannerSoftSpaceOccupancy];
            for (int i = 0; i < softSpace.Length; i++)
            {
                // Bytes 1 to 16 make any reordering or truncation visible in the comparison.
                softSpace[i] = (byte)(i + 1);
            }
            server.SetRegisters("COM1", 0, 0, 0, (int)AddressMapping.ScannerSoftSpace, softSpace);
            Assert.Equal(softSpace, Global.GetLowParamsValue(server, "COM1", 0, 0, 0).Params);
        }

        [Fact]
        public void GetLowParamsValue_NoReply_KeepsDefaults()
        {
            var server = NewServer();
            // An unregistered server refuses the request, so Params stays at its unread null.
            server.IsRegisted = false;
            Assert.Null(Global.GetLowParamsValue(server, "COM1", 0, 0, 0).Params);
        }

        [Fact]
        public void TimerResolution_CanBeRaisedAndRestored()
        {
            // Only checks that raising and restoring the resolution do not throw.
            Global.timeBeginPeriod(1);
            Global.timeEndPeriod(1);
        }
    }
}
