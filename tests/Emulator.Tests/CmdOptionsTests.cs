/*
 * Checks how CmdOptions reads the emulator's command line. "memsave" sets EmulMemSaveOption
 * wherever it appears. "-t" turns on the functional test only when it is followed by an existing
 * folder, which is then reported as FunctionalTestFolder; otherwise that folder is empty.
 */
using System.IO;

using _151_MFC_Emulator;
using Xunit;

namespace Emulator.Tests
{
    public class CmdOptionsTests
    {
        // "{dir}" stands for a folder that exists.
        [Theory]
        [InlineData(new[] { "memsave" }, true, false)]
        [InlineData(new[] { "-t", "{dir}" }, false, true)]
        [InlineData(new[] { "-t", "{dir}", "memsave" }, true, true)]
        [InlineData(new[] { "memsave", "-t", "{dir}" }, true, true)]
        [InlineData(new[] { "-t", "/no/such/folder" }, false, false)]
        [InlineData(new[] { "-t" }, false, false)]
        [InlineData(new[] { "-t", "memsave" }, true, false)]
        public void Options(string[] args, bool memSave, bool test)
        {
            // The temporary folder is used because it is sure to exist.
            string dir = Path.GetTempPath();
            for (int i = 0; i < args.Length; ++i)
                args[i] = args[i].Replace("{dir}", dir);

            var opts = new CmdOptions(args);

            Assert.Equal(memSave, opts.EmulMemSaveOption);
            Assert.Equal(test, opts.FunctionalTestRequired);
            Assert.Equal(test ? dir : string.Empty, opts.FunctionalTestFolder);
        }
    }
}
