/*
 * Four plain data holders, each storing values in private fields and exposing them through get/set
 * properties with no checks, conversion or side effects. No type refers to another and none keeps
 * static or shared state, so objects can be filled and read in any order. The property names, not
 * the field names, form the public surface, so any code that matches keys to these objects by name
 * depends on their exact spellings. A value never assigned reads as its type's default: 0 for int
 * and decimal, null for string and false for bool.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using System.Timers;

using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// Holds stock counts as integers next to dates kept as raw strings; the date strings are
    /// neither parsed nor validated, so any text, including null or empty, is stored exactly as
    /// given.
    /// </summary>
    public class ZALBELIXTradeStockPoolInfo
    {
		private int beforeStocks;

		private int handleStocks;

		private int customStocks;

		private string beforeDate;

		/// <summary>
		/// before_day and before_type are plain ints with no range check, so zero or negative
		/// values pass through unchanged.
		/// </summary>
		private int beforeDay;

		private int beforeType;

		private string handleDate;

		public int before_stocks
		{
			get
			{
				return beforeStocks;
			}
			set
			{
				beforeStocks = value;
			}
		}

		public int handle_stocks
		{
			get
			{
				return handleStocks;
			}
			set
			{
				handleStocks = value;
			}
		}

		public int custom_stocks
		{
			get
			{
				return customStocks;
			}
			set
			{
				customStocks = value;
			}
		}

		public string before_date
		{
			get
			{
				return beforeDate;
			}
			set
			{
				beforeDate = value;
			}
		}

		public int before_day
		{
			get
			{
				return beforeDay;
			}
			set
			{
				beforeDay = value;
			}
		}

		public int before_type
		{
			get
			{
				return beforeType;
			}
			set
			{
				beforeType = value;
			}
		}

		public string handle_date
		{
			get
			{
				return handleDate;
			}
			set
			{
				handleDate = value;
			}
		}
		
	}

	/// <summary>
	/// market_switch is an int rather than a bool, so values other than 0 and 1 are stored as they
	/// are and their meaning is left to whoever reads the object.
	/// </summary>
	public class ZALBELIXMarketRiskParamInfo
    {
		private int marketSwitch;

		/// <summary>
		/// A decimal holds a ratio such as 0.1 exactly, where a double would keep only a binary
		/// approximation.
		/// </summary>
		private decimal longShortRatio;

		private int upLimitNum;

		private int downLimitNum;

		/// <summary>
		/// The three change values are strings, not numbers, so they must be parsed before any
		/// arithmetic or comparison.
		/// </summary>
		private string shChange;

		private string szChange;

		private string cyChange;

		public int market_switch
		{
			get
			{
				return marketSwitch;
			}
			set
			{
				marketSwitch = value;
			}
		}

		public decimal long_short_ratio
		{
			get
			{
				return longShortRatio;
			}
			set
			{
				longShortRatio = value;
			}
		}

		public int up_limit_num
		{
			get
			{
				return upLimitNum;
			}
			set
			{
				upLimitNum = value;
			}
		}

		public int down_limit_num
		{
			get
			{
				return downLimitNum;
			}
			set
			{
				downLimitNum = value;
			}
		}

		public string sh_change
		{
			get
			{
				return shChange;
			}
			set
			{
				shChange = value;
			}
		}

		public string sz_change
		{
			get
			{
				return szChange;
			}
			set
			{
				szChange = value;
			}
		}

		public string cy_change
		{
			get
			{
				return cyChange;
			}
			set
			{
				cyChange = value;
			}
		}
		
	}

	/// <summary>
	/// Mixes decimal rates and ratios with int counts and an int on/off switch, all stored without
	/// bounds checks.
	/// </summary>
	public class GoodStateBlockParamInfo
    {
		private int blockSwitch;

		private decimal changeRate;

		private decimal riseSpeed;

		private decimal volRatio;

		private decimal turnoverRatio;

		/// <summary>
		/// volume is an int, so a value above 2,147,483,647 cannot be held here.
		/// </summary>
		private int volumeValue;

		private decimal longShortRatio;

		private int upLimitNum;

		public int block_switch
		{
			get
			{
				return blockSwitch;
			}
			set
			{
				blockSwitch = value;
			}
		}

		public decimal change_rate
		{
			get
			{
				return changeRate;
			}
			set
			{
				changeRate = value;
			}
		}

		public decimal rise_speed
		{
			get
			{
				return riseSpeed;
			}
			set
			{
				riseSpeed = value;
			}
		}

		public decimal vol_ratio
		{
			get
			{
				return volRatio;
			}
			set
			{
				volRatio = value;
			}
		}

		public decimal turnover_ratio
		{
			get
			{
				return turnoverRatio;
			}
			set
			{
				turnoverRatio = value;
			}
		}

		public int volume
		{
			get
			{
				return volumeValue;
			}
			set
			{
				volumeValue = value;
			}
		}

		/// <summary>
		/// This property and long_short_ratio on ZALBELIXMarketRiskParamInfo are separate members. Each
		/// binds only to its own exact key name, so a value sent under one key never fills the
		/// other.
		/// </summary>
		public decimal long_short_ratioe
		{
			get
			{
				return longShortRatio;
			}
			set
			{
				longShortRatio = value;
			}
		}

		public int up_limit_num
		{
			get
			{
				return upLimitNum;
			}
			set
			{
				upLimitNum = value;
			}
		}
		
	}

	/// <summary>
	/// Unlike the other classes, these properties use PascalCase names; each _comment string sits
	/// beside the setting it describes but is stored separately, so assigning one never changes the
	/// other.
	/// </summary>
	public class ClientConfigInfo
    {
		private bool disableBackTest;

		private string disableBackTestComment;

		private string uploadFileForm;

		private string uploadFileFormComment;

		/// <summary>
		/// Until assigned, EnableTradeRebuild and DisableBackTest both read false.
		/// </summary>
		private bool enableTradeRebuild;

		public bool DisableBackTest
		{
			get
			{
				return disableBackTest;
			}
			set
			{
				disableBackTest = value;
			}
		}

		public string DisableBackTest_comment
		{
			get
			{
				return disableBackTestComment;
			}
			set
			{
				disableBackTestComment = value;
			}
		}

		public string UploadFileForm
		{
			get
			{
				return uploadFileForm;
			}
			set
			{
				uploadFileForm = value;
			}
		}

		public string UploadFileForm_comment
		{
			get
			{
				return uploadFileFormComment;
			}
			set
			{
				uploadFileFormComment = value;
			}
		}

		public bool EnableTradeRebuild
		{
			get
			{
				return enableTradeRebuild;
			}
			set
			{
				enableTradeRebuild = value;
			}
		}
	}
}
