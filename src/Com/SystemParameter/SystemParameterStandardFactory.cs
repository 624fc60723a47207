/*
 * Gives access to the block names whose symbols follow a pipe point's angle, read from the shared
 * SystemConfigure list.
 */
using System.Collections.Generic;
using Com.Configure;

namespace Com.SystemParameter
{
    /// <summary>
    /// 当前管线标准的系统参数
    /// </summary>
    public class SystemParameterStandardFactory
    {
        /// <summary>
        /// 返回需按管点角度旋转的图块名列表；每次返回同一个列表对象，调用方加入的图块名保留
        /// </summary>
        public List<string> GetBlockRotations()
        {
            return SystemConfigure.blockRotations;
        }
    }
}
