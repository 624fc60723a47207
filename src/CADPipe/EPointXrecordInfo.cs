namespace TortaFen.Function
{
    /// <summary>
    /// 管点扩展记录的信息项（管点信息字典的键）
    /// </summary>
    public enum EPointXrecordInfo
    {
    }
}
