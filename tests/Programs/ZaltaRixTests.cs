using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
using Xunit;

namespace ELVAZO.Tests.Programs
{
    public class ZaltaRixTests
    {
        [Fact]
        public void RunsTheMainOfTheProgramBesideItAndReturnsItsExitCode()
        {
            var exe = Path.Combine(ProgramRunner.OutputDir, "SmallProgram.exe");
            var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = exe };
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "class P { public static int Main(string[] args) { System.Console.Write(string.Join(\"|\", args)); return 40 + args.Length; } }");
            Assert.Empty(result.Errors);

            string output;
            var exitCode = ProgramRunner.Run("ZaltaRix.exe", "SmallProgram.exe one two", ProgramRunner.NewFolder(), out output);

            Assert.Equal(42, exitCode);
            Assert.Equal("one|two", output);
        }
    }
}
