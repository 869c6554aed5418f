/*
 * Wraps a native h5sdk repeating group behind IGroup. Every record it hands out shares the message
 * object given at construction. That message also supplies the error text, business ID and
 * function ID when a bulk add fails.
 */
using System;
using Alnonex.H5.SDK;
using h5sdkCSharp;
using RecordAdapters;

namespace GroupAdapters
{
	class GroupAdapter : IGroup
	{
		/// <summary>
		/// h5sdk组
		/// </summary>
		CH5IGroup fgroup = null;
		HsCommMessage msg = null;
		internal GroupAdapter(CH5IGroup pGrp, HsCommMessage objMsg)
		{
			this.fgroup = pGrp;
			this.msg = objMsg;
		}

		#region IGroup 成员
		public void Dispose()
		{
			fgroup.Dispose();
		}

		/// <summary>
		/// 重复组内记录个数
		/// </summary>
		public int RecordCount
		{
			get { return fgroup.GetRecordCount(); }
		}

		[Obsolete("建议使用RecordCount属性获得重复组内记录个数")]
		public int GetRecordCount()
		{
			return fgroup.GetRecordCount();
		}

		public IRecord GetRecord(int iIndex)
		{
			// A null native record is passed through as null rather than wrapped, so callers must
			// check the result.
			CH5IRecord pRecord = fgroup.GetRecord(iIndex);
			if (pRecord != null)
				return new RecordAdapter(pRecord, msg);
			return null;
		}

		public IRecord AddRecord()
		{
			CH5IRecord pRecord = fgroup.AddRecord();
			if (pRecord != null)
				return new RecordAdapter(pRecord, msg);
			return null;
		}

		public void AddRecords(int count)
		{
			// The native call returns 0 on success. Any other code throws, carrying the message's
			// last error info and IDs.
			int iRes = fgroup.AddRecords(count);
			if (iRes != 0)
				throw new H5MessageException(iRes, msg.GetLastErrInfo(), msg.BizID, msg.FunctionID, 0u);
		}

		#endregion
	}
}
