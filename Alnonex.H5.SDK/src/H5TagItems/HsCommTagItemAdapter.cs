/*
 * Wraps a native tag item so SDK callers can read and write its elements through IHsCommTagItem.
 * Each member passes its call to the wrapped native item, with elements addressed by position. The
 * properties query the native item on every read and cache nothing. First and Next turn the native
 * integer results into booleans for stepping through entries. Dispose releases the native item,
 * after which no member should be called.
 */
using System;
using System.Text;
using h5sdkCSharp;

namespace H5TagItems
{
    class HsCommTagItemAdapter : Alnonex.H5.SDK.IHsCommTagItem, IDisposable
    {
        /// <summary>
        /// Owned by this wrapper; Dispose disposes it.
        /// </summary>
        CH5IHsCommTagItem commTagItem;
        internal HsCommTagItemAdapter(CH5IHsCommTagItem commItem)
        {
            this.commTagItem = commItem;
        }

        public void Dispose()
        {
            commTagItem.Dispose();
        }

        public int Count
        {
            get
            {
                return commTagItem.GetCount();
            }
        }

        public int Shift
        {
            get
            {
                return commTagItem.GetShift();
            }
        }

        public bool IsDouble
        {
            get
            {
                return commTagItem.IsDouble();
            }
        }

        public byte GetInt8(int index)
        {
            return commTagItem.GetInt8(index);
        }


        public UInt16 GetInt16(int index)
        {
            return commTagItem.GetInt16(index);
        }


        public UInt32 GetInt32(int index)
        {
            return commTagItem.GetInt32(index);
        }


        public UInt64 GetInt64(int index)
        {
            return commTagItem.GetInt64(index);
        }


        public double GetDouble(int index)
        {
            return commTagItem.GetDouble(index);
        }


        public string GetString(int index)
        {
            return commTagItem.GetString(index);
        }


        public int GetRawDataLen(int index)
        {
            return commTagItem.GetRawDataLen(index);
        }

        public byte[] GetRawData(int index)
        {
            return commTagItem.GetRawData(index);
        }


        /// <summary>
        /// Setters take the value first and the index second, while the getters take only the
        /// index.
        /// </summary>
        public void SetInt8(byte val, int index)
        {
            commTagItem.SetInt8(val, index);
        }


        public void SetInt16(UInt16 val, int index)
        {
            commTagItem.SetInt16(val, index);
        }


        public void SetInt32(UInt32 val, int index)
        {
            commTagItem.SetInt32(val, index);
        }


        public void SetInt64(UInt64 val, int index)
        {
            commTagItem.SetInt64(val, index);
        }


        public void SetDouble(double val, int index)
        {
            commTagItem.SetDouble(val, index);
        }


        public void SetString(string val, int index)
        {
            commTagItem.SetString(val, index);
        }


        public void SetRawData(byte[] data, int index)
        {
            // The whole array is written, with its Length passed as the size. A null array throws
            // NullReferenceException here before the native call.
            commTagItem.SetRawData(data, data.Length, index);
        }


        public bool First()
        {
            // Any nonzero native result counts as true, and only zero counts as false.
            return commTagItem.First() == 0 ? false : true;
        }


        public bool Next()
        {
            // Used after First to move on, with the same mapping: zero gives false.
            return commTagItem.Next() == 0 ? false : true;
        }


        public void SetIPV4(string val)
        {
            commTagItem.SetIPV4(val);
        }


        public void SetIPV6(string val)
        {
            commTagItem.SetIPV6(val);
        }


        public void SetMac(string val)
        {
            commTagItem.SetMac(val);
        }


        public string GetIPV4()
        {
            return commTagItem.GetIPV4();
        }


        public string GetIPV6()
        {
            return commTagItem.GetIPV6();
        }


        public string GetMac()
        {
            return commTagItem.GetMac();
        }


        /// <summary>
        /// Returns the same native count as the Count property.
        /// </summary>
        [Obsolete("建议使用Count属性获得数组内成员个数")]
        public int GetCount()
        {
            return commTagItem.GetCount();
        }

        /// <summary>
        /// Returns the same native value as the Shift property.
        /// </summary>
        [Obsolete("建议使用Shift属性获取在模板里定义的小数位数")]
        public int GetShift()
        {
            return commTagItem.GetShift();
        }

        /// <summary>
        /// Can be checked before a Get call on the same index.
        /// </summary>
        public bool IsExist(int nIndex)
        {
            return commTagItem.IsExist(nIndex);
        }

        public int GetValueType(int nIndex)
        {
            return commTagItem.GetValueType(nIndex);
        }
    }
}
