using System.Collections.Generic;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.TorrebexWPF
{
    // View models bind buttons to RelayCommand<T>; the command parameter that XAML hands over
    // (often a string) reaches the action converted to T, and CanExecute asks the predicate.
    public class RelayCommandTests
    {
        [Fact]
        public void ParameterIsConvertedToTheCommandType()
        {
            var received = new List<int>();
            var command = new RelayCommand<int>(received.Add, v => v > 0);

            command.Execute("5");

            Assert.Equal(new[] { 5 }, received);
            Assert.False(command.CanExecute("0"));
            Assert.True(command.CanExecute(3));
        }

        [Fact]
        public void PlainCommandRunsItsActionWhateverTheParameter()
        {
            int runs = 0;
            var command = new RelayCommand(() => runs++);

            command.Execute(null);
            command.Execute("ignored");

            Assert.Equal(2, runs);
            Assert.True(command.CanExecute(null));
        }
    }
}
