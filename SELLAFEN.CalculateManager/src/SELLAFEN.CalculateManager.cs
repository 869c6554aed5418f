/*
 * Defines the shared vocabulary for option calculation: enums for option side, exercise style,
 * pricing model, error codes, volatility kinds and estimators, plus the contracts that use them.
 * An IOptionCalc is handed an IOptionPricing through SetPricingModel, and its pricing, Greek and
 * implied-volatility methods take spot S, strike K, rate r, yield d, volatility sigma and time t.
 * Results are read back through the Greek properties and the Error code.
 */
namespace SELLAFEN.CalculateManager
{
	public enum BuildORCloseGroup
	{
		Normal,
		Build,
		Close
	}

	/// <summary>
	/// NO_ERR takes the implicit value 0 and every failure code is negative, so a check for a value
	/// below zero catches any error.
	/// </summary>
	public enum ErrorType
	{
		NO_ERR,
		INVALID_OPTION_INFO = -1,
		INVALID_OPTION_PRICE = -2,
		INVALID_MATURITY_TIME = -3,
		CALCULATION_ERR = -4
	}

	public interface IOptionCalc
	{
		double Delta { get; }

		double Gamma { get; }

		double Vega { get; }

		double Theta { get; }

		double Rho { get; }

		double Vanna { get; }

		double Vomma { get; }

		double Psi { get; }

		ErrorType Error { get; }

		void SetPricingModel(IOptionPricing model);

		double GetInnerValue(double S, double K, OptionType type);

		/// <summary>
		/// When the caller leaves epsilon out, the default of 0.001 is used.
		/// </summary>
		double GetTheroeticalPrice(double S, double K, double r, double d, double sigma, double t, OptionType type, double epsilon = 0.001);

		double UpdateGreeks(double S, double K, double r, double d, double sigma, double t, OptionType type);

		double GetIV(double optionPrice, double S, double K, double r, double d, double t, OptionType type, double epsilon);

		double GetTimeValue(double optionPrice, double S, double K, OptionType type);

		double GetPNL(double optionPrice, double S, double K, OptionType type);

		System.Collections.Generic.List<double> GetOtherIVs(System.Collections.Generic.List<double> prices, double iv);
	}

	public interface IOptionPricing
	{
		/// <summary>
		/// maxIteration is 500 unless the caller passes another limit.
		/// </summary>
		double CalcOptionPrice(double S, double K, double r, double d, double sigma, double t, OptionType type, double epsilon, int maxIteration = 500);
	}

	public interface IRealizedVol
	{
		/// <summary>
		/// The four price series are passed as separate lists, with period as the window length;
		/// tradingDays is 365 unless given.
		/// </summary>
		System.Collections.Generic.List<double> CalcRV(System.Collections.Generic.List<double> open, System.Collections.Generic.List<double> close, System.Collections.Generic.List<double> high, System.Collections.Generic.List<double> low, int period, int tradingDays = 365);
	}

	public enum IVEstimator
	{
		BISECTION,
		NEWTON,
		SIMPLEBISECTION
	}

	public enum IVType
	{
		/// <summary>
		/// The Description attributes carry the display labels shown for each member.
		/// </summary>
		[System.ComponentModel.Description("理论隐含波动率")]
		THEORETICAL_IV,
		[System.ComponentModel.Description("标的10日已实现波动率")]
		SUBJECT_HV10,
		[System.ComponentModel.Description("标的20日已实现波动率")]
		SUBJECT_HV20,
		[System.ComponentModel.Description("标的45日已实现波动率")]
		SUBJECT_HV45,
		[System.ComponentModel.Description("标的60日已实现波动率")]
		SUBJECT_HV60
	}

	public enum LFHVEstimator
	{
		[System.ComponentModel.Description("Close to Close")]
		CC,
		[System.ComponentModel.Description("Parkinson (1980)")]
		PARKINSON,
		[System.ComponentModel.Description("Garman and Klass (1980)")]
		GARMAN_KLASS,
		[System.ComponentModel.Description("Rogers-Satchell Estimator (1991)")]
		ROGERS_SATCHELL,
		[System.ComponentModel.Description("GK-Yang-Zhang Estimator (2000)")]
		GK_YANG_ZHANG,
		[System.ComponentModel.Description("Yang-Zhang Estimator (2000)")]
		YANG_ZHANG
	}

	public delegate void OnOptionCalcFinishedEventHandler();

	/// <summary>
	/// Handlers receive the sender, a string key and the event data.
	/// </summary>
	public delegate void OnOptionPublishEventHandler(object sender, string key, CMOptionEventArgs arg);

	public enum OptionManagerEventNo
	{
		/// <summary>
		/// HOLD follows on implicitly as 2.
		/// </summary>
		EVENTNO_OPTIONMANAGER_SNAPSHOT = 1,
		EVENTNO_OPTIONMANAGER_HOLD
	}

	public enum OptionStyle
	{
		EUROPEAN,
		AMERICAN
	}

	public enum OptionType
	{
		[System.ComponentModel.Description("看涨")]
		CALL,
		[System.ComponentModel.Description("看跌")]
		PUT
	}

	public enum PricingModel
	{
		/// <summary>
		/// Numbering starts at 1, so BAW is 2 and default(PricingModel), which is 0, matches no
		/// named member.
		/// </summary>
		BSM = 1,
		BAW
	}
}
namespace ImpliedVolatility
{
	internal interface IImpliedVolatilitySolver
	{
		/// <summary>
		/// The pricing model is passed in on each call, so a single solver can be used with either
		/// BSM or BAW pricing.
		/// </summary>
		double CalcIV(global::SELLAFEN.CalculateManager.IOptionPricing pricing, double optionPrice, double S, double K, double r, double d, double t, global::SELLAFEN.CalculateManager.OptionType type, double epsilon, int maxIteration = 500);
	}
}
