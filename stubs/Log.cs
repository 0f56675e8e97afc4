// 替身：外部日志库 Nova.LCT.GigabitSystem.Log 中 src/ 用到的部分
using System;

namespace Nova.LCT.GigabitSystem.Log
{
    public static class SystemLogCtrl
    {
        /// <summary>
        /// 带时间写错误日志(写到标准错误)
        /// </summary>
        public static void Error(string msg)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [Error] " + msg);
        }
    }
}
