/*
 * Defines bindable models for an information view: a general news or info item, three fund-flow
 * shapes and a news block with a display brush. Every type derives from ViewModelBase and reads
 * and writes each property through GetValue and SetValue with a lambda that names the property.
 * Storage and any change notification therefore come from that base class rather than from fields
 * here. None of the models computes one property from another, so the code that builds them sets
 * each value.
 */
using System;
using TORREBEX.WPF.Core;
using System.ComponentModel;
using System.Windows.Media;

namespace QUABERIX.Component.Information
{
    public class InformationModel : ViewModelBase
    {
        public InformationModel()
        {
         
        }

        /// <summary>
        /// The two constructors differ in where the DateTime sits: (string, string, string,
        /// DateTime) builds a content item and sets Title, Content, Source and Time. Properties not
        /// passed stay at their defaults.
        /// </summary>
        public InformationModel(string title, string content, string source, DateTime time)
        {
            this.Title = title;
            this.Content = content;
            this.Source = source;
            this.Time = time;
        }

        /// <summary>
        /// A call such as ("a", "b", time, "c") resolves to this overload, so URL becomes "b" and
        /// Type "c" while Content and Source stay unset.
        /// </summary>
        public InformationModel(string title, string url, DateTime time, string type)
        {
            this.Title = title;
            this.URL = url;
            this.Time = time;
            this.Type = type;
        }

        public string Title
        {
            get { return GetValue(() => Title); }
            set { SetValue(() => Title, value); }
        }

        public string Type
        {
            get { return GetValue(() => Type); }
            set { SetValue(() => Type, value); }
        }
        
        public string Content
        {
            get { return GetValue(() => Content); }
            set { SetValue(() => Content, value); }
        }

        public string Source
        {
            get { return GetValue(() => Source); }
            set { SetValue(() => Source, value); }
        }

        /// <summary>
        /// SourceToolTip is separate from Source, and neither constructor sets it.
        /// </summary>
        public string SourceToolTip
        {
            get { return GetValue(() => SourceToolTip); }
            set { SetValue(() => SourceToolTip, value); }
        }

        /// <summary>
        /// Time is a DateTime while Date is a string; they are independent and nothing keeps them
        /// in step.
        /// </summary>
        public DateTime Time
        {
            get { return GetValue(() => Time); }
            set { SetValue(() => Time, value); }
        }

        public string URL
        {
            get { return GetValue(() => URL); }
            set { SetValue(() => URL, value); }
        }

        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        public string Date
        {
            get { return GetValue(() => Date); }
            set { SetValue(() => Date, value); }
        }

        public string ProdCode
        {
            get { return GetValue(() => ProdCode); }
            set { SetValue(() => ProdCode, value); }
        }

        public string ID
        {
            get { return GetValue(() => ID); }
            set { SetValue(() => ID, value); }
        }

        public string SourceName
        {
            get { return GetValue(() => SourceName); }
            set { SetValue(() => SourceName, value); }
        }
    }

    /// <summary>
    /// Holds inflow, outflow and net figures as strings plus a direction. Nothing here computes the
    /// net figure or the direction from the flows, so the caller sets all four.
    /// </summary>
    public class FundFlowModel : ViewModelBase
    {
        public string TurnoverIn
        {
            get { return GetValue(() => TurnoverIn); }
            set { SetValue(() => TurnoverIn, value); }
        }

        public string TurnoverOut
        {
            get { return GetValue(() => TurnoverOut); }
            set { SetValue(() => TurnoverOut, value); }
        }

        public string TurnoverWorth
        {
            get { return GetValue(() => TurnoverWorth); }
            set { SetValue(() => TurnoverWorth, value); }
        }

        public InOutDirection Direction
        {
            get { return GetValue(() => Direction); }
            set { SetValue(() => Direction, value); }

        }

        public FundFlowModel()
        { }
    }


    /// <summary>
    /// Direction and DirectionWorth are two separate InOutDirection values, set independently of
    /// each other and of the string figures.
    /// </summary>
    public class FundFlowMultiModel : ViewModelBase
    {
        public string MainWorthIn
        {
            get { return GetValue(() => MainWorthIn); }
            set { SetValue(() => MainWorthIn, value); }
        }

        public string MainWorthAmount
        {
            get { return GetValue(() => MainWorthAmount); }
            set { SetValue(() => MainWorthAmount, value); }
        }

        public InOutDirection Direction
        {
            get { return GetValue(() => Direction); }
            set { SetValue(() => Direction, value); }
        }

        public InOutDirection DirectionWorth
        {
            get { return GetValue(() => DirectionWorth); }
            set { SetValue(() => DirectionWorth, value); }
        }

        public FundFlowMultiModel()
        { }
    }

    /// <summary>
    /// ColumnHeight is the only numeric property. Nothing here derives it from MainWorthIn, so
    /// whoever builds the column must set both.
    /// </summary>
    public class FundFlowColumnModel : ViewModelBase
    {
        public string MainWorthIn
        {
            get { return GetValue(() => MainWorthIn); }
            set { SetValue(() => MainWorthIn, value); }
        }

        public string Date
        {
            get { return GetValue(() => Date); }
            set { SetValue(() => Date, value); }
        }

        public double ColumnHeight
        {
            get { return GetValue(() => ColumnHeight); }
            set { SetValue(() => ColumnHeight, value); }
        }

        public InOutDirection Direction
        {
            get { return GetValue(() => Direction); }
            set { SetValue(() => Direction, value); }
        }

        public FundFlowColumnModel()
        { }
    }

    /// <summary>
    /// Holds one news line: its text, its link, and the Brush used to draw it.
    /// </summary>
    public class NewsBlock :ViewModelBase, INotifyPropertyChanged
    {
        public Brush CurrentInfoBrush
        {
            get { return GetValue(() => CurrentInfoBrush); }
            set { SetValue(() => CurrentInfoBrush, value); }
        }

        public string Info
        {
            get { return GetValue(() => Info); }
            set { SetValue(() => Info, value); }
        }

        public string URL
        {
            get { return GetValue(() => URL); }
            set { SetValue(() => URL, value); }
        }


        public NewsBlock()
        {

        }

    }
}
