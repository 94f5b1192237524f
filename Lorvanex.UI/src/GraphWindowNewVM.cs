/*
 * Holds the graph controls behind the panel and exposes whichever one is selected through Content.
 * The constructor builds the full set once, each control with its own view model. Selector methods
 * such as Cw, SC or Histogram then swap Content to an existing instance by its ControlIndex
 * position. Because the same instances are reused, a graph keeps its state while another one is
 * shown. Each assignment to Content raises PropertyChanged so a bound view can redraw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Lorvanex.UI {
    public class GraphWindowNewVM : INotifyPropertyChanged {
        /// <summary>
        /// Fixed at 14 entries after construction, and the selector methods index it directly
        /// through ControlIndex.
        /// </summary>
        private readonly List<UserControl> controlsList;

        public event PropertyChangedEventHandler PropertyChanged;

        // Index of each control in controlsList
        enum ControlIndex {
            Chirp_CH1 = 0,
            Chirp_CH2 = 1,
            Cw_CH1 = 2,
            Cw_CH2 = 3,
            Corr_CH1 = 4,
            Corr_CH2 = 5,
            LiveData = 6,
            /// <summary>
            /// By list order, SC maps to the Sig_unfilt dashboards, OC to Sig_filt and PattQual to
            /// Corr_FP. If an entry is inserted or reordered in the constructor, these values must
            /// shift to match.
            /// </summary>
            SC_CH1 = 7,
            SC_CH2 = 8,
            OC_CH1 = 9,
            OC_CH2 = 10,
            PattQual_CH1 = 11,
            PattQual_CH2 = 12,
            Histogram = 13,
        }

        public GraphWindowNewVM() {
            // The selector methods pick controls by ControlIndex, which lists the positions of
            // this order.
            controlsList = new List<UserControl> {
                new SignalDashboard(){SignalType = SignalHandler.SignalType.Chirp_CH1, DataContext = new SignalGraphVM()},
                new SignalDashboard(){SignalType = SignalHandler.SignalType.Chirp_CH2, DataContext = new SignalGraphVM()},
                new SignalDashboard(){SignalType = SignalHandler.SignalType.Cw_CH1, DataContext = new SignalGraphVM()},
                new SignalDashboard(){SignalType = SignalHandler.SignalType.Cw_CH2, DataContext = new SignalGraphVM()},
                new SignalDashboard(){SignalType = SignalHandler.SignalType.Corr_CH1, DataContext = new SignalGraphVM()},
                new SignalDashboard(){SignalType = SignalHandler.SignalType.Corr_CH2, DataContext = new SignalGraphVM()},

                new LiveDataPlotControl(){DataContext = new LiveDataPlotVM()},

                // FP signals
                new SignalDashboard(){SignalType = SignalHandler.SignalType.Sig_unfilt_CH1, DataContext = new SignalGraphVM()},
                new SignalDashboard(){SignalType = SignalHandler.SignalType.Sig_unfilt_CH2, DataContext = new SignalGraphVM()},

                new SignalDashboard(){SignalType = SignalHandler.SignalType.Sig_filt_CH1, DataContext = new SignalGraphVM()},
                new SignalDashboard(){SignalType = SignalHandler.SignalType.Sig_filt_CH2, DataContext = new SignalGraphVM()},

                new SignalDashboard(){SignalType = SignalHandler.SignalType.Corr_FP_CH1, DataContext = new SignalGraphVM()},
                new SignalDashboard(){SignalType = SignalHandler.SignalType.Corr_FP_CH2, DataContext = new SignalGraphVM()},

                new HistogramDashboard(){SignalType = SignalHandler.SignalType.Histogram, DataContext = new HistogramGraphVM()},
            };
        }

        private UserControl content;

        public UserControl Content {
            get => content;

            // PropertyChanged is raised on every assignment, even when the same control is
            // assigned again.
            set {
                content = value;
                NotifyPropertyChanged(nameof(Content));
            }
        }

        /// <summary>
        /// Any channel_number other than 1 selects channel 2, so 0 or 3 also give Cw_CH2 at index
        /// 3. The same rule applies to Chirp, Corr, SC, OC and PattQual.
        /// </summary>
        public void Cw(int channel_number) {
            Content = controlsList[ channel_number == 1 ? (int)ControlIndex.Cw_CH1 : (int)ControlIndex.Cw_CH2 ];
        }

        public void Chirp(int channel_number) {
            Content = controlsList[channel_number == 1 ? (int)ControlIndex.Chirp_CH1 : (int)ControlIndex.Chirp_CH2];
        }

        public void Corr(int channel_number) {
            Content = controlsList[channel_number == 1 ? (int)ControlIndex.Corr_CH1 : (int)ControlIndex.Corr_CH2];
        }

        public void SC(int channel_number) {
            Content = controlsList[channel_number == 1 ? (int)ControlIndex.SC_CH1 : (int)ControlIndex.SC_CH2];
        }

        public void OC(int channel_number) {
            Content = controlsList[channel_number == 1 ? (int)ControlIndex.OC_CH1 : (int)ControlIndex.OC_CH2];
        }

        public void PattQual(int channel_number) {
            Content = controlsList[channel_number == 1 ? (int)ControlIndex.PattQual_CH1 : (int)ControlIndex.PattQual_CH2];
        }

        public void LiveData() {
            Content = controlsList[(int)ControlIndex.LiveData];
        }

        public void Histogram() {
            Content = controlsList[(int)ControlIndex.Histogram];
        }

        protected virtual void OnPropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is passed. Content
        /// passes its name explicitly, so the event carries "Content". With no subscribers, nothing
        /// is raised.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string caller = "") {
            // Raise the PropertyChanged event, passing the name of the property whose value has changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }
    }
}
