namespace DaoBase.DaoPipe
{
    /// <summary>
    /// 数据处理（数据入库）：处理选项与处理方法
    /// </summary>
    public abstract class DaoPipeDisposeBase
    {
        #region 处理选项
        /// <summary>
        /// 处理管点：由所连管线计算管点图块的旋转角度（默认处理）
        /// </summary>
        public bool IsDisposePipePoint = true;

        /// <summary>
        /// 处理管线：由管点表更新管线起止点的坐标和地面高程（默认处理）
        /// </summary>
        public bool IsDisposePipePline = true;

        /// <summary>
        /// 按所连管线数填写点特征（三通、四通、多通），只填点特征为空的管点
        /// </summary>
        public bool IsFillIFeatureOnPipeNum;

        /// <summary>
        /// 填写图名：由管点坐标得到所在1:500图幅的编号
        /// </summary>
        public bool IsFillInMapName;

        /// <summary>
        /// 填写图号（图上点号）：由UpdateMapNum完成，调用方在DataDisposal之后调用
        /// </summary>
        public bool IsFillInMapNum;

        /// <summary>
        /// 填写权属：权属为空的管线取起止点的权属，权属为空的管点取所连管线的权属
        /// </summary>
        public bool IsFillInBelong;
        #endregion

        #region 处理
        /// <summary>
        /// 按处理选项处理数据文件中的管点、管线
        /// </summary>
        public abstract void DataDisposal();

        /// <summary>
        /// 填写图上点号：同一图幅内同一类型的管点按点号顺序编为类型代码加序号
        /// </summary>
        public abstract void UpdateMapNum();
        #endregion
    }
}
