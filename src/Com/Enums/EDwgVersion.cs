/*
 * Lists drawing-file version codes as an enum with no explicit values, so each member's number is
 * its position counting from 0.
 */
namespace Com.Enums
{
    /// <summary>
    /// CAD图形文件版本
    /// </summary>
    public enum EDwgVersion
    {
        MC0To0,
        AC1_2,
        AC1_40,
        AC1_50,
        AC2_20,
        AC2_10,
        AC2_21,
        AC2_22,
        AC1001,
        AC1002,
        AC1003,
        AC1004,
        AC1005,
        AC1006,
        AC1007,
        AC1008,
        AC1009,
        AC1010,
        AC1011,
        AC1012,
        AC1013,
        AC1014,
        AC1500,
        AC1015,
        AC1800a,
        AC1800,
        AC2100a,
        AC1021,
        AC2400a,
        AC1024,
        AC2700a,
        AC1027,
        /// <summary>
        /// Unknown and Max sit after every version code.
        /// </summary>
        Unknown,
        Max
    }
}
