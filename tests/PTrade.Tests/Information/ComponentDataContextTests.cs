using System.Collections.Generic;
using QUABERIX.Adapter.ComponentData;
using QUABERIX.Common.Models;
using Xunit;

namespace PTrade.Tests.Information
{
    /// <summary>The component data adapter is created from its configured assembly and class.</summary>
    public class ComponentDataContextTests
    {
        public class RecordingAdapter : AbstractComponentDataAdapter
        {
            public bool Initialized { get; private set; }

            public override void Initialize()
            {
                Initialized = ComponentDataContext.ComponentDataAdapter == this;
            }

            public override void SubscribeQuote(object element, IList<QuoteCode> proKeys)
            {
            }
        }

        [Fact]
        public void TheNamedAdapterIsCreatedAndInitializedAndOtherClassesAreSkipped()
        {
            ComponentDataContext.InitializeComponentDataAdapter("PTrade.Tests", typeof(RecordingAdapter).FullName);
            var adapter = Assert.IsType<RecordingAdapter>(ComponentDataContext.ComponentDataAdapter);
            Assert.True(adapter.Initialized);

            ComponentDataContext.InitializeComponentDataAdapter("PTrade.Tests", typeof(ComponentDataContextTests).FullName);
            Assert.Same(adapter, ComponentDataContext.ComponentDataAdapter);
        }
    }
}
