/*
 * Each test gets a fresh temporary folder, since xUnit builds a new instance per test, holding an
 * assembly that lists two parts, one in a subfolder, plus a drawing named like the assembly. Run
 * starts the built program through dotnet with that folder as working directory, returns both
 * output streams and fails on a nonzero exit code. AssertPacked then expects all four files side
 * by side in the target folder.
 */
using System.Diagnostics;
using Xunit;

namespace model_reader.Tests
{
    // Starts the built program, as it reads Environment.GetCommandLineArgs(), on an
    // assembly of two parts (one in a subfolder) and a drawing, written to a new folder.
    public class ProgramTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public ProgramTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.sldprt"), "part a");
            File.WriteAllText(Path.Combine(folder, "sub", "b.sldprt"), "part b");
            File.WriteAllText(Path.Combine(folder, "asm.slddrw"), "drawing");
            // Component paths are relative to the assembly's folder, so sub/b.sldprt resolves into
            // the subfolder.
            File.WriteAllText(Path.Combine(folder, "asm.sldasm"), "a.sldprt\nsub/b.sldprt\n");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private (string Out, string Error) Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "model_reader.dll"));
            args.ToList().ForEach(start.ArgumentList.Add);
            using var process = Process.Start(start);
            // Stderr is read asynchronously while stdout is read to the end, so neither pipe can
            // fill and block the child.
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return (output, error.Result);
        }

        private void AssertPacked(string target)
        {
            // GetFiles is not recursive, so b.sldprt is only found if packing dropped its
            // subfolder; sorting makes the comparison independent of listing order.
            string[] packed = Directory.GetFiles(Path.Combine(folder, target)).Select(Path.GetFileName).Order().ToArray();
            Assert.Equal(new[] { "a.sldprt", "asm.sldasm", "asm.slddrw", "b.sldprt" }, packed);
        }

        [Fact]
        public void PacksIntoTheGivenFolder()
        {
            string output = Run("asm.sldasm", "out", "--configuration", "Cfg2").Out;
            // The trailing space after "out" is expected exactly; line endings are normalized
            // first.
            Assert.Equal("Pack asm.sldasm to out \nConfig Cfg2\ntype 2\nOpen Config Default\n", output.ReplaceLineEndings("\n"));
            AssertPacked("out");
        }

        [Fact]
        public void PacksBesideTheModelByDefault()
        {
            Assert.Contains($"to {Path.Combine(folder, "asm_bom_.xlsx")}", Run("asm.sldasm").Out);
            AssertPacked("asm_bom_.xlsx");
        }

        [Fact]
        public void WrongOptionTypeIsReportedAndPackGoesOnWithType1()
        {
            var (output, error) = Run("asm.sldasm", "out", "--type", "x");
            Assert.Contains("Option 'type' is defined with a bad format.", error);
            Assert.Contains("type 1\n", output.ReplaceLineEndings("\n"));
            AssertPacked("out");
        }

        [Fact]
        public void HelpListsTheOptions()
        {
            string output = Run("help").Out;
            Assert.Contains("--configuration", output);
            Assert.EndsWith("--", output.TrimEnd());
        }
    }
}
