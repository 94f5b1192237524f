using System;
using System.IO;
using Lorvanex.UI;
using Xunit;

namespace Lorvanex.Tests
{
    public class CalBoxTests
    {
        // StateMemory.CreateFile and AddParameter show a MessageBox on failure, so they cannot run
        // without WPF; the file is written here as CreateFile and AddParameter write it.
        [Fact]
        public void StateFileGivesBackTheSessionFoldersAndValues()
        {
            string dir = Path.Combine(Path.GetTempPath(), "calboxstate-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "state.txt");
            File.WriteAllText(file, "outputFolderTemp@C:\\app\\Temp\\20240101_101010\\\r\n" +
                                    "outputFolder@D:\\site\\\r\n" +
                                    "cableLength@12.5@calibration@float\r\n" +
                                    "cableLength@20@calibration@float\r\n");
            var state = new StateMemory(new Logger(Path.Combine(dir, "log.txt")), dir);
            state.SetFilePath(file);

            // "outputFolder" is also found in the temp line; the later line must win.
            Assert.Equal("D:\\site\\", state.GetOutputFolderPath());
            Assert.Equal("C:\\app\\Temp\\20240101_101010\\", state.GetTempFolderPath());
            Assert.Equal(20, state.GetParameterValueFloat("cableLength", "calibration", "float"));
            Assert.Equal(-1, state.GetParameterValueDouble("cableLength", "other", "float"));
            Directory.Delete(dir, true);
        }

        // The steps that save the meter's and the Zero Cal Box's values check each value read
        // from the device against the one in the file with areEqual(read, saved): a read far
        // above the saved value, or against a saved zero, differs.
        [Fact]
        public void ReadValueFarAboveTheSavedOneOrASavedZeroIsNotTakenAsEqual()
        {
            string log = Path.Combine(Path.GetTempPath(), "areequal-" + Guid.NewGuid() + ".txt");
            var logger = new Logger(log);
            Assert.True(FGM160Funcs.areEqual(logger, 100.1f, 100f));
            Assert.False(FGM160Funcs.areEqual(logger, 200f, 100f));
            Assert.False(FGM160Funcs.areEqual(logger, 1f, 0f));
            File.Delete(log);
        }
    }
}
