/*
 * User profile exposed almost wholly as getters: account and branch identifiers, password and
 * token, client machine details and several flags. LoadData, SaveData and Challenge are the
 * operations declared alongside them.
 */
namespace Bribebex.TradeApi {
	using TORREBEX.Communication;
	public interface IUser {
		 char OpEntrustWay {
		get ;
	}
		 string OpStation {
		get ;
	}
		 int BranchNo {
		get ;
	}
		 string FundAccount {
		get ;
	}
		 string ClientId {
		get ;
	}
		 string Password {
		get ;
	}
		 string UserToken {
		get ;
	}
		 char AssetProp {
		get ;
	}
		 string BrokerId {
		get ;
	}
		 string ClientGuid {
		get ;
	}
		 string ClientInfo {
		get ;
	}
		 string ClientIP {
		get ;
	}
		 string ClientMAC {
		get ;
	}
		 string DiskSerial {
		get ;
	}
		 int QueryRequestNum {
		get ;
	}
		 string AccountCode {
		get ;
	}
		 string AssetNo {
		get ;
	}
		 char OrganFlag {
		get ;
	}
		 char ProfFlag {
		get ;
	}
		 int CorpEndDate {
		get ;
	}
		 /// <summary>
		 /// InitDate is the only property here with a setter, so it alone can be changed through
		 /// this interface.
		 /// </summary>
		 int InitDate {
		get ;
		set ;
	}
		 string IsEncode {
		get ;
	}
		 bool IsTwoHub {
		get ;
	}
		 int ParttionId {
		get ;
	}
		 string QuantServerId {
		get ;
	}
		 string SysVersionNo {
		get ;
	}
		void LoadData ( );
		void SaveData ( );
		/// <summary>
		/// first defaults to false, so a plain Challenge() call passes false.
		/// </summary>
		void Challenge ( bool first = false );
	}
}
