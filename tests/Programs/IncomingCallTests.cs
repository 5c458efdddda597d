using System.IO;
using Xunit;

namespace ELVAZO.Tests.Programs
{
    public class IncomingCallTests
    {
        [Theory]
        [InlineData("0301234567")]
        [InlineData("1234567")]
        [InlineData("123 45 67")]
        public void WritesTheCallInProgramFileAndOpensIt(string number)
        {
            var temp = ProgramRunner.NewFolder();
            var opened = ProgramRunner.FakeDesktop(temp);

            string output;
            Assert.True(ProgramRunner.Run("IncomingCall.exe", number, temp, out output) == 0, output);

            var file = Path.Combine(temp, "call-in.elvazoPgm");
            Assert.Equal("PGAAGCTELQ-300-1234567" + new string(' ', 21) + "-", File.ReadAllText(file));
            for (var i = 0; i < 50 && !File.Exists(opened); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Equal(file, File.ReadAllText(opened).Trim());
        }
    }
}
