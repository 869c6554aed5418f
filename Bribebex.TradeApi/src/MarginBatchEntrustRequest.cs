/*
 * Groups several MarginEntrustRequest objects under one request tied to a user. The constructor
 * starts with an empty list, so callers can Add entries without a null check.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
namespace Bribebex.TradeApi
{
	public class MarginBatchEntrustRequest : Request
	{
		List<MarginEntrustRequest> entrustRequests;
		IUser user;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MarginBatchEntrustRequest(IUser user)
			: base(user)
		{
			EntrustRequests = new List<MarginEntrustRequest>();
			// The user is passed to the base constructor and also kept in this class's own field.
			// Assigning User later writes only this field.
			User = user;
		}

		
		public List<MarginEntrustRequest> EntrustRequests
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.entrustRequests;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.entrustRequests = value;
			}
		}

		
		
		public IUser User
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.user;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.user = value;
			}
		}
	}
}
