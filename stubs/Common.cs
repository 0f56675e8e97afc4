// 替身：外部库 Nova.LCT.GigabitSystem.Common 中 src/ 用到的类型
namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>
    /// 系统类型(src/ 只用到类型本身)
    /// </summary>
    public enum SystemType
    {
    }

    /// <summary>
    /// 扫描板功能列表(src/ 只用到类型本身)
    /// </summary>
    public enum ScannerFunctionListEnum
    {
    }

    /// <summary>
    /// 设备表中一个通讯口下的设备信息
    /// </summary>
    public class EquipmentInfo
    {
        /// <summary>
        /// 该通讯口下的扫描板个数
        /// </summary>
        public int EquipTypeCount { get; set; }
    }
}
