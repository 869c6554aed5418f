// Stand-in for the file server that 028's ConvertibleService (the bond list of 018's two convertible tools) downloads
// get_kzz_info.csv from, at the setting System/ConvertibleFileUrl: listens on this machine (also a program:
// ConvertibleFileServer.exe [port]) and answers downloadFile/get_kzz_info.csv with a row for each convertible bond
// of the T2 stand-in's data file (T2StandIn.ini [codes]: a convert.<bond code> = stock code, conversion price line,
// with the bond's and the stock's lines) whose conversion period its own data file gives (ConvertibleFileServer.ini
// [periods]): the bond's code and name, the stock's code (code.SS or code.SZ by its exchange type) and name, the
// conversion price, the conversion value and premium rate (percent) at the data file's last prices, and the period.
// Other paths answer 404.
using BackTestServer;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace ConvertibleFileServer
{
    public sealed class ConvertibleFileStandInServer : StandInListener
    {
        private const string FilePath = "downloadFile/get_kzz_info.csv";
        /// <summary>The data files, beside the stand-in.</summary>
        private static readonly string Folder = System.IO.Path.GetDirectoryName(new Uri(typeof(ConvertibleFileStandInServer).Assembly.CodeBase).LocalPath);
        private readonly string codesFile = System.IO.Path.Combine(Folder, T2Sdk.T2Counter.DataFile);
        private readonly string periodsFile = System.IO.Path.Combine(Folder, "ConvertibleFileServer.ini");

        /// <summary>Listens on the loopback address; port 0 takes a free port.</summary>
        public ConvertibleFileStandInServer(int port = 0) : base(port)
        {
        }

        /// <summary>Runs the server until Enter is pressed or the process ends: ConvertibleFileServer.exe [port].</summary>
        public static void Main(string[] args)
        {
            RunUntilEnter(new ConvertibleFileStandInServer(args.Length > 0 ? int.Parse(args[0]) : 0).Start(), "Convertible file stand-in server");
        }

        public ConvertibleFileStandInServer Start()
        {
            Listen("Convertible file stand-in server");
            return this;
        }

        protected override void Serve(HttpListenerContext context)
        {
            var body = Path(context.Request) == FilePath ? Encoding.UTF8.GetBytes(Csv()) : new byte[0];
            context.Response.StatusCode = body.Length > 0 ? 200 : 404;
            context.Response.ContentType = "text/csv; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>The file: its header, then a row for each bond of the codes that has a conversion period.</summary>
        private string Csv()
        {
            var codes = Lines(codesFile, "codes");
            var periods = Lines(periodsFile, "periods");
            var csv = new StringBuilder("bond_code,bond_name,stock_code,stock_name,convert_price,convert_value,premium_rate,convert_date,maturity_date\n");
            foreach (var convert in codes.Where(c => c.Key.StartsWith("convert.")))
            {
                string bond = convert.Key.Substring(8), stock = convert.Value[0];
                if (!periods.TryGetValue(bond, out var period) || !codes.TryGetValue(bond, out var bondLine) || !codes.TryGetValue(stock, out var stockLine)) continue;
                double price = Number(convert.Value[1]), value = 100 / price * Number(stockLine[1]);
                csv.Append(string.Join(",", bond, bondLine[2], stock + (stockLine[0] == "1" ? ".SS" : ".SZ"), stockLine[2],
                    Text(price), Text(value), Text((Number(bondLine[1]) / value - 1) * 100), period[0], period[1])).Append('\n');
            }
            return csv.ToString();
        }

        /// <summary>The "key = values" lines of a section of an ini file, the values split at their commas.</summary>
        private static Dictionary<string, string[]> Lines(string file, string section)
        {
            var lines = new Dictionary<string, string[]>();
            string current = null;
            foreach (var line in File.ReadAllLines(file).Select(l => l.Trim()))
            {
                if (line.StartsWith("[")) current = line.Trim('[', ']');
                else if (current == section && !line.StartsWith(";") && line.IndexOf('=') > 0)
                    lines[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Split(',').Select(p => p.Trim()).ToArray();
            }
            return lines;
        }

        private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        private static string Text(double number) => number.ToString("0.####", CultureInfo.InvariantCulture);
    }
}
