/*
 * Builds a file export service whose constructor does all of the setup. It takes the Global object
 * from IoC and copies its five user objects into fields. It reads a settings flag and four
 * settings times, then runs either InitExport or LoadSettings followed by LoadModuleConfig. After
 * that it runs PrepareExport, builds nine DataTables and makes the conditional init calls. It then
 * sets up a one-second timer that starts only in some cases, subscribes to events through the
 * event aggregator, and calls TaskList last. The queues, sets and dictionaries are created before
 * any of these calls, so the called methods always find them ready.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell
{
	public partial class FileExportService
	{
		/// <summary>
		/// Created in the constructor, with Elapsed wired to OnTimerElapsed and Interval set to
		/// 1000 ms. System.Timers.Timer raises Elapsed on a thread-pool thread, so that handler
		/// does not run on the thread that built the service.
		/// </summary>
		private System.Timers.Timer _timer;

		/// <summary>
		/// This and the next four user fields are read from Global once, in the constructor. Only
		/// _swapUser is null-checked in the code shown here.
		/// </summary>
		private SecuUser _secuUser;

		private FutuUser _futuUser;

		private OptionUser _optionUser;

		private CreUser _creUser;

		private SwapUser _swapUser;

		/// <summary>
		/// The cast from IGlobal throws InvalidCastException if the registered implementation is
		/// not Global. In that case construction stops before any field below it is set.
		/// </summary>
		private Global _global;

		private bool _flag01;

		private string _text01;

		private string _text02;

		private string _text03;

		private string _text04;

		private bool _flag02;

		private DateTime _time01;

		private DateTime _time02;

		/// <summary>
		/// Read from SettingService in the constructor. It chooses the init branch, whether the
		/// timer always starts, and whether OnConfigChanged is subscribed.
		/// </summary>
		private bool _useSettings;

		private bool _flag03;

		/// <summary>
		/// Copied from _global.SecuUser during construction, so it reflects the value at that
		/// moment.
		/// </summary>
		private bool _isTwoHub;

		private bool _flag04;

		private int _count01;

		private int _count02;

		/// <summary>
		/// This and the next three times are parsed with Convert.ToDateTime. A null string becomes
		/// DateTime.MinValue, and text that cannot be parsed throws FormatException, which aborts
		/// the constructor.
		/// </summary>
		private DateTime _settingTime1;

		private DateTime _settingTime2;

		private DateTime _settingTime3;

		private DateTime _settingTime4;

		private bool _flag05;

		private bool _flag06;

		private int _count03;

		private string _text05;

		private string _text06;

		private int _count04;

		private string _text07;

		private FileStream _fileStream01;

		private StreamWriter _writer01;

		private DataTable _table01;

		/// <summary>
		/// A BlockingCollection with the default ConcurrentQueue backing, so items come out in FIFO
		/// order. It is readonly and is created before any init method runs.
		/// </summary>
		private readonly BlockingCollection<MessageBase> _messageQueue;

		private bool _flag07;

		private bool _flag08;

		private int _count05;

		private string _text08;

		private string _text09;

		private DataTable _table02;

		private int _count06;

		private string _text10;

		private FileStream _fileStream02;

		private StreamWriter _writer02;

		/// <summary>
		/// It is readonly and created in the constructor ahead of SubscribeEvents, so
		/// OnNotifyMessageReceived never sees it null.
		/// </summary>
		private readonly BlockingCollection<NotifyMessage> _notifyQueue;

		private readonly BlockingCollection<MessageBase> _messageQueue2;

		/// <summary>
		/// HashSet is not thread-safe, so any concurrent use from timer or event threads would need
		/// outside locking.
		/// </summary>
		private HashSet<string> _keys;

		private bool _flag09;

		private bool _flag10;

		private int _count07;

		private string _text11;

		private string _text12;

		private int _count08;

		private string _text13;

		private bool _flag11;

		private bool _flag12;

		private int _count09;

		private string _text14;

		private string _text15;

		private int _count10;

		private string _text16;

		private bool _flag13;

		private bool _flag14;

		private int _count11;

		private string _text17;

		private string _text18;

		private int _count12;

		private string _text19;

		private bool _flag15;

		private bool _flag16;

		private DateTime _time03;

		private string _text20;

		private string _text21;

		private DataTable _table03;

		private string _text22;

		private bool _flag17;

		private bool _flag18;

		private int _count13;

		private string _text23;

		private string _text24;

		private DataTable _table04;

		private int _count14;

		private string _text25;

		private bool _flag19;

		private bool _flag20;

		private int _count15;

		private string _text26;

		private string _text27;

		private DataTable _table05;

		private int _count16;

		private string _text28;

		private bool _flag21;

		private bool _flag22;

		private DateTime _time04;

		private string _text29;

		private string _text30;

		private DataTable _table06;

		private string _text31;

		private bool _flag23;

		private bool _flag24;

		private DateTime _time05;

		private string _text32;

		private string _text33;

		private DataTable _table07;

		private string _text34;

		private bool _flag25;

		private bool _flag26;

		private DateTime _time06;

		private string _text35;

		private string _text36;

		private DataTable _table08;

		private string _text37;

		private bool _flag27;

		private bool _flag28;

		private int _count17;

		private string _text38;

		private string _text39;

		private DataTable _table09;

		private int _count18;

		private string _text40;

		private bool _flag29;

		private bool _flag30;

		private DateTime _time07;

		private string _text41;

		private string _text42;

		private string _text43;

		private bool _flag31;

		private bool _flag32;

		private DateTime _time08;

		private string _text44;

		private string _text45;

		private string _text46;

		private bool _flag33;

		private bool _flag34;

		private DateTime _time09;

		private string _text47;

		private string _text48;

		private string _text49;

		private bool _flag35;

		private bool _flag36;

		private DateTime _time10;

		private string _text50;

		private string _text51;

		private string _text52;

		private bool _flag37;

		private bool _flag38;

		private DateTime _time11;

		private string _text53;

		private string _text54;

		private string _text55;

		private bool _flag39;

		private bool _flag40;

		private DateTime _time12;

		private string _text56;

		private string _text57;

		private string _text58;

		private bool _flag41;

		private bool _flag42;

		private int _count19;

		private string _text59;

		private string _text60;

		private int _count20;

		private string _text61;

		private bool _flag43;

		private bool _flag44;

		private int _count21;

		private string _text62;

		private string _text63;

		private int _count22;

		private string _text64;

		private bool _flag45;

		private bool _flag46;

		private int _count23;

		private string _text65;

		private string _text66;

		private int _count24;

		private string _text67;

		private bool _flag47;

		private bool _flag48;

		private int _count25;

		private string _text68;

		private string _text69;

		private int _count26;

		private string _text70;

		private bool _flag49;

		private bool _flag50;

		private int _count27;

		private string _text71;

		private string _text72;

		private int _count28;

		private string _text73;

		private bool _flag51;

		private bool _flag52;

		private int _count29;

		private string _text74;

		private string _text75;

		private int _count30;

		private string _text76;

		private bool _flag53;

		private bool _flag54;

		private int _count31;

		private string _text77;

		private string _text78;

		private int _count32;

		private string _text79;

		private bool _flag55;

		private bool _flag56;

		private int _count33;

		private string _text80;

		private string _text81;

		private int _count34;

		private string _text82;

		private bool _flag57;

		private bool _flag58;

		private int _count35;

		private string _text83;

		private string _text84;

		private int _count36;

		private string _text85;

		private bool _flag59;

		private bool _flag60;

		private DateTime _time13;

		private string _text86;

		private string _text87;

		private string _text88;

		private bool _flag61;

		private bool _flag62;

		private DateTime _time14;

		private string _text89;

		private string _text90;

		private string _text91;

		/// <summary>
		/// Starts empty; the constructor adds no entries.
		/// </summary>
		private Dictionary<char, char> _charMap;

		/// <summary>
		/// Starts empty before GetSwapRelaData can run, so later readers get an empty list rather
		/// than null.
		/// </summary>
		private List<SwapContractRelaInfoResponse> _swapContracts;

		/// <summary>
		/// ConcurrentDictionary allows reads and writes from several threads without outside
		/// locking.
		/// </summary>
		private ConcurrentDictionary<string, string> _cache;

		public FileExportService()
		{
			// The timer exists before any other step, but it is neither wired nor started until
			// after the tables are built.
			_timer = new System.Timers.Timer();
			_text01 = ResourceStrings.Get(124);
			_text07 = ResourceStrings.Get(154);
			_messageQueue = new BlockingCollection<MessageBase>();
			_text10 = ResourceStrings.Get(172);
			_notifyQueue = new BlockingCollection<NotifyMessage>();
			_messageQueue2 = new BlockingCollection<MessageBase>();
			_keys = new HashSet<string>();
			_text13 = ResourceStrings.Get(184);
			_text16 = ResourceStrings.Get(196);
			_text19 = ResourceStrings.Get(208);
			_text22 = ResourceStrings.Get(228);
			_text25 = ResourceStrings.Get(248);
			_text28 = ResourceStrings.Get(268);
			_text31 = ResourceStrings.Get(286);
			_text34 = ResourceStrings.Get(306);
			_text37 = ResourceStrings.Get(328);
			_text40 = ResourceStrings.Get(362);
			_text43 = ResourceStrings.Get(384);
			_text46 = ResourceStrings.Get(408);
			_text49 = ResourceStrings.Get(432);
			_text52 = ResourceStrings.Get(462);
			_text55 = ResourceStrings.Get(480);
			_text58 = ResourceStrings.Get(512);
			_text61 = ResourceStrings.Get(538);
			_text64 = ResourceStrings.Get(564);
			_text67 = ResourceStrings.Get(584);
			_text70 = ResourceStrings.Get(610);
			_text73 = ResourceStrings.Get(650);
			_text76 = ResourceStrings.Get(682);
			_text79 = ResourceStrings.Get(714);
			_text82 = ResourceStrings.Get(754);
			// Uses the same resource index, 172, as _text10, so both fields hold the same text.
			_text85 = ResourceStrings.Get(172);
			_text88 = ResourceStrings.Get(794);
			_text91 = ResourceStrings.Get(816);
			_charMap = new Dictionary<char, char>();
			_swapContracts = new List<SwapContractRelaInfoResponse>();
			_cache = new ConcurrentDictionary<string, string>();
			// Passing null asks IoC for the default registration of IGlobal.
			_global = (Global)IoC.Get<IGlobal>(null);
			_secuUser = _global.SecuUser;
			_futuUser = _global.FutuUser;
			_optionUser = (OptionUser)_global.OptionUser;
			_creUser = (CreUser)_global.CreUser;
			_swapUser = _global.SwapUser;
			_useSettings = SettingService.Read<bool>(ResourceStrings.Get(852));
			// These reads come before the init branch, so InitExport, LoadSettings and
			// PrepareExport can already use the four times.
			_settingTime1 = Convert.ToDateTime(SettingService.Read<string>(ResourceStrings.Get(916)));
			_settingTime2 = Convert.ToDateTime(SettingService.Read<string>(ResourceStrings.Get(996)));
			_settingTime3 = Convert.ToDateTime(SettingService.Read<string>(ResourceStrings.Get(1072)));
			_settingTime4 = Convert.ToDateTime(SettingService.Read<string>(ResourceStrings.Get(1152)));
			_isTwoHub = _global.SecuUser.IsTwoHub;
			// Set to true before the mode branch, so the methods called next always see it as
			// true.
			_flag03 = true;
			// The two branches are exclusive. Settings mode never reads LoadSettings or
			// LoadModuleConfig, and the config path never reads InitExport.
			if (_useSettings)
			{
				InitExport();
			}
			else
			{
				LoadSettings();
				LoadModuleConfig();
			}
			// Runs on both paths, after whichever branch set up the configuration.
			PrepareExport();
			// Each table goes into its own field after PrepareExport, so table setup can depend on
			// state that the export preparation left.
			_table01 = CreateDetailTable();
			_table03 = CreateExportTable2();
			_table02 = CreateExportTable1();
			_table04 = CsvFile();
			_table05 = CreateExportTable3();
			_table06 = CreateExportTable4();
			_table07 = CreateExportTable5();
			_table08 = CreateExportTable6();
			_table09 = CreateSummaryTable();
			// The constructor never assigns _flag05 itself. Its value comes from the calls above,
			// or stays false.
			if (_flag05)
			{
				InitExportDailyStk();
			}
			// _flag07 is handled the same way as _flag05; if no earlier call set it,
			// InitExportHoldPosi is skipped.
			if (_flag07)
			{
				InitExportHoldPosi();
			}
			// The null check comes first, so a missing swap user skips the call instead of
			// throwing on SwapNodeType.
			if (_swapUser != null && _swapUser.SwapNodeType == SwapNodeType.Master)
			{
				GetSwapRelaData();
			}
			// The handler is attached before any Start call, so the first tick, one second after
			// start, already reaches OnTimerElapsed.
			_timer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
			_timer.Interval = 1000d;
			// In settings mode the timer always runs. On the config path it runs only when the
			// opened config lists a module whose key equals resource 136. With no modules, or
			// no match, no timed export happens, but the events below are still subscribed.
			if (_useSettings)
			{
				_timer.Start();
			}
			else
			{
				// The config is opened only on the non-settings path; settings mode never reads
				// it.
				Bribebex.Core.Config config = Bribebex.Core.Config.Open(ResourceStrings.Get(1228));
				if (config.Modules.Count > 0)
				{
					// Find returns null when no module matches. The predicate fetches resource 136
					// again for each module it checks.
					if (config.Modules.Find(item => item.Key == ResourceStrings.Get(136)) != null)
					{
						_timer.Start();
					}
				}
			}
			// Subscriptions come after the timer decision and before TaskList, so handlers
			// are registered before any processing begins.
			SubscribeEvents();
			// Called last, after every field, table and subscription is in place.
			TaskList();
		}

		/// <summary>
		/// Gets the event aggregator from IoC and registers this instance's handlers. It runs once,
		/// from the constructor.
		/// </summary>
		private void SubscribeEvents()
		{
			IEventAggregator eventAggregator = IoC.Get<IEventAggregator>(null);
			if (_useSettings)
			{
				// Only settings mode listens for configuration changes; the config path never
				// registers OnConfigChanged.
				eventAggregator.GetEvent<PubSubEvent<ConfigChangedMessage>>().Subscribe(new Action<ConfigChangedMessage>(this.OnConfigChanged));
			}
			// Login messages are subscribed in both modes.
			eventAggregator.GetEvent<PubSubEvent<UserLoginMessage>>().Subscribe(new Action<UserLoginMessage>(this.OnUserLogin));
			// The filter delivers only the deal pushes that the deal export writes (ExceptRevoke).
			// Other notice types never reach OnNotify.
			eventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Subscribe(new Action<NotifyMessage>(this.OnNotifyMessageReceived), notify => notify.NotificationType == NotificationType.Secu || notify.NotificationType == NotificationType.Futu || notify.NotificationType == NotificationType.Option || notify.NotificationType == NotificationType.Swap);
			// One handler for each entrust update type: security, futures, option, margin and
			// swap. Each is subscribed without a filter.
			eventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(new Action<SecuEntrustUpdateMessage>(this.OnSecuEntrustCallBack));
			eventAggregator.GetEvent<PubSubEvent<FutuEntrustUpdateMessage>>().Subscribe(new Action<FutuEntrustUpdateMessage>(this.OnFutuEntrustCallBack));
			eventAggregator.GetEvent<PubSubEvent<OptionEntrustUpdateMessage>>().Subscribe(new Action<OptionEntrustUpdateMessage>(this.OnOptionEntrustCallBack));
			eventAggregator.GetEvent<PubSubEvent<MarginEntrustUpdateMessage>>().Subscribe(new Action<MarginEntrustUpdateMessage>(this.OnMarginEntrustCallBack));
			eventAggregator.GetEvent<PubSubEvent<SwapEntrustUpdateMessage>>().Subscribe(new Action<SwapEntrustUpdateMessage>(this.OnSwapEntrustCallBack));
			eventAggregator.GetEvent<PubSubEvent<EntrustReplyMessage>>().Subscribe(new Action<EntrustReplyMessage>(this.OnEntrustReplyMessage));
			eventAggregator.GetEvent<PubSubEvent<AlgoBarEntrustReturnMessage>>().Subscribe(new Action<AlgoBarEntrustReturnMessage>(this.OnAlgoBarEntrustReturnMessage));
			// PostInitMessage is the last subscription made. A message published before this point
			// is not delivered to OnPostInit.
			eventAggregator.GetEvent<PubSubEvent<PostInitMessage>>().Subscribe(new Action<PostInitMessage>(this.OnPostInit));
		}
	}
}
