/*
 * Extends Station with API type, broker id, license, safety level and certificate settings, each
 * read and written through the base class's GetValue and SetValue with a lambda that names the
 * property.
 */
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Login.Models
{
	public class FutuStation:Station
	{
		public ApiType ApiType
		{
			get { return GetValue(()=>ApiType); }
			set { SetValue(() => ApiType, value); }
		}

        public string BrokerId
		{
			get { return GetValue(()=> BrokerId); } 
			set { SetValue(()=> BrokerId,value); }
		}

		public string LicenseFile
		{
			get { return GetValue(()=>LicenseFile); } 
			set { SetValue(()=>LicenseFile,value); }
		}
		public string LicensePassword
		{
			get { return GetValue(()=>LicensePassword); } 
			set { SetValue(()=>LicensePassword,value); }
		}

		/// <summary>
		/// SafeLevel is typed as a string, not a number, so any text is accepted here.
		/// </summary>
		public string SafeLevel
		{
			get { return GetValue(()=>SafeLevel); }
			set { SetValue(()=>SafeLevel, value); }
		}
		public string CertFile
		{
			get { return GetValue(()=>CertFile); } 
			set { SetValue(()=>CertFile,value); }
		}
		/// <summary>
		/// Kept as a plain string, as the license password is.
		/// </summary>
		public string CertPassword
		{
			get { return GetValue(()=>CertPassword); } 
			set { SetValue(()=>CertPassword, value); }
		}  
	}
}
