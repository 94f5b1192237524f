using Lorvanex.UI;
using Xunit;

namespace Lorvanex.Tests
{
    public class VosCalculatorTests
    {
        [Fact]
        public void SpeedOfSoundOfTheCalibrationGasFollowsTheTemperature()
        {
            // MainWindow builds the calculator with gas 3 (air, CalculatorLabel5): about 343 m/s at
            // 20 °C, rising with the square root of the absolute temperature.
            var calculator = new VosCalculator(3);

            Assert.Equal(343.2, calculator.RecalculateSpeedOfSound(20f), 1);
            Assert.Equal(calculator.RecalculateSpeedOfSound(20f) * System.Math.Sqrt(373.15 / 293.15),
                calculator.RecalculateSpeedOfSound(100f), 2);
        }
    }
}
