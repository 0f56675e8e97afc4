// 替身：外部库 LCT.Global 中 src/ 用到的低灰校正参数
using System;

namespace LCT.Global
{
    public class Global
    {
        /// <summary>
        /// 低灰校正参数，读自扫描板的软件空间
        /// </summary>
        public class GammaLowParams
        {
            /// <summary>
            /// 参数字节，未读取时为 null
            /// </summary>
            public byte[] Params { get; private set; }

            /// <summary>
            /// 由软件空间读出的字节填充参数
            /// </summary>
            public void ToArray(byte[] data)
            {
                Params = new byte[data.Length];
                Array.Copy(data, Params, data.Length);
            }
        }
    }
}
