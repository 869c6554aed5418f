using System;
using Bribebex.WPF.Core;
using Xunit;

namespace PTrade.Tests.WPFCore
{
    public class DelegateCommandTests
    {
        [Fact]
        public void CommandRunsOnlyWhenItCanExecute()
        {
            var runs = 0;
            var allowed = false;
            var command = new DelegateCommand(() => runs++, () => allowed);

            command.Execute(null);
            allowed = true;
            command.Execute(null);

            Assert.Equal(1, runs);
            Assert.Throws<ArgumentNullException>(() => new DelegateCommand(null, () => true));
        }

        [Fact]
        public void TypedCommandPassesItsParameter()
        {
            string received = null;
            var command = new DelegateCommand<string>(s => received = s, s => s != "");

            Assert.False(command.CanExecute(""));
            command.Execute("600570");

            Assert.Equal("600570", received);
        }

        [Fact]
        public void ValueTypedCommandTakesANullParameterAsDefault()
        {
            // WPF asks CanExecute(null) before the CommandParameter binding resolves.
            var received = -1;
            var command = new DelegateCommand<int>(i => received = i, i => i >= 0);

            Assert.True(command.CanExecute(null));
            command.Execute(null);

            Assert.Equal(0, received);
        }
    }
}
