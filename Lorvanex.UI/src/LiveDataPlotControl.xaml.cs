/*
 * Code-behind for a live data plot control with four plots (Var1Plot to Var4Plot) and a
 * pan-and-zoom behavior, all set up once in the constructor. The constructor chooses Direct2D or
 * bitmap rendering, sets a common stroke thickness and binds modifier-plus-drag gestures. Every
 * handler forwards user input to the LiveDataPlotVM taken from DataContext, so that view model
 * must be assigned before any button, key or variable event fires. Per-variable handlers pass the
 * sending VariableControlNew's Name, which lets the view model tell which plot slot the change
 * targets.
 */
using System;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Lorvanex.Utils;
using System.IO.Ports;
using Telerik.Windows.Controls.ChartView;
using SharpDX.Direct2D1;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for LiveDataPlotControl.xaml
    /// </summary>
    public partial class LiveDataPlotControl : UserControl
    {
        public LiveDataPlotControl()
        {
            this.InitializeComponent();

            try
            {
                // Direct2D is used only when a hardware device is reported; otherwise bitmap
                // rendering is used. In either branch one options instance is shared by all four
                // plots.
                if (Direct2DRenderOptions.IsHardwareDeviceAvailable())
                {
                    Direct2DRenderOptions direct2DRenderOptions = new Direct2DRenderOptions();
                    direct2DRenderOptions.AntialiasMode = AntialiasMode.PerPrimitive;
                    direct2DRenderOptions.DefaultVisualsRenderMode = DefaultVisualsRenderMode.Batch;
                    this.Var1Plot.RenderOptions = direct2DRenderOptions;
                    this.Var2Plot.RenderOptions = direct2DRenderOptions;
                    this.Var3Plot.RenderOptions = direct2DRenderOptions;
                    this.Var4Plot.RenderOptions = direct2DRenderOptions;
                }
                else
                {
                    BitmapRenderOptions options = new BitmapRenderOptions();
                    options.DefaultVisualsRenderMode = DefaultVisualsRenderMode.Batch;
                    this.Var1Plot.RenderOptions = options;
                    this.Var2Plot.RenderOptions = options;
                    this.Var3Plot.RenderOptions = options;
                    this.Var4Plot.RenderOptions = options;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception during setup is shown to the user, and each plot then gets its own
                // new bitmap options so the charts still render.
                MessageBox.Show("LiveDataPlotControl" + ex.Message);
                this.Var1Plot.RenderOptions = new BitmapRenderOptions();
                this.Var2Plot.RenderOptions = new BitmapRenderOptions();
                this.Var3Plot.RenderOptions = new BitmapRenderOptions();
                this.Var4Plot.RenderOptions = new BitmapRenderOptions();
            }

            // This thickness is applied whichever render branch ran above, including the fallback.
            double strokeThickness = 0.75;
            this.Var1Plot.StrokeThickness = strokeThickness;
            this.Var2Plot.StrokeThickness = strokeThickness;
            this.Var3Plot.StrokeThickness = strokeThickness;
            this.Var4Plot.StrokeThickness = strokeThickness;

            // Left Ctrl plus left-button drag zooms and Left Shift plus left-button drag pans;
            // both are added to the behavior's existing combination lists rather than replacing
            // them.
            ChartKeyCombination ctrlLeft = new ChartKeyCombination();
            ctrlLeft.Keys.Add(System.Windows.Input.Key.LeftCtrl);
            ctrlLeft.MouseButtons.Add(System.Windows.Input.MouseButton.Left);
            this.panAndZoomBehavior.DragToZoomKeyCombinations.Add(ctrlLeft);
            ChartKeyCombination shiftLeft = new ChartKeyCombination();
            shiftLeft.Keys.Add(System.Windows.Input.Key.LeftShift);
            shiftLeft.MouseButtons.Add(System.Windows.Input.MouseButton.Left);
            this.panAndZoomBehavior.DragToPanKeyCombinations.Add(shiftLeft);
        }

        internal void UpdateDisplayedVariable(string name, string selectedItem)
        {
        }

        private LiveDataPlotVM ViewModel
        {
            // This cast expects DataContext to be a LiveDataPlotVM; any other non-null type makes
            // the cast throw.
            get { return (LiveDataPlotVM)this.DataContext; }
        }

        private void VarTabControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.ClearSignals();
        }

        private void Interval_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the Return key commits; the raw, unparsed box text goes to the view model.
            if (e.Key.Equals(Key.Return))
                ViewModel.UpdateInterval(((TextBox)sender).Text);            
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The running state is captured before stopping so reading resumes afterwards only if
            // it was active; for example, a user who had pressed Stop stays stopped after saving.
            bool wasRunning = !ViewModel.isStopped;

            ViewModel.StopReadingData();

            // The dialog opens in a _Logs folder next to the assembly.
            string dirPath = FileHelper.AssemblyDirectory + "\\" + "_Logs";
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog()
            {
                InitialDirectory = dirPath,
                Filter = GraphParameters.LIVEDATA_SAVE_FILTER,
                FileName = "GraphPlot"
            };

            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The chart is written only when the dialog returns OK; a cancel skips saving but
                // still restarts reading if it had been running.
                ViewModel.SaveToFile(chart, saveFileDialog.FileName);
            }
            if (wasRunning)
            {
                ViewModel.StartReadingData();
            }
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.StopReadingData();
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.StartReadingData();
        }



        private void VariableChanged(object sender, EventArgs e)
        {
            // This expects selection-changed arguments and takes the first newly added item as the
            // chosen variable name.
            string selectedItem = (string)((System.Windows.Controls.SelectionChangedEventArgs)e).AddedItems[0];
            // The sender's Name is the key the view model uses to find the matching plot.
            string typeBox = ((VariableControlNew)sender).Name;
            ViewModel.UpdateDisplayedVariable(typeBox, selectedItem);
        }

        private void ColorChanged(object sender, EventArgs e)
        {
            System.Windows.Media.Color c = ((VariableControlNew)sender).ColorChooser.SelectedColor;
            string typeBox = ((VariableControlNew)sender).Name;
            ViewModel.UpdatePlotColor(typeBox, c);
        }


        private void VisibilityChanged(object sender, EventArgs e)
        {
            // The nullable checked state is cast to bool, so the checkbox must be definitely
            // checked or unchecked when this runs.
            bool enable = (bool)((VariableControlNew)sender).HideEnable.IsChecked;
            string typeBox = ((VariableControlNew)sender).Name;
            ViewModel.UpdateVisibility(typeBox, enable);
        }

        private void YMinChanged(object sender, EventArgs e)
        {
            // The text is passed as typed; any parsing or validation happens in the view model.
            string value = ((VariableControlNew)sender).YMinVal.Text;
            string typeBox = ((VariableControlNew)sender).Name;
            ViewModel.UpdateYMin(typeBox, value);
        }

        private void YMaxChanged(object sender, EventArgs e)
        {
            string value = ((VariableControlNew)sender).YMaxVal.Text;
            string typeBox = ((VariableControlNew)sender).Name;
            ViewModel.UpdateYMax(typeBox, value);
        }

        private void YAxisAuto(object sender, EventArgs e)
        {
            // Auto mode resets both the lower and upper Y bound for the sending variable.
            string typeBox = ((VariableControlNew)sender).Name;
            ViewModel.SetAutoYMin(typeBox);
            ViewModel.SetAutoYMax(typeBox);
        }
    }
}
