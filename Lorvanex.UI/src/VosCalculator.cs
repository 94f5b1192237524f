using System;

namespace Lorvanex.UI
{
    /// <summary>
    /// Speed of sound of a gas from its temperature, for the zero-point calibration, where the
    /// meter's measured VOS is compared with the theoretical one. The ideal-gas relation
    /// c = sqrt(gamma · R · T / M) is used, with gamma taken at 20 °C and no pressure dependence.
    /// The constructor's gas number follows the gases the calculator lists (CalculatorLabel3..5):
    /// 1 nitrogen, 2 methane, 3 air. MainWindow builds it with 3, so the calculator gives the VOS
    /// of air, about 343 m/s at 20 °C.
    /// </summary>
    public class VosCalculator
    {
        private const double GasConstant = 8.314462618;     // J/(mol·K)

        // Molar mass in kg/mol and heat capacity ratio, indexed by the gas number.
        private static readonly double[] MolarMass = { 0, 0.0280134, 0.016043, 0.0289647 };
        private static readonly double[] Gamma = { 0, 1.400, 1.304, 1.400 };

        private readonly int gas;

        public VosCalculator(int gas)
        {
            if (gas < 1 || gas >= MolarMass.Length)
                throw new ArgumentOutOfRangeException(nameof(gas));
            this.gas = gas;
        }

        /// <summary>
        /// Returns the speed of sound in m/s at the given temperature in °C.
        /// </summary>
        public float RecalculateSpeedOfSound(float temperatureC)
        {
            return (float)Math.Sqrt(Gamma[gas] * GasConstant * (temperatureC + 273.15) / MolarMass[gas]);
        }
    }
}
