/*
 * Reads option positions page by page through remote function 362847 and gathers every row into
 * one Reply. Each pass of the loop builds a fresh function call. Its packer sends the request
 * fields together with a position cursor. Its unpacker turns each answer row into a position
 * record and also updates the cursor, the continue flag and the row count. The loop tests those
 * shared locals after every awaited call to decide whether to ask for another page. Rows from all
 * pages build up in reply.Result.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        public async Task<Reply<OptionQryPositionResponse>> QryPositionAsync(OptionQryPositionRequest request)
        {
            // Empty for the first page. After each page it holds field "3536" of the last row
            // read, and it is sent back as field "3536" so the next request continues from there.
            string positionStr = string.Empty;
            // Starts at '1' so the loop condition lets the first request through.
            char pageFlag = '1';
            Reply<OptionQryPositionResponse> reply = new Reply<OptionQryPositionResponse>();
            // Primed to the loop's threshold so that the row-count test passes before any page has
            // been read.
            int count = Math.Max(1, request.QueryRequestNum);
            // Stops on the first error, when the server flags no further pages, or when a page
            // comes back with fewer rows than requested. Example: with QueryRequestNum 50, a page
            // of 50 rows asks again and a page of 37 rows ends the loop. With a QueryRequestNum of 0 or
            // less, an empty page ends the loop.
            while (!reply.HasError && pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum) )
            {
                // Reset so that only this page's rows are counted. If a page comes back empty,
                // count stays 0, which is below Math.Max(1, ...), so the loop ends even though
                // pageFlag keeps its value from the previous page.
                count = 0;
                // The handlers capture pageFlag, positionStr and count, so whatever they assign is
                // visible to the while test once this await completes.
                await new UfxFunction(t2DataHandler, SysNodeId)
                {
                    FunctionNo = 362847,
                    PackerHandler = (IT2Packer packer) =>
                    {
                        packSender(packer);
                        packer.AddField("15346", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("5508", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("5540", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);

                        packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("8010", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("1002", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("15640", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("16026", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("1060", T2PackerFieldType.String, 16000000, 4);
                        // This is the fifteenth field. The fifteenth value below, positionStr,
                        // fills it, which is how the cursor goes back to the server.
                        packer.AddField("3536", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("6116", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("8686", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("8712", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("8418", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("8440", T2PackerFieldType.String, 16000000, 4);

                        packRequestSender(packer, request);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.OptionAccount);
                        packer.AddValue(request.HoldType);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(positionStr);
                        // The unclamped QueryRequestNum is sent, so a value of 0 or less reaches
                        // the server as is, even though the loop uses at least 1.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = (IT2UnPacker unpacker) =>
                    {
                        // Reads every row of the current page.
                        while (!unpacker.IsEOF)
                        {
                            // Overwritten on each row, so the value in the last row of the page
                            // decides whether to continue. If the field is absent, the default '1'
                            // keeps paging on.
                            pageFlag = unpacker.GetChar("17582", '1');
                            positionStr = unpacker.GetStr("3536");
                            // A new record is made for each row and appended to reply.Result, so
                            // results from earlier pages are kept.
                            OptionQryPositionResponse r = new OptionQryPositionResponse();
                            r.FundAccount = unpacker.GetStr("1032");
                            r.ExchangeType = unpacker.GetStr("1002");
                            r.OptionCode = unpacker.GetStr("1060");
                            r.StockCode = unpacker.GetStr("1712");
                            r.HoldType = unpacker.GetChar("16026");
                            r.EntrustBS = unpacker.GetChar("394");
                            r.CoveredFlag = unpacker.GetChar("1110");
                            r.ExercisePrice = unpacker.GetDouble("15516");

                            r.YdPositionVolume = unpacker.GetDouble("21338");
                            r.PositionVolume = unpacker.GetDouble("21378");
                            r.AvailablePositionVolume = unpacker.GetDouble("21412");
                            // The screens read these volumes as the current, held and available amounts.
                            r.CurrentAmount = r.HoldAmount = (int)r.PositionVolume;
                            // The casts truncate the double toward zero, so an available volume of
                            // 12.9 becomes an EnableAmount of 12.
                            r.EnableAmount = (int)r.AvailablePositionVolume;
                            r.PositionMargin = unpacker.GetDouble("21466");
                            r.Premium = unpacker.GetDouble("20928");
                            r.Commission = unpacker.GetDouble("20978");
                            r.OpenFrozenVolume = unpacker.GetDouble("21500");
                            r.CloseFrozenVolume = unpacker.GetDouble("21540");
                            r.CombVolume = unpacker.GetDouble("21582");
                            r.ExerciseFrozenVolume = unpacker.GetDouble("21608");
                            r.FrozenMargin = unpacker.GetDouble("20850");
                            r.ExerciseFrozenMargin = unpacker.GetDouble("20880");
                            r.FrozenPremium = unpacker.GetDouble("20946");
                            r.FrozenCommission = unpacker.GetDouble("21002");
                            r.OpenVolume = unpacker.GetDouble("21656");
                            r.CloseVolume = unpacker.GetInt("21682");
                            r.OpenBalance = unpacker.GetDouble("19984");
                            r.CloseBalance = unpacker.GetDouble("21710");
                            r.OpenCost = unpacker.GetDouble("21740");
                            r.PositionCost = unpacker.GetDouble("21762");
                            r.PositionProfit = unpacker.GetDouble("21068");
                            r.CloseProfit = unpacker.GetDouble("21040");
                            r.OptionsMarketValue = unpacker.GetDouble("20700");
                            reply.Result.Add(r);

                            unpacker.Next();
                            // The row count feeds the loop's threshold test. For example, 50 rows
                            // against a QueryRequestNum of 50 allows another page.
                            count++;

                        }

                    },
                    ExceptionHandler = (Exception ex) =>
                    {
                        // Setting an error makes reply.HasError true, which ends the loop. Rows
                        // gathered from earlier pages stay in Result.
                        reply.SetError(ex.Message);
                    }

                }.Call();

            }
            // Returned with all gathered rows, plus the error if one was recorded.
            return reply;

        }
    }
}
