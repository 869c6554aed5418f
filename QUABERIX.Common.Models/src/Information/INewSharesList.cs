using System;
using System.Collections.Generic;

namespace QUABERIX.Common.Models
{
    public interface INewSharesList { List<INewSharesItem> Data { get; set; } }
    public interface INewSharesItem { string ApplyDate { get; set; } string ProdCode { get; set; } string ProdName { get; set; } string ApplyCode { get; set; } string ApplyLimit { get; set; } string ApplyPrice { get; set; } string TotalAmount { get; set; } }
}
