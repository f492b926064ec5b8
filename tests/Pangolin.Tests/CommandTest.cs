using System;
using System.Collections.Generic;
using Xunit;

namespace Pangolin.Tests
{
    public class CommandTest
    {
        [Fact]
        public void AListenerAddedTwiceHearsOnceAndHearsNothingOnceRemoved()
        {
            var command = new Command<int>();
            var heard = new List<int>();
            Action<int> listener = heard.Add;

            command.AddListener(listener);
            command.AddListener(listener);
            command.Fire(3);
            command.RemoveListener(listener);
            command.Fire(4);

            Assert.Equal(new[] { 3 }, heard);
        }
    }
}
