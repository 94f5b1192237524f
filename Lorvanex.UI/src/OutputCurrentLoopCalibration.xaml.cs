/*
 * Drives a calibration panel for six current-loop output channels, each with ten set-point text
 * boxes (five with a _b suffix and five with _a, for 4, 8, 12, 16 and 20) plus scale and offset
 * boxes. A channel's set button sends its index 1 to 6 into SetNewScaleAndOffset. That method
 * reads the five _b boxes through GetYValues, fits a least-squares line with GetACoefficient and
 * GetBCoefficient, and hands the slope and intercept to SetScaleAndOffset. Pressing Shift makes
 * RefreshCurrentTextbox find the focused set-point box, derive its channel and set point, and pass
 * them to SetValue. No state is kept beyond the controls the XAML declares, which every method
 * reads or writes directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for OutputCurrentLoopCalibration.xaml
    /// </summary>
    public partial class OutputCurrentLoopCalibration : UserControl
    {
        /// <summary>
        /// InitializeComponent creates the named boxes that all the methods below use, so none of
        /// them can work before it has run.
        /// </summary>
        public OutputCurrentLoopCalibration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles key presses for the control; only the two Shift keys lead anywhere, and every
        /// other key falls through to the empty default.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Either Shift key starts the lookup of the focused set-point box; the event is
                // not marked handled, so it still travels on to other handlers.
                case Key.LeftShift:
                case Key.RightShift:
                    {
                        RefreshCurrentTextbox();
                        break;
                    }

                default:
                    break;
            }
        }

        /// <summary>
        /// Maps the focused set-point box to its channel and set point. The list order fixes the
        /// channel: the first array is channel 1 and the sixth is channel 6. Within each array the
        /// five _b boxes come before the five _a boxes, in ascending set-point order, which the
        /// index arithmetic below relies on. If no listed box has focus, SetValue is never called.
        /// </summary>
        private void RefreshCurrentTextbox()
        {
            // Channel number for the array being scanned; it starts at 1 because channels are
            // numbered 1 to 6, not 0 to 5.
            int clIndex = 1;
            var listOfTextboxArrays = new List<TextBox[]>
            {
                new TextBox[]{CL1_4_b, CL1_8_b, CL1_12_b, CL1_16_b, CL1_20_b, CL1_4_a, CL1_8_a, CL1_12_a, CL1_16_a, CL1_20_a },
                new TextBox[]{CL2_4_b, CL2_8_b, CL2_12_b, CL2_16_b, CL2_20_b, CL2_4_a, CL2_8_a, CL2_12_a, CL2_16_a, CL2_20_a},
                new TextBox[]{CL3_4_b, CL3_8_b, CL3_12_b, CL3_16_b, CL3_20_b, CL3_4_a, CL3_8_a, CL3_12_a, CL3_16_a, CL3_20_a},
                new TextBox[]{CL4_4_b, CL4_8_b, CL4_12_b, CL4_16_b, CL4_20_b, CL4_4_a, CL4_8_a, CL4_12_a, CL4_16_a, CL4_20_a},
                new TextBox[]{CL5_4_b, CL5_8_b, CL5_12_b, CL5_16_b, CL5_20_b, CL5_4_a, CL5_8_a, CL5_12_a, CL5_16_a, CL5_20_a},
                new TextBox[]{CL6_4_b, CL6_8_b, CL6_12_b, CL6_16_b, CL6_20_b, CL6_4_a, CL6_8_a, CL6_12_a, CL6_16_a, CL6_20_a}
            };

            // Every box of every array is checked; the scan does not stop at the first focused box
            // it finds.
            foreach (TextBox[] item in listOfTextboxArrays)
            {
                for (int i = 0; i < item.Length; i++)
                {
                    if (item[i].IsFocused)
                    {
                        // Set point from the array index, the "after" boxes repeating the "before"
                        // ones: index 0 or 5 gives 4, index 2 or 7 gives 12, index 4 or 9 gives 20.
                        int value = ((i % 5) * 4) + 4;
                        // Example: CL3_16_a has focus, so it is found at index 8 of the third
                        // array, clIndex is 3 and value is (8 % 5) * 4 + 4 = 16.
                        SetValue(item[i], clIndex, value);
                    }
                }
                // Advanced once per array, after all ten boxes are checked, so clIndex always
                // equals the channel of the array in hand.
                clIndex++;
            }
        }
        private void SetValue(TextBox textbox, int cLindex, int value)
        {
        }

        private void SetScaleAndOffset(int currentLoopIndex, float scale, float offset)
        {
        }

        /// <summary>
        /// Routes a scale and offset pair to one channel's boxes. A channel index outside 1 to 6
        /// matches no case, so no box changes.
        /// </summary>
        private void RefreshScaleAndOffsetTextboxes(int cLindex, string scaleRead, string offsetRead)
        {
            // Only the exact strings "1" and "0" select the _b boxes; "1.0" with "0", or "1" with
            // "0.0", takes the else branch and lands in the _a boxes.
            if (scaleRead == "1" && offsetRead == "0")
            {
                switch (cLindex)
                {
                    case 1:
                        {
                            CL1_scale_b.Text = scaleRead;
                            CL1_offset_b.Text = offsetRead;
                            break;
                        }
                    case 2:
                        {
                            CL2_scale_b.Text = scaleRead;
                            CL2_offset_b.Text = offsetRead;
                            break;
                        }
                    case 3:
                        {
                            CL3_scale_b.Text = scaleRead;
                            CL3_offset_b.Text = offsetRead;
                            break;
                        }
                    case 4:
                        {
                            CL4_scale_b.Text = scaleRead;
                            CL4_offset_b.Text = offsetRead;
                            break;
                        }
                    case 5:
                        {
                            CL5_scale_b.Text = scaleRead;
                            CL5_offset_b.Text = offsetRead;
                            break;
                        }
                    case 6:
                        {
                            CL6_scale_b.Text = scaleRead;
                            CL6_offset_b.Text = offsetRead;
                            break;
                        }
                    default:
                        break;
                }
            }
            else
            {
                // Same six-way mapping as above, aimed at the _a scale and offset boxes.
                switch (cLindex)
                {
                    case 1:
                        {
                            CL1_scale_a.Text = scaleRead;
                            CL1_offset_a.Text = offsetRead;
                            break;
                        }
                    case 2:
                        {
                            CL2_scale_a.Text = scaleRead;
                            CL2_offset_a.Text = offsetRead;
                            break;
                        }
                    case 3:
                        {
                            CL3_scale_a.Text = scaleRead;
                            CL3_offset_a.Text = offsetRead;
                            break;
                        }
                    case 4:
                        {
                            CL4_scale_a.Text = scaleRead;
                            CL4_offset_a.Text = offsetRead;
                            break;
                        }
                    case 5:
                        {
                            CL5_scale_a.Text = scaleRead;
                            CL5_offset_a.Text = offsetRead;
                            break;
                        }
                    case 6:
                        {
                            CL6_scale_a.Text = scaleRead;
                            CL6_offset_a.Text = offsetRead;
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs the calibration for one channel: read the five measured values, fit a line against
        /// the set points and pass the result on. The index is expected to be 1 to 6. Any other
        /// value gets five zeros from GetYValues, so the fit's denominator is zero and both slope
        /// and intercept come out as NaN.
        /// </summary>
        private void SetNewScaleAndOffset(int clIndex)
        {
            // Set points in the same order as the five _b boxes, so xValues[k] pairs with
            // yValues[k].
            var xValues = new float[] { 4, 8, 12, 16, 20 };
            float[] yValues = new float[5];
            try
            {
                // A box that fails to parse ends the run here; the boxes of this channel read
                // before it have already been rewritten by GetYValues.
                yValues = GetYValues(clIndex);
            }
            catch (Exception ex)
            {
                // Shows the error and returns, so no scale or offset is computed.
                MessageBox.Show(ex.Message);
                return;
            }

            // The measured values go in as the first argument and the set points as the second, so
            // the measured values are the independent variable and the slope converts a reading
            // into a set point. Example: readings 4.1, 8.1, 12.1, 16.1, 20.1 give deviations -8,
            // -4, 0, 4, 8 on both sides, nominator 160 and denominator 160, so the slope is 1.
            float aCoefficient = GetACoefficient(yValues, xValues);
            // Same argument order as for the slope. With the readings above, the intercept is 12 -
            // 1 * 12.1 = -0.1.
            float bCoefficient = GetBCoefficient(yValues, xValues, aCoefficient);
            // The slope is passed as the scale and the intercept as the offset for this channel.
            SetScaleAndOffset(clIndex, aCoefficient, bCoefficient);
        }

        /// <summary>
        /// Reads the five "before" boxes of a channel and writes each parsed value back in
        /// invariant form, so the box then shows '.' as the separator. A box that fails to parse
        /// throws a FormatException and keeps its text. An index outside 1 to 6 returns five
        /// zeros and leaves every box unchanged.
        /// </summary>
        private float[] GetYValues(int clIndex)
        {
            // Starts as five zeros; a case that runs to its break overwrites all five entries.
            float[] yValues = new float[5];
            switch (clIndex)
            {
                case 1:
                    {
                        // Turns '.' or ',' into the current culture's separator first, because
                        // float.TryParse without a culture argument parses with the current
                        // culture.
                        CL1_4_b.Text = SetCorrectDecimalSeparator(CL1_4_b.Text);
                        // The parsed value goes straight into its slot. On failure the box already
                        // holds the swapped text from the line above, and the method leaves at
                        // once, so later boxes of this channel are not touched.
                        if (!float.TryParse(CL1_4_b.Text, out yValues[0])) throw new FormatException();
                        // Example: with ',' as the current separator, "4.02" becomes "4,02",
                        // parses to 4.02 and is written back as "4.02"; the next read swaps it to
                        // ',' again.
                        CL1_4_b.Text = yValues[0].ToString(CultureInfo.InvariantCulture);

                        CL1_8_b.Text = SetCorrectDecimalSeparator(CL1_8_b.Text);
                        if (!float.TryParse(CL1_8_b.Text, out yValues[1])) throw new FormatException();
                        CL1_8_b.Text = yValues[1].ToString(CultureInfo.InvariantCulture);

                        CL1_12_b.Text = SetCorrectDecimalSeparator(CL1_12_b.Text);
                        if (!float.TryParse(CL1_12_b.Text, out yValues[2])) throw new FormatException();
                        CL1_12_b.Text = yValues[2].ToString(CultureInfo.InvariantCulture);

                        CL1_16_b.Text = SetCorrectDecimalSeparator(CL1_16_b.Text);
                        if (!float.TryParse(CL1_16_b.Text, out yValues[3])) throw new FormatException();
                        CL1_16_b.Text = yValues[3].ToString(CultureInfo.InvariantCulture);

                        CL1_20_b.Text = SetCorrectDecimalSeparator(CL1_20_b.Text);
                        if (!float.TryParse(CL1_20_b.Text, out yValues[4])) throw new FormatException();
                        CL1_20_b.Text = yValues[4].ToString(CultureInfo.InvariantCulture);

                        break;
                    }
                case 2:
                    {
                        CL2_4_b.Text = SetCorrectDecimalSeparator(CL2_4_b.Text);
                        if (!float.TryParse(CL2_4_b.Text, out yValues[0])) throw new FormatException();
                        CL2_4_b.Text = yValues[0].ToString(CultureInfo.InvariantCulture);

                        CL2_8_b.Text = SetCorrectDecimalSeparator(CL2_8_b.Text);
                        if (!float.TryParse(CL2_8_b.Text, out yValues[1])) throw new FormatException();
                        CL2_8_b.Text = yValues[1].ToString(CultureInfo.InvariantCulture);

                        CL2_12_b.Text = SetCorrectDecimalSeparator(CL2_12_b.Text);
                        if (!float.TryParse(CL2_12_b.Text, out yValues[2])) throw new FormatException();
                        CL2_12_b.Text = yValues[2].ToString(CultureInfo.InvariantCulture);

                        CL2_16_b.Text = SetCorrectDecimalSeparator(CL2_16_b.Text);
                        if (!float.TryParse(CL2_16_b.Text, out yValues[3])) throw new FormatException();
                        CL2_16_b.Text = yValues[3].ToString(CultureInfo.InvariantCulture);

                        CL2_20_b.Text = SetCorrectDecimalSeparator(CL2_20_b.Text);
                        if (!float.TryParse(CL2_20_b.Text, out yValues[4])) throw new FormatException();
                        CL2_20_b.Text = yValues[4].ToString(CultureInfo.InvariantCulture);

                        break;
                    }
                case 3:
                    {
                        CL3_4_b.Text = SetCorrectDecimalSeparator(CL3_4_b.Text);
                        if (!float.TryParse(CL3_4_b.Text, out yValues[0])) throw new FormatException();
                        CL3_4_b.Text = yValues[0].ToString(CultureInfo.InvariantCulture);

                        CL3_8_b.Text = SetCorrectDecimalSeparator(CL3_8_b.Text);
                        if (!float.TryParse(CL3_8_b.Text, out yValues[1])) throw new FormatException();
                        CL3_8_b.Text = yValues[1].ToString(CultureInfo.InvariantCulture);

                        CL3_12_b.Text = SetCorrectDecimalSeparator(CL3_12_b.Text);
                        if (!float.TryParse(CL3_12_b.Text, out yValues[2])) throw new FormatException();
                        CL3_12_b.Text = yValues[2].ToString(CultureInfo.InvariantCulture);

                        CL3_16_b.Text = SetCorrectDecimalSeparator(CL3_16_b.Text);
                        if (!float.TryParse(CL3_16_b.Text, out yValues[3])) throw new FormatException();
                        CL3_16_b.Text = yValues[3].ToString(CultureInfo.InvariantCulture);

                        CL3_20_b.Text = SetCorrectDecimalSeparator(CL3_20_b.Text);
                        if (!float.TryParse(CL3_20_b.Text, out yValues[4])) throw new FormatException();
                        CL3_20_b.Text = yValues[4].ToString(CultureInfo.InvariantCulture);

                        break;
                    }
                case 4:
                    {
                        CL4_4_b.Text = SetCorrectDecimalSeparator(CL4_4_b.Text);
                        if (!float.TryParse(CL4_4_b.Text, out yValues[0])) throw new FormatException();
                        CL4_4_b.Text = yValues[0].ToString(CultureInfo.InvariantCulture);

                        CL4_8_b.Text = SetCorrectDecimalSeparator(CL4_8_b.Text);
                        if (!float.TryParse(CL4_8_b.Text, out yValues[1])) throw new FormatException();
                        CL4_8_b.Text = yValues[1].ToString(CultureInfo.InvariantCulture);

                        CL4_12_b.Text = SetCorrectDecimalSeparator(CL4_12_b.Text);
                        if (!float.TryParse(CL4_12_b.Text, out yValues[2])) throw new FormatException();
                        CL4_12_b.Text = yValues[2].ToString(CultureInfo.InvariantCulture);

                        CL4_16_b.Text = SetCorrectDecimalSeparator(CL4_16_b.Text);
                        if (!float.TryParse(CL4_16_b.Text, out yValues[3])) throw new FormatException();
                        CL4_16_b.Text = yValues[3].ToString(CultureInfo.InvariantCulture);

                        CL4_20_b.Text = SetCorrectDecimalSeparator(CL4_20_b.Text);
                        if (!float.TryParse(CL4_20_b.Text, out yValues[4])) throw new FormatException();
                        CL4_20_b.Text = yValues[4].ToString(CultureInfo.InvariantCulture);

                        break;
                    }
                case 5:
                    {
                        CL5_4_b.Text = SetCorrectDecimalSeparator(CL5_4_b.Text);
                        if (!float.TryParse(CL5_4_b.Text, out yValues[0])) throw new FormatException();
                        CL5_4_b.Text = yValues[0].ToString(CultureInfo.InvariantCulture);

                        CL5_8_b.Text = SetCorrectDecimalSeparator(CL5_8_b.Text);
                        if (!float.TryParse(CL5_8_b.Text, out yValues[1])) throw new FormatException();
                        CL5_8_b.Text = yValues[1].ToString(CultureInfo.InvariantCulture);

                        CL5_12_b.Text = SetCorrectDecimalSeparator(CL5_12_b.Text);
                        if (!float.TryParse(CL5_12_b.Text, out yValues[2])) throw new FormatException();
                        CL5_12_b.Text = yValues[2].ToString(CultureInfo.InvariantCulture);

                        CL5_16_b.Text = SetCorrectDecimalSeparator(CL5_16_b.Text);
                        if (!float.TryParse(CL5_16_b.Text, out yValues[3])) throw new FormatException();
                        CL5_16_b.Text = yValues[3].ToString(CultureInfo.InvariantCulture);

                        CL5_20_b.Text = SetCorrectDecimalSeparator(CL5_20_b.Text);
                        if (!float.TryParse(CL5_20_b.Text, out yValues[4])) throw new FormatException();
                        CL5_20_b.Text = yValues[4].ToString(CultureInfo.InvariantCulture);

                        break;
                    }
                case 6:
                    {
                        CL6_4_b.Text = SetCorrectDecimalSeparator(CL6_4_b.Text);
                        if (!float.TryParse(CL6_4_b.Text, out yValues[0])) throw new FormatException();
                        CL6_4_b.Text = yValues[0].ToString(CultureInfo.InvariantCulture);

                        CL6_8_b.Text = SetCorrectDecimalSeparator(CL6_8_b.Text);
                        if (!float.TryParse(CL6_8_b.Text, out yValues[1])) throw new FormatException();
                        CL6_8_b.Text = yValues[1].ToString(CultureInfo.InvariantCulture);

                        CL6_12_b.Text = SetCorrectDecimalSeparator(CL6_12_b.Text);
                        if (!float.TryParse(CL6_12_b.Text, out yValues[2])) throw new FormatException();
                        CL6_12_b.Text = yValues[2].ToString(CultureInfo.InvariantCulture);

                        CL6_16_b.Text = SetCorrectDecimalSeparator(CL6_16_b.Text);
                        if (!float.TryParse(CL6_16_b.Text, out yValues[3])) throw new FormatException();
                        CL6_16_b.Text = yValues[3].ToString(CultureInfo.InvariantCulture);

                        CL6_20_b.Text = SetCorrectDecimalSeparator(CL6_20_b.Text);
                        if (!float.TryParse(CL6_20_b.Text, out yValues[4])) throw new FormatException();
                        CL6_20_b.Text = yValues[4].ToString(CultureInfo.InvariantCulture);

                        break;
                    }
                // Indices outside 1 to 6 fall through, so the caller gets the zeros set at the
                // start.
                default:
                    break;
            }

            return yValues;
        }
        /// <summary>
        /// Rewrites the other common separator into the current culture's one, so a value typed
        /// with either '.' or ',' can parse. Only those two separators are handled; for a culture
        /// with any other separator the text comes back unchanged. Every occurrence is replaced, so
        /// in a '.' culture "1,234.5" becomes "1.234.5".
        /// </summary>
        private string SetCorrectDecimalSeparator(string text)
        {
            // Convert.ToString of a string returns that same string, so the switch compares the
            // separator itself.
            switch (Convert.ToString(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
            {
                case ",":
                    text = text.Replace(".", ",");
                    break;
                case ".":
                    text = text.Replace(",", ".");
                    break;
                default:
                    break;
            }
            return text;
        }
        /// <summary>
        /// Least-squares slope: the sum of (x - mean x)(y - mean y) divided by the sum of (x - mean
        /// x) squared. Both arrays must hold exactly five values. SetNewScaleAndOffset always
        /// passes two five-element arrays, so the else branch is not reached from there.
        /// </summary>
        private float GetACoefficient(float[] x, float[] y)
        {
            float aCoefficientValue = 0;
            float nominator = 0;
            float denominator = 0;

            if (x.Length == y.Length && x.Length == 5)
            {
                // Enumerable.Average over float returns a float, so the whole fit stays in single
                // precision.
                float avarageX = x.Average();
                float avarageY = y.Average();

                for (int i = 0; i < x.Length; i++)
                {
                    nominator += (x[i] - avarageX) * (y[i] - avarageY);
                    denominator += (x[i] - avarageX) * (x[i] - avarageX);
                }

                // If all five x values are equal, both sums are 0, and float division then yields
                // NaN rather than throwing.
                aCoefficientValue = nominator / denominator;
            }
            else
            {
                // On a length mismatch the user sees the resource message and 9999 is returned as
                // the slope.
                MessageBox.Show(Properties.Resources.OutputCurrentLoopMessage1);
                aCoefficientValue = (float)9999.0;
            }

            return aCoefficientValue;
        }
        /// <summary>
        /// Intercept of the fitted line. It uses the slope from GetACoefficient, so that must be
        /// computed first. A NaN slope gives a NaN intercept.
        /// </summary>
        private float GetBCoefficient(float[] x, float[] y, float aCoefficient)
        {
            float bCoefficientValue;

            if (x.Length == y.Length && x.Length == 5)
            {
                float avarageX = x.Average();
                float avarageY = y.Average();
                // The fitted line passes through the point of means, which is why the intercept
                // needs only the two averages and the slope.
                bCoefficientValue = avarageY - aCoefficient * avarageX;
            }
            else
            {
                // Same length check and same 9999 result as for the slope.
                MessageBox.Show(Properties.Resources.OutputCurrentLoopMessage1);
                bCoefficientValue = (float)9999.0;
            }

            return bCoefficientValue;
        }

        // Set new scale and offset
        #region Button Set Click
        private void bCL1_set_Click(object sender, RoutedEventArgs e)
        {
            // Each set button fixes its channel number here; the numbers must match the CLn
            // prefixes of the boxes that GetYValues reads.
            SetNewScaleAndOffset(1);
        }
        private void bCL2_set_Click(object sender, RoutedEventArgs e)
        {
            SetNewScaleAndOffset(2);
        }
        private void bCL3_set_Click(object sender, RoutedEventArgs e)
        {
            SetNewScaleAndOffset(3);
        }
        private void bCL4_set_Click(object sender, RoutedEventArgs e)
        {
            SetNewScaleAndOffset(4);
        }
        private void bCL5_set_Click(object sender, RoutedEventArgs e)
        {
            SetNewScaleAndOffset(5);
        }
        private void bCL6_set_Click(object sender, RoutedEventArgs e)
        {
            SetNewScaleAndOffset(6);
        }
        #endregion
    }
}
