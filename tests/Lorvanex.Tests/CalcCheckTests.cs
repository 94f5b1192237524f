using Lorvanex.UI;
using Xunit;

namespace Lorvanex.Tests
{
    public class CalcCheckTests
    {
        // The calculation check computes the mass flow of four data sets in turn, each from the
        // a/b coefficients of the 10 °C band holding its temperature.
        [Fact]
        public void MassFlowOfADataSetDoesNotDependOnTheSetBeforeIt()
        {
            var after45 = new FGM160Funcs.CcFgmParameters { CT_Temp = new double[] { 45, 35, 20, 20 } };
            var after35 = new FGM160Funcs.CcFgmParameters { CT_Temp = new double[] { 35, 35, 20, 20 } };

            after45.cc();
            after35.cc();

            Assert.True(after35.CAL_Qm[1] > 0);
            Assert.Equal(after35.CAL_Qm[1], after45.CAL_Qm[1], 9);
        }
    }
}
