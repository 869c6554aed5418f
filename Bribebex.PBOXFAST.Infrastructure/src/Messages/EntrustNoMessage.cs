/*
 * Message carrying an account type and a fund account, built on MessageBase.
 */
using System;
using Bribebex.PBOXFAST.Infrastructure.Models;

namespace Bribebex.PBOXFAST.Infrastructure.Messages
{
    public class EntrustNoMessage : MessageBase
    {
        public UserType AccountType { get; set; }

        public String FundAccount { get; set; }
    }
}
