/*
 * Builds five CSV exports, two for the swap user and three for the margin users. The two swap
 * exports use CsvHelper with a registered class map. Each writes to a fixed temporary file in the
 * export folder, closes it, and then copies it to its final dated name. The three margin exports
 * query each margin user in MultiAccountService in turn. They add one row per returned record to a
 * shared DataTable (_table06, _table07 or _table08) and pass that table to
 * FileHelper.ExportCSVFile. Every method is async void, so callers get no task to await and cannot
 * tell when a file is finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CsvHelper;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Shell
{
	public partial class FileExportService
	{
		/// <summary>
		/// 互换证券代码清单
		/// </summary>
		private async void ExportSwapCodeCsv()
		{
			string date = CreateFilePath().ToString();
			// The name is the prefix (_text86, or _text88 when that is empty), then the string
			// form of CreateFilePath(), then ".csv". For example, prefix P and date string D give
			// "PD.csv".
			string fileName = (string.IsNullOrEmpty(_text86) ? _text88 : _text86) + $"{date}.csv";
			string exportPath = _text87;
			// The export folder is _text87, or _text01 when that is empty. The folder is created
			// if it is missing, before any file is opened in it.
			string folder = (string.IsNullOrEmpty(exportPath) ? _text01 : exportPath) + "\\";
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
			// Every run writes to this same fixed file first, and FileMode.Create truncates it
			// each time.
			string initialFileName = (string.IsNullOrEmpty(exportPath) ? _text01 : exportPath) + "\\t_SwapCode.csv";
			string path = (string.IsNullOrEmpty(exportPath) ? _text01 : exportPath) + "\\" + fileName;
			try
			{
				FileStream fs = null;
				try
				{
					fs = new FileStream(initialFileName, FileMode.Create, FileAccess.Write, FileShare.Write);
					StreamWriter sw = null;
					try
					{
						// Encoding.Default makes the file's bytes depend on the platform's default
						// encoding rather than on a fixed one.
						sw = new StreamWriter(fs, Encoding.Default);
						CsvWriter csv = null;
						try
						{
							// InvariantCulture keeps number formatting the same whatever the
							// machine's locale is.
							csv = new CsvWriter(sw, System.Globalization.CultureInfo.InvariantCulture);
							// With no swap user, nothing is written, not even a header, but the
							// empty file is still copied below.
							if (_swapUser != null)
							{
								// The class map decides the header names and column order.
								// NextRecord ends the header row.
								csv.Configuration.RegisterClassMap<SwapCodeQryResponseMap>();
								csv.WriteHeader<SwapCodeQryResponse>();
								csv.NextRecord();
								// Code info is loaded only when the cached list is empty. If the
								// query still returns nothing, only the header is written.
								if (_swapUser.TradeData.CodeInfos.Count == 0)
								{
									await _swapUser.TradeData.QueryCodeInfo(_swapUser);
								}
								foreach (SwapCodeQryResponse item in _swapUser.TradeData.CodeInfos.ToList())
								{
									// The shared CodeInfos items are changed in place, so they
									// keep the converted code and node type after the export.
									item.SecurityCode = GetPositionStockCode(item.SecurityCode, item.ExchangeType);
									item.SwapNodeType = _swapUser.SwapNodeType.ToString();
									csv.WriteRecord(item);
									csv.NextRecord();
								}
							}
						}
						finally
						{
							// The writers are disposed inner to outer, so CsvWriter flushes into
							// StreamWriter, StreamWriter flushes into the FileStream, and the
							// stream closes before the copy.
							if (csv != null)
							{
								((IDisposable)csv).Dispose();
							}
						}
					}
					finally
					{
						if (sw != null)
						{
							((IDisposable)sw).Dispose();
						}
					}
				}
				finally
				{
					if (fs != null)
					{
						((IDisposable)fs).Dispose();
					}
				}
				// The copy runs only after the temporary file is closed, and it replaces any
				// existing file of the same name.
				File.Copy(initialFileName, path, overwrite: true);
			}
			catch (Exception ex)
			{
				// Any failure in writing or copying is logged and not rethrown. The temporary file
				// may then be left incomplete.
				LogHelper.LogException(ex, "ExportSwapCodeCSV");
			}
		}

		/// <summary>
		/// 两融目标证券清单
		/// </summary>
		private async void ExportMarginTargetStockCsv()
		{
			if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
			{
				// ConvertAll casts each account to CreUser, and it throws if any account is of
				// another type.
				foreach (CreUser user in MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(u => (CreUser)u))
				{
					MarginTargetStockInfoQryRequest obj = new MarginTargetStockInfoQryRequest(user);
					// Users are queried one after another, each awaited before the next one
					// starts.
					Reply<MarginTargetStockInfoQryResponse> reply = await user.Api.QueryMarginTargetStockInfo(obj);
					// A failed reply only skips that user; the other users are still queried.
					if (reply.HasError)
					{
						LogHelper.LogError(reply.ErrorInfo, "ExportMarginTargetStockCSV");
					}
					else
					{
						reply.Result.ToList().ForEach(delegate(MarginTargetStockInfoQryResponse e)
						{
							// The seven values must follow the column order of _table07.
							var array = new object[7]
							{
							user.FundAccount,
							e.ExchangeType,
							e.StockCode,
							e.FinStatus,
							e.SloStatus,
							e.FinRatio,
							e.SloRatio
							};
							// Rows from every user build up in the one table, which is exported as
							// a whole below.
							_table07.Rows.Add(array);
						});
					}
				}
			}
			// For example, prefix P and InitDate D give "P目标证券D.csv". The prefix is _text32, or
			// _text34 when that is empty.
			var fileName = $"{(string.IsNullOrEmpty(_text32) ? _text34 : _text32)}目标证券{_creUser.InitDate}.csv";
			// The folder is _text33, or _text01 when that is empty. Unlike the swap exports, this
			// method does not create the folder.
			var filePath = string.Concat((!string.IsNullOrEmpty(_text33)) ? _text33 : _text01, "\\", fileName);
			// Export errors come back through the out parameter instead of being thrown.
			FileHelper.ExportCSVFile(_table07, filePath, out var ex, true, true);
			if (ex != null)
			{
				LogHelper.LogException(ex, "ExportCSVFile");
			}
		}

		/// <summary>
		/// 两融客户利率清单
		/// </summary>
		private async void ExportMarginClientRateCsv()
		{
			if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
			{
				// Each account is cast to CreUser as in the target stock export, and users are
				// queried one at a time.
				foreach (CreUser user in MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(u => (CreUser)u))
				{
					// The column order must match the columns of _table06: fund
					// account, financing rate, then short-selling rate.
					Reply<MarginClientRateResponse> reply = await QueryMarginClientRateAsync(user);
					if (reply.HasError)
					{
						// A user whose rate query fails is logged and skipped.
						LogHelper.LogError(reply.ErrorInfo, "ExportMarginSubjectSecurityCSV");
					}
					else
					{
						reply.Result.ToList().ForEach(delegate(MarginClientRateResponse e)
						{
							var array = new object[3]
							{
							user.FundAccount,
							e.FinYearRate,
							e.SolYearRate
							};
							_table06.Rows.Add(array);
						});
					}
				}
			}
			// The prefix is _text29, or _text31 when that is empty. The folder is _text30, or
			// _text01 when that is empty.
			var fileName = $"{(string.IsNullOrEmpty(_text29) ? _text31 : _text29)}标的证券{_creUser.InitDate}.csv";
			var filePath = string.Concat((!string.IsNullOrEmpty(_text30)) ? _text30 : _text01, "\\", fileName);
			FileHelper.ExportCSVFile(_table06, filePath, out var ex, true, true);
			if (ex != null)
			{
				LogHelper.LogException(ex, "ExportCSVFile");
			}
		}

        /// <summary>
        /// 互换合约关系清单
        /// </summary>
        private async void ExportSwapContractRelaCsv()
        {
            // The date part comes from CreateFilePath(), as in the swap code export.
            string date = CreateFilePath().ToString();
            // The name has a backslash between the date and the node type. For example, date
            // 20240105 and node type A give the file "<name>20240105\A.csv" inside a folder named
            // by the date. With no swap user the node type is empty and, as for the swap code
            // list, an empty file is still copied.
            string fileName = (string.IsNullOrEmpty(_text89)
                ? _text91
                : _text89) + $"{date}\\{_swapUser?.SwapNodeType.ToString()}.csv";
            string exportPath = _text90;
            // The folder is _text90, or _text01 when that is empty.
            string folder = (string.IsNullOrEmpty(exportPath) ? _text01 : exportPath) + "\\";
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
            // The temporary name holds the node type, so with no swap user it is "t_.csv".
            string initialFileName = (string.IsNullOrEmpty(exportPath) ? _text01 : exportPath) + $"\\t_{_swapUser?.SwapNodeType.ToString()}.csv";
            string path = (string.IsNullOrEmpty(exportPath) ? _text01 : exportPath) + "\\" + fileName;
            try
            {
                FileStream fs = null;
                try
                {
                    fs = new FileStream(initialFileName, FileMode.Create, FileAccess.Write, FileShare.Write);
                    StreamWriter sw = null;
                    try
                    {
                        sw = new StreamWriter(fs, Encoding.Default);
                        CsvWriter csv = null;
                        try
                        {
                            csv = new CsvWriter(sw, System.Globalization.CultureInfo.InvariantCulture);
                            if (_swapUser != null)
                            {
                                csv.Configuration.RegisterClassMap<SwapContractRelaInfoResponseMap>();
                                csv.WriteHeader<SwapContractRelaInfoResponse>();
                                csv.NextRecord();
                                // Relations are loaded only when the cached list is empty, and the
                                // returned value is discarded.
                                if (_swapUser.TradeData.SwapContractRelas.Count == 0)
                                {
                                    _ = await _swapUser.TradeData.InitContractIdRelation();
                                }
                                // Unlike the swap code export, this loop walks the shared
                                // collection itself rather than a copy, and it writes each item
                                // unchanged.
                                foreach (SwapContractRelaInfoResponse item in _swapUser.TradeData.SwapContractRelas)
                                {
                                    csv.WriteRecord(item);
                                    csv.NextRecord();
                                }
                            }
                        }
                        finally
                        {
                            if (csv != null)
                            {
                                ((IDisposable)csv).Dispose();
                            }
                        }
                    }
                    finally
                    {
                        if (sw != null)
                        {
                            ((IDisposable)sw).Dispose();
                        }
                    }
                }
                finally
                {
                    if (fs != null)
                    {
                        ((IDisposable)fs).Dispose();
                    }
                }
                // Only the export folder is made above; the date folder is made here.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // The copy overwrites any earlier file for the same date and node type.
                File.Copy(initialFileName, path, overwrite: true);
            }
            catch (Exception ex2)
            {
                LogHelper.LogException(ex2, "ExportCSVFile");
            }
        }

        /// <summary>
        /// 两融可融券清单
        /// </summary>
        private async void ExportMarginEnSloSecuCsv(object parameter)
        {
            // This whole method is inside a try, so a failed query or cast is logged here rather
            // than escaping.
            try
            {
                if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                {
                    List<CreUser> list = MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(u => (CreUser)u);
                    foreach (CreUser user in list)
                    {
						// The row layout below must follow the column order of
						// _table08: account, exchange, code, name, status, ratio,
						// enable amount, cash group property.
						var request = new MarginEnSloSecuRequest(user);
						var result = await user.Api.QueryMarginEnSloSecu(request);
                        if (result.HasError)
                        {
							LogHelper.LogError(result.ErrorInfo, "ExportMarginEnSloSecu");
                            // A failed user is skipped, and the loop goes on to the next user.
                            continue;
                        }
                        result.Result.ToList().ForEach(delegate(MarginEnSloSecuResponse e)
                        {
							var array = new object[8]
							{
							user.FundAccount,
							e.ExchangeType,
							e.StockCode,
							e.StockName,
							e.SloStatus,
							e.SloRatio,
							e.EnableAmount,
							e.CashgroupProp
							};
							// All users' rows are added to _table08 before the single export
							// below.
							_table08.Rows.Add(array);
                        });
                    }
                }
                // The date used in the file name is the margin user's InitDate.
                string date = _creUser.InitDate.ToString();
                // The folder is _text35, or _text37 when that is empty. It is created if it is
                // missing.
                string folder = ((string.IsNullOrEmpty(_text35)
                    ? _text37
                    : _text35) + "\\");
				if (!Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}
                // This file uses its own default folder, not _text01, and it has no
                // configurable name prefix.
                string path = (string.IsNullOrEmpty(_text35) ? _text37 : _text35) + "\\" + date + "可融券.csv";
				// Unlike the other two margin exports, this call leaves ExportCSVFile's optional
				// flags at their defaults.
				FileHelper.ExportCSVFile(_table08, path, out var ex);
				if (ex != null)
				{
					LogHelper.LogException(ex, "ExportMarginEnSloSecu");
				}
            }
            catch (Exception ex2)
            {
				LogHelper.LogException(ex2, "ExportMarginEnSloSecu");
            }
        }
	}
}
