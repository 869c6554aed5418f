using System.Collections.Generic;
using Bribebex.WPF.Core;
using Xunit;

namespace PTrade.Tests.WPFCore
{
    public class BindableBaseTests
    {
        private class Model : BindableBase
        {
            public int Changes;

            public string Code
            {
                get { return GetValue(() => Code); }
                set { SetValue(() => Code, value, () => Changes++); }
            }
        }

        [Fact]
        public void SetValueNotifiesOnlyWhenTheValueChanges()
        {
            var model = new Model();
            var names = new List<string>();
            model.PropertyChanged += (s, e) => names.Add(e.PropertyName);

            model.Code = "600570";
            model.Code = "600570";

            Assert.Equal("600570", model.Code);
            Assert.Equal(new[] { "Code" }, names);
            Assert.Equal(1, model.Changes);
        }
    }
}
