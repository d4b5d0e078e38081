using System;
using System.Collections.Generic;
using System.Linq;

using _151_MFC_Emulator;
using Xunit;

namespace Emulator.Tests
{
    /// <summary>
    /// The port configuration the core writes to the config pipe: per group (Input, InOut, Other) a
    /// count byte, then per port a state byte, a name length byte and the cp1251 name.
    /// </summary>
    public class ConfigurationParserTests
    {
        private static byte[] __Config(string[] input, string[] inOut, string[] other)
        {
            var data = new List<byte>();
            foreach (var group in new[] { input, inOut, other })
            {
                data.Add((byte)group.Length);
                foreach (string name in group)
                {
                    data.Add((byte)(Port.State.InputActive | Port.State.OutputActive));
                    data.Add((byte)name.Length);
                    data.AddRange(_151_MFC_Emulator.Encoder.Default.GetBytes(name));
                }
            }
            return data.ToArray();
        }

        private static readonly byte[] Sample = __Config(new[] { "In1" }, new[] { "Канал1", "Ch2" }, new string[0]);

        [Fact]
        public void Partial_AsksForNoMoreThanTheRestAndCompletes()
        {
            for (int split = 1; split < Sample.Length; ++split)
            {
                var buffer = new MfcConfiguration.SmartBuffer(1024);
                MfcConfiguration cfg = null;

                buffer.Add(Sample, 0, split);
                Assert.False(buffer.TryExtractConfiguration(ref cfg, out int missing));
                // The config manager reads exactly this many bytes next; more would wait for data
                // that never comes.
                Assert.InRange(missing, 1, Sample.Length - split);

                buffer.Add(Sample, split, Sample.Length - split);
                Assert.True(buffer.TryExtractConfiguration(ref cfg, out missing));
                Assert.Equal(new[] { "Канал1", "Ch2" }, cfg.InOut.PortConfiguration.Select(p => p.Name));
                Assert.True(buffer.IsEmpty);
            }
        }

        [Fact]
        public void MoreThanOne_EachExtractedInTurn()
        {
            byte[] second = __Config(new string[0], new[] { "A" }, new[] { "B", "C" });
            var buffer = new MfcConfiguration.SmartBuffer(1024);
            buffer.Add(Sample.Concat(second).ToArray(), 0, Sample.Length + second.Length);

            MfcConfiguration first = null, next = null;
            Assert.True(buffer.TryExtractConfiguration(ref first, out _));
            Assert.Equal(3, first.TotalInputs);
            Assert.True(buffer.TryExtractConfiguration(ref next, out _));
            Assert.Equal(new[] { 0, 1, 2 }, new[] { next.Input.Count, next.InOut.Count, next.Other.Count });
            Assert.Equal(3, next.TotalOutputs);
            Assert.True(buffer.IsEmpty);
        }

        [Fact]
        public void BeyondBufferCapacity_Throws()
        {
            // The config manager turns this into "Invalid core configuration!" and stops the core.
            byte[] big = __Config(Enumerable.Range(0, 20).Select(i => new string('x', 60)).ToArray(), new string[0], new string[0]);
            var buffer = new MfcConfiguration.SmartBuffer(1024);
            Assert.ThrowsAny<ArgumentException>(() => buffer.Add(big, 0, big.Length));
        }
    }
}
