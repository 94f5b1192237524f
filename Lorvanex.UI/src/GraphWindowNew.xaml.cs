/*
 * Swaps the graph shown in this panel and highlights the button that chose it. Each click handler
 * restyles the clicked button through ChangeActive, then asks the GraphWindowNewVM held in
 * DataContext to switch its displayed control. When the panel becomes visible, two MainWindow
 * flags pick one of four layouts: one or two channels, and FP or non-FP signals.
 * SetSignalButtonsVisibilities shows that layout's buttons and hides the rest, and SetCorrectOrder
 * stacks the shown buttons into consecutive grid rows, with the LiveData button last.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Lorvanex.UI {
    public partial class GraphWindowNew : UserControl {
        public GraphWindowNew() {
            InitializeComponent();
        }

        /// <summary>
        /// The hard cast throws InvalidCastException if DataContext is some other type, so every
        /// click handler depends on DataContext being a GraphWindowNewVM.
        /// </summary>
        GraphWindowNewVM ViewModel => (GraphWindowNewVM)DataContext;

        Style ActiveStyle { get; set; }
        Style InactiveStyle { get; set; }
        /// <summary>
        /// The one button currently drawn with ActiveStyle; it stays null until the first click, so
        /// ChangeActive has nothing to restyle on that first call.
        /// </summary>
        Button ActiveElement { get; set; }

        /// <summary>
        /// Each handler below follows the same two steps: first move the highlight to the clicked
        /// button, then have the view model show the matching graph. The integer argument picks the
        /// channel, 1 or 2.
        /// </summary>
        private void Chirp_Ch1_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.Chirp(1);
        }

        private void CW_Ch1_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.Cw(1);
        }

        private void Corr_Ch1_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.Corr(1);
        }

        private void Chirp_Ch2_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.Chirp(2);
        }

        private void CW_Ch2_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.Cw(2);
        }

        private void Corr_Ch2_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.Corr(2);
        }

        private void SC_Ch1_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.SC(1);
        }

        private void OC_Ch1_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.OC(1);
        }

        private void PattQual_Ch1_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.PattQual(1);
        }

        private void SC_Ch2_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.SC(2);
        }

        private void OC_Ch2_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.OC(2);
        }

        private void PattQual_Ch2_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.PattQual(2);
        }

        private void LiveData_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.LiveData();
        }

        private void bHistogram_Click(object sender, RoutedEventArgs args) {
            ChangeActive(args.Source as Button);
            ViewModel.Histogram();
        }

        /// <summary>
        /// Restores the previous button to InactiveStyle and then applies ActiveStyle to the new
        /// one, so at most one button is highlighted at a time. The new button is dereferenced
        /// without a null check, so the caller must pass the Button that raised the click.
        /// </summary>
        private void ChangeActive(Button newActiveButton) {
            if(ActiveElement != null) {
                ActiveElement.Style = InactiveStyle;
            }

            ActiveElement = newActiveButton;
            ActiveElement.Style = ActiveStyle;
        }

        /// <summary>
        /// Nothing happens unless Visibility is Visible. The layout is recomputed on each such
        /// change, so changes to the MainWindow flags show up the next time the panel appears. The
        /// default is single channel with FP. System2Visible being Visible switches to two
        /// channels, and FlarePhaseMenuItemVisibilityVisible being Collapsed switches to non-FP.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if(Visibility != Visibility.Visible) return;

            bool isSystemSingle = true;
            bool isFP = true;

            if(MainWindow._MainWindow.arc.System2Visible == Visibility.Visible) {
                isSystemSingle = false;
            }
            if(MainWindow._MainWindow.arc.FlarePhaseMenuItemVisibilityVisible == Visibility.Collapsed) {
                isFP = false;
            }
            SetSignalButtonsVisibilities(isSystemSingle, isFP);
            SetCorrectOrder(isSystemSingle, isFP);
        }

        /// <summary>
        /// The four branches cover every combination of the two flags, so exactly one branch runs.
        /// Row 0 is never assigned here. Worked case: two channels and non-FP give rows Chirp1=1,
        /// Chirp2=2, Cw1=3, Cw2=4, CorrEnv1=5, CorrEnv2=6, LiveData=7. A single channel puts
        /// LiveData at row 4. Only the buttons shown for the current mode are moved; hidden ones
        /// keep their earlier rows.
        /// </summary>
        private void SetCorrectOrder(bool isSystemSingle, bool isFP) {
            if(isSystemSingle && !isFP) {
                Grid.SetRow(bChirp1, 1);
                Grid.SetRow(bCw1, 2);
                Grid.SetRow(bCorrEnv1, 3);
                Grid.SetRow(bLiveData, 4);
            } else if(isSystemSingle & isFP) {
                Grid.SetRow(bShortCircuitSignal1, 1);
                Grid.SetRow(bOpenCircuitSignal1, 2);
                Grid.SetRow(bPattQual1, 3);
                Grid.SetRow(bLiveData, 4);
            } else if(!isSystemSingle && !isFP) {
                Grid.SetRow(bChirp1, 1);
                Grid.SetRow(bChirp2, 2);
                Grid.SetRow(bCw1, 3);
                Grid.SetRow(bCw2, 4);
                Grid.SetRow(bCorrEnv1, 5);
                Grid.SetRow(bCorrEnv2, 6);
                Grid.SetRow(bLiveData, 7);
            } else if(!isSystemSingle & isFP) {
                Grid.SetRow(bShortCircuitSignal1, 1);
                Grid.SetRow(bShortCircuitSignal2, 2);
                Grid.SetRow(bOpenCircuitSignal1, 3);
                Grid.SetRow(bOpenCircuitSignal2, 4);
                Grid.SetRow(bPattQual1, 5);
                Grid.SetRow(bPattQual2, 6);
                Grid.SetRow(bLiveData, 7);
            }
        }

        /// <summary>
        /// Every signal button is first made Visible, so the result depends only on the two flags
        /// and not on earlier calls. Hidden, unlike Collapsed, keeps each hidden button's space in
        /// layout. Worked case: single channel with FP hides all channel-2 buttons and then Chirp1,
        /// Cw1 and CorrEnv1, leaving ShortCircuitSignal1, OpenCircuitSignal1 and PattQual1 visible.
        /// </summary>
        private void SetSignalButtonsVisibilities(bool isSystemSingle, bool isFP) {
            bChirp1.Visibility = Visibility.Visible;
            bCw1.Visibility = Visibility.Visible;
            bCorrEnv1.Visibility = Visibility.Visible;
            bShortCircuitSignal1.Visibility = Visibility.Visible;
            bOpenCircuitSignal1.Visibility = Visibility.Visible;
            bPattQual1.Visibility = Visibility.Visible;
            bChirp2.Visibility = Visibility.Visible;
            bCw2.Visibility = Visibility.Visible;
            bCorrEnv2.Visibility = Visibility.Visible;
            bShortCircuitSignal2.Visibility = Visibility.Visible;
            bOpenCircuitSignal2.Visibility = Visibility.Visible;
            bPattQual2.Visibility = Visibility.Visible;

            if(isSystemSingle) {
                bChirp2.Visibility = Visibility.Hidden;
                bCw2.Visibility = Visibility.Hidden;
                bCorrEnv2.Visibility = Visibility.Hidden;
                bShortCircuitSignal2.Visibility = Visibility.Hidden;
                bOpenCircuitSignal2.Visibility = Visibility.Hidden;
                bPattQual2.Visibility = Visibility.Hidden;
            }

            if(isFP) {
                bChirp1.Visibility = Visibility.Hidden;
                bCw1.Visibility = Visibility.Hidden;
                bCorrEnv1.Visibility = Visibility.Hidden;
                bChirp2.Visibility = Visibility.Hidden;
                bCw2.Visibility = Visibility.Hidden;
                bCorrEnv2.Visibility = Visibility.Hidden;
            } else {
                bShortCircuitSignal1.Visibility = Visibility.Hidden;
                bOpenCircuitSignal1.Visibility = Visibility.Hidden;
                bShortCircuitSignal2.Visibility = Visibility.Hidden;
                bOpenCircuitSignal2.Visibility = Visibility.Hidden;
                bPattQual1.Visibility = Visibility.Hidden;
                bPattQual2.Visibility = Visibility.Hidden;
            }
        }
    }
}
