/*
 * Groups three kinds of records under one container: StrategyMallInfo holds one list each of
 * StrategyMallParam, StrategyMallCommon and StrategyMallNoteBook items. The two item classes
 * defined here keep only string values, and every property just reads or writes its private field.
 * No list is created here, so a new StrategyMallInfo has all three lists null until a caller
 * assigns them, and code that adds to or enumerates them must check for that first.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
	public class StrategyMallInfo
	{
		private List<StrategyMallParam> _sm_params_list;

		private List<StrategyMallCommon> _sm_common_list;

		private List<StrategyMallNoteBook> _sm_notebook_list;

		/// <summary>
		/// The setter stores the caller's list reference itself, so later changes made through that
		/// list show up here too.
		/// </summary>
		public List<StrategyMallParam> sm_params_list
		{
			get
			{
				return this._sm_params_list;
			}
			set
			{
				this._sm_params_list = value;
			}
		}

		public List<StrategyMallCommon> sm_common_list
		{
			get
			{
				return this._sm_common_list;
			}
			set
			{
				this._sm_common_list = value;
			}
		}

		public List<StrategyMallNoteBook> sm_notebook_list
		{
			get
			{
				return this._sm_notebook_list;
			}
			set
			{
				this._sm_notebook_list = value;
			}
		}
	}
	public class StrategyMallParam
	{
		private string _create_time;

		private string _stock;

		private string _stock_name;

		public string create_time
		{
			get
			{
				return this._create_time;
			}
			set
			{
				this._create_time = value;
			}
		}

		public string stock
		{
			get
			{
				return this._stock;
			}
			set
			{
				this._stock = value;
			}
		}

		public string stock_name
		{
			get
			{
				return this._stock_name;
			}
			set
			{
				this._stock_name = value;
			}
		}
	}
	public class StrategyMallCommon
	{
		/// <summary>
		/// create_time is a string here and on StrategyMallParam, so no date parsing or validation
		/// happens on either.
		/// </summary>
		private string _create_time;

		private string _net_size;

		private string _bottom_size;

		private string _net_num;

		private string _retain;

		public string create_time
		{
			get
			{
				return this._create_time;
			}
			set
			{
				this._create_time = value;
			}
		}

		public string net_size
		{
			get
			{
				return this._net_size;
			}
			set
			{
				this._net_size = value;
			}
		}

		public string bottom_size
		{
			get
			{
				return this._bottom_size;
			}
			set
			{
				this._bottom_size = value;
			}
		}

		public string net_num
		{
			get
			{
				return this._net_num;
			}
			set
			{
				this._net_num = value;
			}
		}

		public string retain
		{
			get
			{
				return this._retain;
			}
			set
			{
				this._retain = value;
			}
		}
	}
}
