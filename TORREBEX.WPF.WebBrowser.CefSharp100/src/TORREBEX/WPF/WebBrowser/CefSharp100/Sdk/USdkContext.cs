/*
 * Pairs an identifier, -1 by default, with a new EventEmitter that each context creates for
 * itself.
 */
namespace TORREBEX.WPF.WebBrowser.CefSharp100.Sdk;

public class USdkContext : TORREBEX.WPF.Core.IUSdkContext
{
    private readonly int _identifier;
    private readonly TORREBEX.WPF.Core.IEventEmitter _emitter;

    public USdkContext(int identifier = -1)
    {
        _emitter = new EventEmitter();
        _identifier = identifier;
    }

    public int Identifier => _identifier;
    public TORREBEX.WPF.Core.IEventEmitter Emitter => _emitter;
}
