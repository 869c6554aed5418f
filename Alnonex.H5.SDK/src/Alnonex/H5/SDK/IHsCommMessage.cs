using System;

namespace Alnonex.H5.SDK
{
    /// <summary>
    /// 报文
    /// </summary>
    public interface IHsCommMessage : IDisposable
    {
        uint FunctionID { get; }

        uint ErrorNo { get; }

        string ErrorInfo { get; }

        IHsCommTagItem GetItem(int fieldTag);

        IGroup SetGroup(int groupTag);

        IGroup GetGroup(int groupTag);
    }

    /// <summary>
    /// 记录
    /// </summary>
    public interface IRecord
    {
        IHsCommTagItem GetItem(int tag);

        IGroup GetGroup(int tag);
    }

    /// <summary>
    /// 重复组
    /// </summary>
    public interface IGroup
    {
        int RecordCount { get; }

        IRecord GetRecord(int index);

        IRecord AddRecord();
    }

    /// <summary>
    /// 字段，按下标取值和赋值
    /// </summary>
    public interface IHsCommTagItem
    {
        uint GetInt32(int index);

        ulong GetInt64(int index);

        double GetDouble(int index);

        string GetString(int index);

        void SetInt8(byte value, int index = 0);

        void SetInt32(uint value, int index = 0);

        void SetString(string value, int index = 0);
    }

    /// <summary>
    /// 结果集
    /// </summary>
    public interface IBizResultSet
    {
    }

    /// <summary>
    /// 报文工厂
    /// </summary>
    public interface IHsComMessageFactory
    {
    }

    /// <summary>
    /// 批量应答
    /// </summary>
    public interface IAnsBatch
    {
    }
}
