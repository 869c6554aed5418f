using System;
using System.Collections.Generic;
using System.IO;
using Bribebex.PTrade.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // The screens keep their user files through DataHelper, many under a bare file name in the
    // program's folder (017's trade units, 019's basket components, 022's share limits).
    public class DataHelperTests
    {
        [Fact]
        public void AUserFileSavedUnderABareNameIsReadBack()
        {
            var name = "DataHelperTests-" + Guid.NewGuid().ToString("N") + ".json";
            try
            {
                Assert.True(DataHelper.SaveUserJsonData(name, new List<int> { 1, 2 }));
                Assert.Equal(new[] { 1, 2 }, DataHelper.LoadUserJsonData<List<int>>(name));
                Assert.True(DataHelper.SaveUserXMLData(name, new List<int> { 3 }));
                Assert.Equal(new[] { 3 }, DataHelper.LoadUserXMLData<List<int>>(name));
            }
            finally
            {
                File.Delete(name);
            }
        }
    }
}
