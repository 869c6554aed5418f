/*
 * Exposes a native message factory through the SDK's IHsComMessageFactory interface. Every lookup
 * passes its arguments unchanged to the wrapped native factory and returns its result. Only
 * GetESBMsg does more: it wraps the native message in an HsCommMessage.
 */
namespace H5MessageFactory
{
    class HsComMessageFactoryAdapter : Alnonex.H5.SDK.IHsComMessageFactory
    {

        /// <summary>
        /// Native factory supplied at construction. Every member reads it and none replaces it.
        /// </summary>
        h5sdkCSharp.CH5IHsComMessageFactory msgFactory;

        internal HsComMessageFactoryAdapter(h5sdkCSharp.CH5IHsComMessageFactory msgFactory)
        {
            this.msgFactory = msgFactory;
        }

        public Alnonex.H5.SDK.IHsCommMessage GetESBMsg()
        {
            // A null from the native factory is returned as null rather than wrapped, so callers
            // must check the result.
            h5sdkCSharp.CH5IHsCommMessage mesg = msgFactory.GetESBMsg();

            if (mesg != null)
            {
                return new Alnonex.H5.SDK.HsCommMessage(mesg);
            }

            return null;
        }

        public string GetFieldNameByID(int nMsgID, int nFieldID)
        {
            return msgFactory.GetFieldNameByID(nMsgID, nFieldID);
        }

        public int GetFieldIDByName(string sFieldName, int nMsgFuncNo)
        {
            return msgFactory.GetFieldIDByName(sFieldName, nMsgFuncNo);
        }

        public int GetFieldType(int nMsgFuncNo, int nFieldID)
        { 
            return msgFactory.GetFieldType(nMsgFuncNo, nFieldID);
        }

        public int GetElementType(int nMsgFuncNo, int nFieldID, int nIndex)
        {
            return msgFactory.GetElementType(nMsgFuncNo, nFieldID, nIndex);
        }

        public string GetFuncNameByID(int nMsgFuncNo, int nFieldID, int nServerType)
        {
            return msgFactory.GetFuncNameByID(nMsgFuncNo, nFieldID, nServerType);
        }


        public string GetFuncNote(int nMsgFuncNo, int nFieldId, int nServerType)
        {
            return msgFactory.GetFuncNote(nMsgFuncNo, nFieldId, nServerType);
        }
    }


}
