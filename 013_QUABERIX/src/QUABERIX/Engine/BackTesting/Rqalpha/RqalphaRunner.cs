using Newtonsoft.Json;
using Python.Runtime;
using System.Dynamic;

namespace QUABERIX.Engine.BackTesting.Rqalpha
{
    public partial class RqalphaRunner
    {
    }
}
