using System;
using System.Collections.Generic;
using System.Threading;
using QUABERIX.Common.Models;

namespace QUABERIX.Adapter.ComponentData
{
    /// <summary>
    /// Subscribe component data API
    /// </summary>
    public abstract class AbstractComponentDataAdapter
    {
        #region Property

        /// <summary>
        /// Plain backing field with no change notification; the value is whatever was last
        /// assigned.
        /// </summary>
        private BasicDataType _keyboardWizardDataType;
        // Get or set keyboard data type
        public BasicDataType KeyboardWizardDataType
        {
            get { return _keyboardWizardDataType; }
            set { _keyboardWizardDataType = value; }
        }

        /// <summary>
        /// Starts null and is never filled here, so callers must check for null until a provider or
        /// other code assigns it.
        /// </summary>
        private Dictionary<ComponentDataBlock, long> _blockTypePairs = null;
        /// <summary>
        /// Key: the component data block
        /// Value: the type id
        /// </summary>
        public Dictionary<ComponentDataBlock, long> BlockTypePairs
        {
            get { return _blockTypePairs; }
            set { _blockTypePairs = value; }
        }

        /// <summary>
        /// Starts null like BlockTypePairs; a provider is expected to assign the list before it is
        /// read.
        /// </summary>
        private List<IndexMappingSector> _indexSectors = null;
        /// <summary>
        /// Index category mapping sectors
        /// </summary>
        public List<IndexMappingSector> IndexSectors
        {
            get { return _indexSectors; }
            set { _indexSectors = value; }
        }

        #endregion

        #region Initializations

        /// <summary>
        /// Initialize task adapter
        /// </summary>
        public abstract void Initialize();

        #endregion

        #region Subscribe quote prices

        /// <summary>
        /// Subscribe the list of quote data
        /// </summary>
        /// <param name="element"></param>
        /// <param name="proKeys"></param>
        public abstract void SubscribeQuote(object element, IList<QuoteCode> proKeys);

        #endregion

        #region Query components
        /// <summary>
        /// Get future product constituent
        /// </summary>
        /// <param name="productType"></param>
        /// <returns></returns>
        public virtual List<QuoteSnapshot> GetFutureProductConstituent(FutureProductType productType)
        {
            // Each default query returns a new empty list, so callers can iterate the result
            // without a null check even when no provider overrides it.
            return new List<QuoteSnapshot>();
        }

        /// <summary>
        /// Get future product constituent
        /// </summary>
        /// <param name="productType"></param>
        /// <returns></returns>
        public virtual List<QuoteSnapshot> GetGlobalCommodityProductConstituent(FutureProductType productType)
        {
            return new List<QuoteSnapshot>();
        }

        /// <summary>
        /// Get global future product constituent
        /// </summary>
        /// <param name="productType"></param>
        /// <returns></returns>
        public virtual List<QuoteSnapshot> GetGlobalFutureProductConstituent(GlobalFutureProductType productType)
        {
            return new List<QuoteSnapshot>();
        }

        /// <summary>
        /// Get global index constituent
        /// </summary>
        /// <param name="indexType"></param>
        /// <returns></returns>
        public virtual List<QuoteSnapshot> GetGlobalIndexConstituent(GlobalIndexType indexType)
        {
            return new List<QuoteSnapshot>();
        }

        /// <summary>
        /// Get all global indexes
        /// </summary>
        /// <returns></returns>
        public virtual List<QuoteSnapshot> GetAllGlobalIndex()
        {
            return new List<QuoteSnapshot>();
        }

        /// <summary>
        /// Get stock index categories according to the index type
        /// </summary>
        /// <param name="indexType"></param>
        /// <returns></returns>
        public virtual List<StockIndexCategory> GetStockIndexCategory(StockIndexType indexType)
        {
            return new List<StockIndexCategory>();
        }

        /// <summary>
        /// Get mapping quote code list by stock index and category
        /// </summary>
        /// <param name="indexType"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public virtual List<QuoteCode> GetStockIndexConstituent(StockIndexType indexType, StockIndexCategory category)
        {
            return new List<QuoteCode>();
        }

        /// <summary>
        /// Query keyborad data(preName and shortcuts)，only query components results
        /// </summary>
        /// <param name="searchStr"></param>
        /// <param name="maxCount"></param>
        /// <param name="filterTypeCodes"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public virtual List<QuoteSnapshot> GetKeyboradWizardData(string searchStr, int maxCount = 20,
            IList<string> filterTypeCodes = null, IList<string> outsideMarketTypeCodes = null,
            IList<string> outsideFuturesByChars = null, bool queryPreName = false, bool queryShortCuts = false, CancellationToken? token = null)
        {
            // Default search ignores every filter and the token and finds nothing; maxCount of 20
            // applies only where an override honours it.
            return new List<QuoteSnapshot>();
        }

        /// <summary>
        /// Set QuoteSnapshot match index info
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="searchStr"></param>
        /// <param name="isAllNumber"></param>        
        public virtual void SetQuoteSnapshotMatchIndex(QuoteSnapshot snapshot,
            string searchStr, bool isAllNumber, int maxValue)
        {
        }

        /// <summary>
        /// Get component block info
        /// </summary>
        /// <param name="blockId">Block ID</param>
        /// <returns>Block info</returns>
        public virtual ComponentBlockInfo GetBlockInfo(long blockId)
        {
            // Unlike the list queries, this default returns null, so callers must test for null
            // before reading block info.
            return null;
        }

        /// <summary>
        /// Use parent block ID, get the child ComponentBlockInfo.
        /// paramète isLevel equals true，To distinguish which ComponentBlockInfo belong to which tree
        /// </summary>
        /// <param name="blockId">父板块ID</param>
        /// <param name="isLevel">Is it Tree，Need to distinguish。Value True as query tree</param>
        /// <returns>Child ComponentBlockInfo list</returns>
        public virtual IList<ComponentBlockInfo> GetChildBlock(long blockId, bool isLevel=false)
        {
            // Default gives an empty child list for any blockId, whether isLevel is true or false.
            return new List<ComponentBlockInfo>();
        }

        /// <summary>
        /// Get QuoteSnapshot list by block id
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public virtual IList<QuoteSnapshot> GetProductsByBlockId(long blockId)
        {
            // An unknown or unsupported block id yields an empty list here, not an exception.
            return new List<QuoteSnapshot>();
        }

        /// <summary>
        /// Get component data index
        /// </summary>
        /// <param name="quoteCode"></param>
        /// <returns></returns>
        public virtual IList<QuoteSnapshot> GetIndexConstinuent(QuoteCode quoteCode)
        {
            return new List<QuoteSnapshot>();
        }

        /// <summary>
        /// Get the product list of the specified market
        /// </summary>
        /// <param name="mic"></param>
        /// <returns></returns>
        public virtual List<QuoteSnapshot> GetProductListByMic(string mic)
        {
            // The mic string is not checked; null or empty gives the same empty list as any other
            // value.
            return new List<QuoteSnapshot>();
        }
        #endregion
    }
}
