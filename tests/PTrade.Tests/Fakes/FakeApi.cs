using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace PTrade.Tests.Fakes
{
    // A counter API for the tests: each call is answered by the test's function from the called
    // member's name and arguments (null for the members the test does not answer).
    internal sealed class FakeApi<TApi> : RealProxy where TApi : class
    {
        private readonly Func<string, object[], object> answer;

        public FakeApi(Func<string, object[], object> answer) : base(typeof(TApi))
        {
            this.answer = answer;
        }

        public TApi Api => (TApi)GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            return new ReturnMessage(answer(call.MethodName, call.InArgs), null, 0, call.LogicalCallContext, call);
        }
    }
}
