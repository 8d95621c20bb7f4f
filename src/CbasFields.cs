namespace Privotec.Cbas
{
    /// <summary>
    /// Shared slots that hold one record at a time: ConvertToStatic overwrites them and Get_Data
    /// reads them under the PrivotecCbas lock. Columns follow UUID order, not the numbers
    /// themselves, so the gap at 13 adds no empty column and Mark at 9999 is always last. Changing
    /// a UUID moves that column in every sent line.
    /// </summary>
    public static class CbasFields
    {
        // 序号，数值递增
        public static CbasField Op_No { get; } = new CbasField(1);
        // 操作时间
        public static CbasField Op_Time { get; } = new CbasField(2);
        // 行为名
        public static CbasField Action_Name { get; } = new CbasField(3);
        // 按键信息
        public static CbasField Key_Input { get; } = new CbasField(4);
        // 鼠标操作
        public static CbasField Mouse_Input { get; } = new CbasField(5);
        // 主题类型
        public static CbasField Theme_Type { get; } = new CbasField(6);
        // 是否是代码触发
        public static CbasField Is_Delegate { get; } = new CbasField(7);
        // 用户Id
        public static CbasField User_ID { get; } = new CbasField(8);
        // 系统返回来的QsId
        public static CbasField Qs_ID { get; } = new CbasField(9);

        // 系统版本信息
        public static CbasField OS_Version { get; } = new CbasField(10);

        // 软件版本信息
        public static CbasField Software_Version { get; } = new CbasField(11);

        // act代表行为埋点，sta代表状态埋点
        public static CbasField Burying_Type { get; } = new CbasField(12);

        // 特定用户自定义数据可以填在这几行
        /// <summary>
        /// 填入股票代码
        /// </summary>
        public static CbasField Security_Code = new CbasField(14);
        /// <summary>
        /// 填入股票市场
        /// </summary>
        public static CbasField Security_Market = new CbasField(15);
        /// <summary>
        /// 第一个额外字段
        /// </summary>
        public static CbasField Extra_01 { get; } = new CbasField(16);
        /// <summary>
        /// 第二个额外字段
        /// </summary>
        public static CbasField Extra_02 { get; } = new CbasField(17);
        /// <summary>
        /// 第三个额外字段
        /// </summary>
        public static CbasField Extra_03 { get; } = new CbasField(18);

        /// <summary>
        /// 额外的扩展填充字段
        /// </summary>
        public static CbasField Extra_Fields { get; } = new CbasField(19);

        // 是否是Hevo自定义埋点数据
        public static CbasField Mark { get; } = new CbasField(9999);
    }
}
