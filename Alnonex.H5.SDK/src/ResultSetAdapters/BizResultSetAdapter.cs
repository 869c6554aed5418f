/*
 * Wraps a native CH5IBizResultSet as IBizResultSet. It turns the native int flags into bools, and
 * wraps each returned item in a new HsCommTagItemAdapter, or returns null when there is none. Rows
 * are moved through with Next and checked with IsEOF, and GetItem reads by index. The tags can be
 * walked with BeginTour followed by repeated GetPureTag calls.
 */
namespace ResultSetAdapters
{
    class BizResultSetAdapter:Alnonex.H5.SDK.IBizResultSet
    {
        #region 成员变量
        private h5sdkCSharp.CH5IBizResultSet mgrBizResultSet;
        #endregion

        #region 构造函数
        /// <summary>
        /// 使用C＋＋的结果集 IH5BizResultSet 初始化一个Alnonex.H5.SDK.IBizResultSet实例
        /// </summary>
        /// <param name="o">C＋＋的结果集</param>
        internal BizResultSetAdapter(h5sdkCSharp.CH5IBizResultSet o)
        {
            // The native result set is stored as given, with no null check; every member then
            // calls it directly.
            mgrBizResultSet = o;
        }
        #endregion
        #region 属性定义
        /// <summary>
        /// 判断结果集是否为空
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // IsEmpty, IsEOF and Next count only exactly 1 as true, while IsExist counts any
                // nonzero value as true. A native return of 2, for example, reads as false here
                // but as true from IsExist.
                return mgrBizResultSet.IsEmpty() == 1;
            }
        }

        /// <summary>
        /// 判断行遍历游标是否位于ResultSet的末尾 
        /// </summary>
        public bool IsEOF
        {
            get
            {
                return mgrBizResultSet.IsEOF() == 1;
            }
        }

        /// <summary>
        /// 获取结果集中的行数
        /// </summary>
        public int Lines
        {
            get
            {
                // The row count comes straight from native code and is not cached.
                return mgrBizResultSet.GetLines();
            }
        }
        #endregion

        /// <summary>
        /// 获取指定行列数据
        /// </summary>
        /// <param name="lIndex">索引</param>
        /// <returns></returns>
        public Alnonex.H5.SDK.IHsCommTagItem GetItem(int lIndex)
        {
            h5sdkCSharp.CH5IHsCommTagItem tag = mgrBizResultSet.GetItem(lIndex);

            if (tag != null)
            {
                return new H5TagItems.HsCommTagItemAdapter(tag);
            }
            return null;
        }

        /// <summary>
        /// 指向下一行 
        /// </summary>
        /// <returns></returns>
        public bool Next()
        {
            return mgrBizResultSet.Next() == 1;
        }

        /// <summary>
        /// 判断指定Tag的字段是否存在于结果集中
        /// </summary>
        /// <param name="lTag">字段Tag</param>
        /// <returns></returns>
        public bool IsExist(int lTag)
        {
            return !(mgrBizResultSet.IsExist(lTag) == 0);
        }

        /// <summary>
        /// 开始遍历结果集
        /// </summary>
        /// <returns></returns>
        public void BeginTour()
        {
            mgrBizResultSet.BeginTour();
        }

        /// <summary>
        /// 获取标签本身数据
        /// </summary>
        /// <param name="puwTag"></param>
        /// <returns></returns>
        public unsafe Alnonex.H5.SDK.IHsCommTagItem GetPureTag(out ushort puwTag)
        {
            // Uses unsafe code so that native code can write the tag into a local. When no item
            // comes back, puwTag stays 0 and the method returns null.
            puwTag = 0;
            ushort myTag = 0;
            h5sdkCSharp.CH5IHsCommTagItem tag = mgrBizResultSet.GetPureTag(&myTag);
            if (tag != null)
            {
                puwTag = myTag;
                return new H5TagItems.HsCommTagItemAdapter(tag);
            }

            return null;
        }
    }
}
