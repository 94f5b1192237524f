/*
 * Holds the state behind a variable display: the selected live data variable plus a Y-axis
 * minimum, maximum and auto-ranging flag. Every property setter stores the value and then raises
 * PropertyChanged with that property's name, so bound UI refreshes after each assignment. The
 * constructor assigns a placeholder variable named "None" with 0, so bindings start with a
 * non-null object.
 */
using System;

namespace Lorvanex.UI
{
	public class VariableControlNewVM : System.ComponentModel.INotifyPropertyChanged
	{
		#region Properties
		private LiveDataVariableNew liveDataVariable;
		public LiveDataVariableNew LiveDataVariable { get { return liveDataVariable; } set { liveDataVariable = value; NotifyPropertyChanged("LiveDataVariable"); } }
		#endregion

		#region Constructor
		public VariableControlNewVM()
		{
			LiveDataVariable = new LiveDataVariableNew("None", 0);
		}
		#endregion

		#region INotifyPropertyChanged Members
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Every setter here passes its property name as a literal string, so the CallerMemberName
		/// default is never used; renaming a property means updating its string too, or bindings
		/// stop refreshing.
		/// </summary>
		private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String caller = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(caller));
			}
		}
		#endregion

		#region Public and Private Properties
		private double varYMin;
		public double VarYMin { get { return varYMin; } set { varYMin = value; NotifyPropertyChanged("VarYMin"); } }

		private double varYMax;
		public double VarYMax { get { return varYMax; } set { varYMax = value; NotifyPropertyChanged("VarYMax"); } }

		private bool autoRangingY;
		public bool AutoRangingY { get { return autoRangingY; } set { autoRangingY = value; NotifyPropertyChanged("AutoRangingY"); } }
		#endregion
	}
}
