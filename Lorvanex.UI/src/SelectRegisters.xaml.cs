/*
 * Lets the user tick which meter readings go into a log file, and builds the header and data lines
 * for that file. get_log_regs_list turns the ticked boxes into an ordered list of column names and
 * raises group flags. get_list_of_values then sends one Modbus read through CommsManager for each
 * flagged group and fills a float array whose slots share their indices with names_list. log_line
 * pairs each selected name with its slot to build one '&'-separated line after an instrument time
 * stamp, and generate_headline writes the matching column names. Closing only hides the window, so
 * the instance and its ticks persist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;

namespace Lorvanex.UI
{
	/// <summary>
	/// Interaction logic for SelectRegisters.xaml
	/// </summary>
	public partial class SelectRegisters : Window
	{
		#region ATTRIBUTES
		/// <summary>
		/// While false, Window_Closing cancels the close and hides the window instead; Setup sets
		/// it false.
		/// </summary>
		bool available_to_close;
		/// <summary>
		/// Each group flag means at least one box mapped to that group is ticked, and
		/// get_list_of_values issues that group's Modbus read only when its flag is set. All flags
		/// are reset and recomputed on every get_log_regs_list call.
		/// </summary>
		bool group_a;
		bool group_b;
		bool group_c;
		bool group_d;
		bool group_e;
		bool group_g;
		bool group_h;
		/// <summary>
		/// Selected column names in column order; generate_headline and log_line both walk it, so
		/// header and data columns match only while it stays unchanged between those calls.
		/// </summary>
		List<string> log_regs_list;
		/// <summary>
		/// Name at index i labels value slot i of the array from get_list_of_values. Each name ends
		/// in '&amp;', which becomes the column separator when names are concatenated.
		/// </summary>
		List<string> names_list;
		/// <summary>
		/// Public timing values that Setup resets to zero.
		/// </summary>
		public double time_of_last_log;
		public double time_since_last_log;
		/// <summary>
		/// Cleared at the start of get_list_of_values and set at its end; log_line returns an empty
		/// line unless it is set.
		/// </summary>
		bool whole_line_is_read;
		#endregion  //ATTRIBUTES

		#region INITIALIZATION
		public SelectRegisters()
		{
			InitializeComponent();
			Setup();
		}
		/// <summary>
		/// Order matters here: names_list must be filled before get_log_regs_list indexes into it,
		/// and chb_default is ticked before the list is built so the default readings are included.
		/// </summary>
		public void Setup()
		{
			log_regs_list = new List<string>();
			names_list = new List<string>();
			generate_names_list();
			available_to_close = false;
			time_since_last_log = 0;
			time_of_last_log = 0;
			// Changing this tri-state box to true raises its Checked event, whose handler ticks
			// every default member box.
			chb_default.IsChecked = true;
			log_regs_list = get_log_regs_list();
		}
		/// <summary>
		/// Position in this list is what links a name to its value slot in get_list_of_values and
		/// log_line, so reordering or inserting an entry shifts which value each column reads.
		/// Entries with identical text resolve, through IndexOf in log_line, to the first position
		/// holding that text.
		/// </summary>
		void generate_names_list()
		{
			names_list.Clear();
			names_list.Add("Time stamp&");                              //0
			names_list.Add("Volume Flowrate @ Ref. Conditions__0&");    //1
			names_list.Add("Volume Flowrate @ Act. Conditions__0&");    //2
			names_list.Add("Mass Flowrate__0&");                        //3
			names_list.Add("Gas Flow Velocity @ Actual Measured__0&");  //4
			names_list.Add("Gas Flow Velocity @ with CutOff Threshold__0&");//5
			names_list.Add("Gas Flow Velocity @ No Profile Correction__0&");//6
			names_list.Add("Velocity of Sound__0&");                    //7
			names_list.Add("Gas Density__0&");                          //8
			names_list.Add("Molecular Weight__0&");                     //9
			names_list.Add("Alarm Status__0&");                         //10
			names_list.Add("Pressure__0&");                             //11
			names_list.Add("Temperature__0&");                          //12
			names_list.Add("HART Pressure Transmitter 1__0&");          //13
			names_list.Add("HART Pressure Transmitter 2__0&");          //14
			names_list.Add("HART Temperature Transmitter 1__0&");       //15
			names_list.Add("HART Temperature Transmitter 2__0&");       //16
			names_list.Add("HART Status__0&");                          //17
			names_list.Add("iTofUsedPercent__0&");                      //18
			names_list.Add("iTofUsedUpPercent__0&");                    //19
			names_list.Add("iTofUsedDnPercent__0&");                    //20
			names_list.Add("iTxAmplUp__0&");                            //21
			names_list.Add("iTxAmplDn__0&");                            //22
			names_list.Add("iRxAmplUp__0&");                            //23
			names_list.Add("iRxAmplDn__0&");                            //24
			names_list.Add("iCorrLevelUp__0&");                         //25
			names_list.Add("iCorrLevelDn__0&");                         //26
			names_list.Add("iIntTemp__0&");                             //27
			names_list.Add("iUpdateRate__0&");                          //28
			names_list.Add("iFlowVelScaleFactor__0&");                  //29
			names_list.Add("iReynoldsNo__0&");                          //30
			names_list.Add("iFlowProfileFactor__0&");                   //31
			names_list.Add("iChirpCwDiffUp__0&");                       //32
			names_list.Add("iChirpCwDiffDn__0&");                       //33
			// No check box adds index 34, so it never becomes a column; it only holds the slot so
			// the second-system names start at 35, matching their value slots.
			names_list.Add(" &");                                       //34 empty space char for System 2 space
            names_list.Add("Gas Flow Velocity System2 @ No Profile Correction__0&");//35
			names_list.Add("iTofUsedPercent_System2__0&");                      //36
			names_list.Add("iTofUsedUpPercent_System2__0&");                    //37
			names_list.Add("iTofUsedDnPercent_System2__0&");                    //38
			names_list.Add("iTxAmplUp_System2__0&");                            //39
			names_list.Add("iTxAmplDn_System2__0&");                            //40
			names_list.Add("iRxAmplUp_System2__0&");                            //41
			names_list.Add("iRxAmplDn_System2__0&");                            //42
			names_list.Add("iCorrLevelUp_System2__0&");                         //43
			names_list.Add("iCorrLevelDn_System2__0&");                         //44
			names_list.Add("iReynoldsNo_System2__0&");                          //45			
			names_list.Add("iReynoldsNo_System2__0&");                          //46
			names_list.Add("iReynoldsNo_System2__0&");                          //47			
			names_list.Add("iReynoldsNo_System2__0&");                          //48
		}
		/// <summary>
		/// Rebuilds the selection from the boxes in a fixed order that becomes the column order:
		/// first-system items by index 1 to 33, then second-system items. A box counts only when
		/// IsChecked is exactly true, so a null box is treated as unticked. Example: with only
		/// chb_vos and chb_ReynoldsNo ticked and a second system present, the list holds names 7,
		/// 30 and 45, and flags b and h are set.
		/// </summary>
		List<string> get_log_regs_list()
		{
			log_regs_list.Clear();

			//time stamp, if selected will always be there
			group_a = false;
			group_b = false;
			group_c = false;
			group_d = false;
			group_e = false;
			group_g = false;
			group_h = false;

			if (chb_vol_flow_ref.IsChecked == true)
			{
				log_regs_list.Add(names_list[1]);
				group_a = true;
			}
			if (chb_vol_flow_act.IsChecked == true)
			{
				log_regs_list.Add(names_list[2]);
				group_a = true;
			}
			if (chb_mass_flow.IsChecked == true)
			{
				log_regs_list.Add(names_list[3]);
				group_a = true;
			}
			if (chb_vel_act.IsChecked == true)
			{
				log_regs_list.Add(names_list[4]);
				group_a = true;
			}
			if (chb_vel_cutoff.IsChecked == true)
			{
				log_regs_list.Add(names_list[5]);
				group_a = true;
			}
			if (chb_vel_noprof.IsChecked == true)
			{
				log_regs_list.Add(names_list[6]);
				group_a = true;
			}
			if (chb_vos.IsChecked == true)
			{
				log_regs_list.Add(names_list[7]);
				group_b = true;
			}
			if (chb_density.IsChecked == true)
			{
				log_regs_list.Add(names_list[8]);
				group_b = true;
			}
			if (chb_mol_weight.IsChecked == true)
			{
				log_regs_list.Add(names_list[9]);
				group_b = true;
			}
			if (chb_alarm.IsChecked == true)
			{
				log_regs_list.Add(names_list[10]);
				group_b = true;
			}
			if (chb_pressure.IsChecked == true)
			{
				log_regs_list.Add(names_list[11]);
				group_c = true;
			}
			if (chb_temperature.IsChecked == true)
			{
				log_regs_list.Add(names_list[12]);
				group_c = true;
			}
			if (chb_HartPressTransm1.IsChecked == true)
			{
				log_regs_list.Add(names_list[13]);
				group_c = true;
			}
			if (chb_HartPressTransm2.IsChecked == true)
			{
				log_regs_list.Add(names_list[14]);
				group_c = true;
			}
			if (chb_HartTempTransm1.IsChecked == true)
			{
				log_regs_list.Add(names_list[15]);
				group_c = true;
			}
			if (chb_HartTempTransm2.IsChecked == true)
			{
				log_regs_list.Add(names_list[16]);
				group_c = true;
			}
			if (chb_HartStatus.IsChecked == true)
			{
				log_regs_list.Add(names_list[17]);
				group_c = true;
			}
			if (chb_iTofUsedPercent.IsChecked == true)
			{
				log_regs_list.Add(names_list[18]);
				group_d = true;
			}
			if (chb_iTofUsedUpPercent.IsChecked == true)
			{
				log_regs_list.Add(names_list[19]);
				group_d = true;
			}
			if (chb_iTofUsedDnPercent.IsChecked == true)
			{
				log_regs_list.Add(names_list[20]);
				group_d = true;
			}
			if (chb_TxAmplUp.IsChecked == true)
			{
				log_regs_list.Add(names_list[21]);
				group_d = true;
			}
			if (chb_TxAmplDn.IsChecked == true)
			{
				log_regs_list.Add(names_list[22]);
				group_d = true;
			}
			if (chb_RxAmplUp.IsChecked == true)
			{
				log_regs_list.Add(names_list[23]);
				group_d = true;
			}
			if (chb_RxAmplDn.IsChecked == true)
			{
				log_regs_list.Add(names_list[24]);
				group_d = true;
			}
			if (chb_CorrLevelUp.IsChecked == true)
			{
				log_regs_list.Add(names_list[25]);
				group_d = true;
			}
			if (chb_CorrLevelDn.IsChecked == true)
			{
				log_regs_list.Add(names_list[26]);
				group_d = true;
			}
			if (chb_IntTemp.IsChecked == true)
			{
				log_regs_list.Add(names_list[27]);
				group_e = true;
			}
			// Update rate sets no group flag; get_list_of_values reads that register on every
			// call, whatever is selected.
			if (chb_UpdateRate.IsChecked == true)
			{
				log_regs_list.Add(names_list[28]);
			}
			if (chb_FlowVelScaleFactor.IsChecked == true)
			{
				log_regs_list.Add(names_list[29]);
				group_g = true;
			}
			if (chb_ReynoldsNo.IsChecked == true)
			{
				log_regs_list.Add(names_list[30]);
				group_h = true;
			}
			if (chb_FlowProfileFactor.IsChecked == true)
			{
				log_regs_list.Add(names_list[31]);
				group_h = true;
			}
			if (chb_ChirpCwDiffUp.IsChecked == true)
			{
				log_regs_list.Add(names_list[32]);
				group_h = true;
			}
			if (chb_ChirpCwDiffDn.IsChecked == true)
			{
				log_regs_list.Add(names_list[33]);
				group_h = true;
			}

            // Second-system columns are added only when MainWindow reports that system as present,
            // and each reuses the first-system box for the same quantity, so one tick can add two
            // columns.
            if (MainWindow._MainWindow.arc.System2Visible == ComboBoxItemIndexType.ItemExists)
            {
                if (chb_vel_noprof.IsChecked == true)
                {
                    log_regs_list.Add(names_list[35]);
                    group_a = true;
                }
                if (chb_iTofUsedPercent.IsChecked == true)
                {
                    log_regs_list.Add(names_list[36]);
                    group_d = true;
                }
                if (chb_iTofUsedUpPercent.IsChecked == true)
                {
                    log_regs_list.Add(names_list[37]);
                    group_d = true;
                }
                if (chb_iTofUsedDnPercent.IsChecked == true)
                {
                    log_regs_list.Add(names_list[38]);
                    group_d = true;
                }
                if (chb_TxAmplUp.IsChecked == true)
                {
                    log_regs_list.Add(names_list[39]);
                    group_d = true;
                }
                if (chb_TxAmplDn.IsChecked == true)
                {
                    log_regs_list.Add(names_list[40]);
                    group_d = true;
                }
                if (chb_RxAmplUp.IsChecked == true)
                {
                    log_regs_list.Add(names_list[41]);
                    group_d = true;
                }
                if (chb_RxAmplDn.IsChecked == true)
                {
                    log_regs_list.Add(names_list[42]);
                    group_d = true;
                }
                if (chb_CorrLevelUp.IsChecked == true)
                {
                    log_regs_list.Add(names_list[43]);
                    group_d = true;
                }
                if (chb_CorrLevelDn.IsChecked == true)
                {
                    log_regs_list.Add(names_list[44]);
                    group_d = true;
                }               
                if (chb_ReynoldsNo.IsChecked == true)
                {
                    log_regs_list.Add(names_list[45]);
                    group_h = true;
                }
            }

            return log_regs_list;
		}
		#endregion  // INITIALIZATION

		#region PROCESSING
		/// <summary>
		/// Reads the values for every group flagged by the last get_log_regs_list call and returns
		/// a 100-slot array indexed like names_list. Slots for unflagged groups, and for any read
		/// whose reply is shorter than checked, stay at the default 0. Several reads also push
		/// formatted strings into MainWindow's arc object, so calling this refreshes those displays
		/// too.
		/// </summary>
		float[] get_list_of_values()
		{
			whole_line_is_read = false;

			float[] t_val = new float[100];

			{
				string bcmd;
				byte[] resp;

				if (group_a)
				{
					// Each reply is decoded as consecutive 4-byte floats starting at byte offset
					// 3; the length check covers the last one read, here offset 23, which needs
					// bytes up to 26 within the 29 checked.
					bcmd = CommsManager.Instance.GetModbuxCmdPfx("tbStdVolumeFlow", 3, 6, -1);
					CommsManager.Instance.WriteRead(bcmd, 29, out resp);
					if (resp.Length >= 29)
					{
						t_val[1] = BitConverter.ToSingle(resp, 3);
						// The custom format keeps at least one integer digit and two decimals in
						// the current culture, e.g. 3.5 becomes "3.50".
						MainWindow._MainWindow.arc.stdVolumeFlow = t_val[1].ToString("######0.00");
						t_val[2] = BitConverter.ToSingle(resp, 7);
						MainWindow._MainWindow.arc.actVolumeFlow = t_val[2].ToString("######0.00");
						t_val[3] = BitConverter.ToSingle(resp, 11);
						MainWindow._MainWindow.arc.massFlow = t_val[3].ToString("######0.00");
						t_val[4] = BitConverter.ToSingle(resp, 15);
						MainWindow._MainWindow.arc.FlowVelocity = t_val[4].ToString("##0.000");
						t_val[5] = BitConverter.ToSingle(resp, 19);
						t_val[6] = BitConverter.ToSingle(resp, 23);
						MainWindow._MainWindow.arc.Tbflowveluncomp = t_val[6].ToString("##0.000");
					}
					// The second system's value for slot 35 is a separate one-value read, made
					// whenever group a is flagged and that system is present.
					if (MainWindow._MainWindow.arc.System2Visible == ComboBoxItemIndexType.ItemExists)
					{
						bcmd = CommsManager.Instance.GetModbuxCmdPfx("tbflowveluncomp2", 3, 1, -1);
						CommsManager.Instance.WriteRead(bcmd, 9, out resp);
						if (resp.Length >= 9)
						{
							t_val[35] = BitConverter.ToSingle(resp, 3);
						}
					}
				}
				if (group_b)
				{
					bcmd = CommsManager.Instance.GetModbuxCmdPfx("tbsoundvel", 3, 4, -1);
					CommsManager.Instance.WriteRead(bcmd, 21, out resp);
					if (resp.Length >= 21)
					{
						t_val[7] = BitConverter.ToSingle(resp, 3);
						MainWindow._MainWindow.arc.VOS = t_val[7].ToString("##0.00");
						t_val[8] = BitConverter.ToSingle(resp, 7);
						t_val[9] = BitConverter.ToSingle(resp, 11);
						t_val[10] = BitConverter.ToSingle(resp, 15);
					}
				}
				if (group_c)
				{
					bcmd = CommsManager.Instance.GetModbuxCmdPfx("tbpressure", 3, 7, -1);
					CommsManager.Instance.WriteRead(bcmd, 33, out resp);
					if (resp.Length >= 33)
					{
						t_val[11] = BitConverter.ToSingle(resp, 3);
						MainWindow._MainWindow.arc.Pressure = t_val[11].ToString("##0.00000");
						t_val[12] = BitConverter.ToSingle(resp, 7);
						MainWindow._MainWindow.arc.Temperature = t_val[12].ToString("##0.00");
						t_val[13] = BitConverter.ToSingle(resp, 11);
						t_val[14] = BitConverter.ToSingle(resp, 15);
						t_val[15] = BitConverter.ToSingle(resp, 19);
						t_val[16] = BitConverter.ToSingle(resp, 23);
						t_val[17] = BitConverter.ToSingle(resp, 27);
					}
				}
				if (group_d)
				{
					// Nine consecutive floats fill slots 18 to 26 in order; the second-system read
					// below uses the same layout for slots 36 to 44.
					bcmd = CommsManager.Instance.GetModbuxCmdPfx("tbacceptedtofupdn", 3, 9, -1);
					CommsManager.Instance.WriteRead(bcmd, 41, out resp);
					if (resp.Length >= 41)
					{
						t_val[18] = BitConverter.ToSingle(resp, 3);
						t_val[19] = BitConverter.ToSingle(resp, 7);
						t_val[20] = BitConverter.ToSingle(resp, 11);
						t_val[21] = BitConverter.ToSingle(resp, 15);
						t_val[22] = BitConverter.ToSingle(resp, 19);
						t_val[23] = BitConverter.ToSingle(resp, 23);
						t_val[24] = BitConverter.ToSingle(resp, 27);
						t_val[25] = BitConverter.ToSingle(resp, 31);
						t_val[26] = BitConverter.ToSingle(resp, 35);
					}
					if (MainWindow._MainWindow.arc.System2Visible == ComboBoxItemIndexType.ItemExists)
					{
						bcmd = CommsManager.Instance.GetModbuxCmdPfx("tbacceptedtofupdn2", 3, 9, -1);
						CommsManager.Instance.WriteRead(bcmd, 41, out resp);
						if (resp.Length >= 41)
						{
							t_val[36] = BitConverter.ToSingle(resp, 3);
							t_val[37] = BitConverter.ToSingle(resp, 7);
							t_val[38] = BitConverter.ToSingle(resp, 11);
							t_val[39] = BitConverter.ToSingle(resp, 15);
							t_val[40] = BitConverter.ToSingle(resp, 19);
							t_val[41] = BitConverter.ToSingle(resp, 23);
							t_val[42] = BitConverter.ToSingle(resp, 27);
							t_val[43] = BitConverter.ToSingle(resp, 31);
							t_val[44] = BitConverter.ToSingle(resp, 35);
						}
					}
				}
				if (group_e)
				{
					bcmd = CommsManager.Instance.GetModbuxCmdPfx("iIntTemp", 3, 1, -1);
					CommsManager.Instance.WriteRead(bcmd, 9, out resp);
					if (resp.Length >= 9)
					{
						t_val[27] = BitConverter.ToSingle(resp, 3);
					}
				}

				// Read on every call, so slot 28 and the update-rate display always refresh;
				// invariant culture gives a '.' decimal separator whatever the machine locale.
				bcmd = CommsManager.Instance.GetModbuxCmdPfx("tbusupdaterate", 3, 1, -1);
				CommsManager.Instance.WriteRead(bcmd, 9, out resp);
				if (resp.Length >= 9)
				{
					t_val[28] = BitConverter.ToSingle(resp, 3);
					MainWindow._MainWindow.arc.Tbusupdaterate = t_val[28].ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
				if (group_g)
				{
					bcmd = CommsManager.Instance.GetModbuxCmdPfx("iFlowVelScaleFactor", 3, 1, -1);
					CommsManager.Instance.WriteRead(bcmd, 9, out resp);
					if (resp.Length >= 9)
					{
						t_val[29] = BitConverter.ToSingle(resp, 3);
					}
				}
				if (group_h)
				{
					// Ten floats are requested but four are kept: offsets 3 and 7 (first and
					// second values) fill slots 30 and 31, and offsets 31 and 35 (eighth and ninth
					// values) fill slots 32 and 33.
					bcmd = CommsManager.Instance.GetModbuxCmdPfx("iReynoldsNo", 3, 10, -1);
					CommsManager.Instance.WriteRead(bcmd, 45, out resp);
					if (resp.Length >= 45)
					{
						t_val[30] = BitConverter.ToSingle(resp, 3);
						t_val[31] = BitConverter.ToSingle(resp, 7);
						t_val[32] = BitConverter.ToSingle(resp, 31);
						t_val[33] = BitConverter.ToSingle(resp, 35);
					}
					if (MainWindow._MainWindow.arc.System2Visible == ComboBoxItemIndexType.ItemExists)
					{
						bcmd = CommsManager.Instance.GetModbuxCmdPfx("iReynoldsNo2", 3, 1, -1);
						CommsManager.Instance.WriteRead(bcmd, 9, out resp);
						if (resp.Length >= 9)
						{
							t_val[45] = BitConverter.ToSingle(resp, 3);
						}
					}
				}
			}

			whole_line_is_read = true;
			return t_val;
		}

		//function called to save data into log file
		public string log_line()
		{
			// The values are read before the time stamp, so the time written is taken after the
			// value reads.
			float[] ls = get_list_of_values();
			string ln = "";

			// If the time read fails, get_time returns an empty string, but the '&' still follows,
			// so the value columns keep their positions.
			ln += get_time();
			ln += "&";

			if (log_regs_list.Count > 0)
			{
				foreach (string item in log_regs_list)
				{
					// IndexOf maps each selected name back to its value slot; e.g. "Velocity of
					// Sound__0&" sits at index 7, so ls[7] is written. String.Format without a
					// provider uses the current culture, so the decimal separator follows the
					// machine locale.
					if (names_list.Contains(item))
					{
						ln += String.Format("{0}&", ls[names_list.IndexOf(item)]);
					}
				}
			}

			if (whole_line_is_read)
				return ln;
			else
				return "";
		}

		//function called at the start of each log file, Headline
		public string generate_headline()
		{
			// The header is the time stamp name followed by each selected name with its own
			// trailing '&', in the same order log_line writes values. Call it after the selection
			// is final, since a later get_log_regs_list call can change the columns.
			string headline = names_list[0];
			foreach (string item in log_regs_list)
			{
				headline += item;
			}

			return headline;
		}

		/// <summary>
		/// Reads six floats from the instrument clock register and formats them as
		/// hour:minute:second, four spaces, then day-month-year; e.g. hour 9, minute 5 and second 7
		/// give "09:05:07". The year is written with default formatting and no padding. Returns an
		/// empty string when the reply is short.
		/// </summary>
		string get_time()
		{
			string dt = "";
			string bcmd = CommsManager.Instance.GetModbuxCmdPfx("tbInstrumentDateTime", 3, 6, -1);
			byte[] resp;
			CommsManager.Instance.WriteRead(bcmd, 29, out resp);
			if (resp.Length >= 29)
			{
				float year = BitConverter.ToSingle(resp, 3);
				float mon = BitConverter.ToSingle(resp, 7);
				float mday = BitConverter.ToSingle(resp, 11);
				float hour = BitConverter.ToSingle(resp, 15);
				float minute = BitConverter.ToSingle(resp, 19);
				// A minute within MainWindow.Epsilon of zero, on either side, is written as
				// exactly 0 before formatting.
				if (Math.Abs(minute) < MainWindow.Epsilon)
				{
					minute = 0;
				}
				float sec = BitConverter.ToSingle(resp, 23);

				dt = hour.ToString("00") + ":" + minute.ToString("00") + ":" + sec.ToString("00") + "    " + mday.ToString("00") + "-" + mon.ToString("00") + "-" + year.ToString();
			}
			return dt;
		}
		#endregion // PROCESSING

		#region EVENT HANDLERS
		//prevent modal to close
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Hiding instead of closing keeps the same instance and its ticks for the next
			// showing, and the selection is rebuilt from them first; the close goes ahead only
			// when available_to_close is true.
			if (available_to_close == false)
			{
				e.Cancel = true;
				log_regs_list = get_log_regs_list();
				this.Hide();
			}
		}

		/// <summary>
		/// Ticking the HART group box ticks all five HART member boxes; the Unchecked handler below
		/// clears the same five.
		/// </summary>
		private void chb_Hart_Checked(object sender, RoutedEventArgs e)
		{
			chb_HartPressTransm1.IsChecked = true;
			chb_HartPressTransm2.IsChecked = true;
			chb_HartTempTransm1.IsChecked = true;
			chb_HartTempTransm2.IsChecked = true;
			chb_HartStatus.IsChecked = true;
		}
		private void chb_Hart_Unchecked(object sender, RoutedEventArgs e)
		{
			chb_HartPressTransm1.IsChecked = false;
			chb_HartPressTransm2.IsChecked = false;
			chb_HartTempTransm1.IsChecked = false;
			chb_HartTempTransm2.IsChecked = false;
			chb_HartStatus.IsChecked = false;
		}

		/// <summary>
		/// The time-of-flight group drives its three member boxes in the same way.
		/// </summary>
		private void chb_TofStats_Checked(object sender, RoutedEventArgs e)
		{
			chb_iTofUsedPercent.IsChecked = true;
			chb_iTofUsedUpPercent.IsChecked = true;
			chb_iTofUsedDnPercent.IsChecked = true;
		}
		private void chb_TofStats_Unchecked(object sender, RoutedEventArgs e)
		{
			chb_iTofUsedPercent.IsChecked = false;
			chb_iTofUsedUpPercent.IsChecked = false;
			chb_iTofUsedDnPercent.IsChecked = false;
		}

		/// <summary>
		/// The Tx/Rx group drives its four amplitude boxes in the same way.
		/// </summary>
		private void chb_TxRxSstats_Checked(object sender, RoutedEventArgs e)
		{
			chb_TxAmplUp.IsChecked = true;
			chb_TxAmplDn.IsChecked = true;
			chb_RxAmplUp.IsChecked = true;
			chb_RxAmplDn.IsChecked = true;
		}
		private void chb_TxRxSstats_Unchecked(object sender, RoutedEventArgs e)
		{
			chb_TxAmplUp.IsChecked = false;
			chb_TxAmplDn.IsChecked = false;
			chb_RxAmplUp.IsChecked = false;
			chb_RxAmplDn.IsChecked = false;
		}

		/// <summary>
		/// The Others group spans nine boxes from several reading groups, including update rate,
		/// which needs no group flag.
		/// </summary>
		private void chb_Others_Checked(object sender, RoutedEventArgs e)
		{
			chb_CorrLevelUp.IsChecked = true;
			chb_CorrLevelDn.IsChecked = true;
			chb_IntTemp.IsChecked = true;
			chb_UpdateRate.IsChecked = true;
			chb_FlowVelScaleFactor.IsChecked = true;
			chb_ReynoldsNo.IsChecked = true;
			chb_FlowProfileFactor.IsChecked = true;
			chb_ChirpCwDiffUp.IsChecked = true;
			chb_ChirpCwDiffDn.IsChecked = true;
		}
		private void chb_Others_Unchecked(object sender, RoutedEventArgs e)
		{
			chb_CorrLevelUp.IsChecked = false;
			chb_CorrLevelDn.IsChecked = false;
			chb_IntTemp.IsChecked = false;
			chb_UpdateRate.IsChecked = false;
			chb_FlowVelScaleFactor.IsChecked = false;
			chb_ReynoldsNo.IsChecked = false;
			chb_FlowProfileFactor.IsChecked = false;
			chb_ChirpCwDiffUp.IsChecked = false;
			chb_ChirpCwDiffDn.IsChecked = false;
		}
		//Group CheckBox becomes indeterminate unless all of its members share the same state
		private void chb_Hart_CheckedChanged(object sender, RoutedEventArgs e)
		{
			// Recomputes the group box from its members. It is first set to null (mixed), then to
			// true only if all five are true, or to false only if all five are false. Moving it to
			// true or false raises its Checked or Unchecked handler, which writes the members back
			// to the state they already hold.
			chb_Hart.IsChecked = null;
			if (
				(chb_HartPressTransm1.IsChecked == true) &&
				(chb_HartPressTransm2.IsChecked == true) &&
				(chb_HartTempTransm1.IsChecked == true) &&
				(chb_HartTempTransm2.IsChecked == true) &&
				(chb_HartStatus.IsChecked == true)
				)
			{
				chb_Hart.IsChecked = true;
			}
			if (
				(chb_HartPressTransm1.IsChecked == false) &&
				(chb_HartPressTransm2.IsChecked == false) &&
				(chb_HartTempTransm1.IsChecked == false) &&
				(chb_HartTempTransm2.IsChecked == false) &&
				(chb_HartStatus.IsChecked == false)
				)
			{
				chb_Hart.IsChecked = false;
			}
		}

		private void chb_TofStats_CheckedChanged(object sender, RoutedEventArgs e)
		{
			// Same mixed-state rule over the three time-of-flight boxes.
			chb_TofStats.IsChecked = null;
			if (
				(chb_iTofUsedPercent.IsChecked == true) &&
				(chb_iTofUsedUpPercent.IsChecked == true) &&
				(chb_iTofUsedDnPercent.IsChecked == true)
				)
			{
				chb_TofStats.IsChecked = true;
			}
			if (
				(chb_iTofUsedPercent.IsChecked == false) &&
				(chb_iTofUsedUpPercent.IsChecked == false) &&
				(chb_iTofUsedDnPercent.IsChecked == false)
				)
			{
				chb_TofStats.IsChecked = false;
			}
		}

		private void chb_TxRxSstats_CheckedChanged(object sender, RoutedEventArgs e)
		{
			// Same mixed-state rule over the four amplitude boxes.
			chb_TxRxSstats.IsChecked = null;
			if (
				(chb_TxAmplUp.IsChecked == true) &&
				(chb_TxAmplDn.IsChecked == true) &&
				(chb_RxAmplUp.IsChecked == true) &&
				(chb_RxAmplDn.IsChecked == true)
				)
			{
				chb_TxRxSstats.IsChecked = true;
			}
			if (
				(chb_TxAmplUp.IsChecked == false) &&
				(chb_TxAmplDn.IsChecked == false) &&
				(chb_RxAmplUp.IsChecked == false) &&
				(chb_RxAmplDn.IsChecked == false)
				)
			{
				chb_TxRxSstats.IsChecked = false;
			}
		}

		private void chb_Others_CheckedChanged(object sender, RoutedEventArgs e)
		{
			// Same mixed-state rule over the nine Others boxes.
			chb_Others.IsChecked = null;
			if (
				(chb_CorrLevelUp.IsChecked == true) &&
				(chb_CorrLevelDn.IsChecked == true) &&
				(chb_IntTemp.IsChecked == true) &&
				(chb_UpdateRate.IsChecked == true) &&
				(chb_FlowVelScaleFactor.IsChecked == true) &&
				(chb_ReynoldsNo.IsChecked == true) &&
				(chb_FlowProfileFactor.IsChecked == true) &&
				(chb_ChirpCwDiffUp.IsChecked == true) &&
				(chb_ChirpCwDiffDn.IsChecked == true) 
				)
			{
				chb_Others.IsChecked = true;
			}
			if (
				(chb_CorrLevelUp.IsChecked == false) &&
				(chb_CorrLevelDn.IsChecked == false) &&
				(chb_IntTemp.IsChecked == false) &&
				(chb_UpdateRate.IsChecked == false) &&
				(chb_FlowVelScaleFactor.IsChecked == false) &&
				(chb_ReynoldsNo.IsChecked == false) &&
				(chb_FlowProfileFactor.IsChecked == false) &&
				(chb_ChirpCwDiffUp.IsChecked == false) &&
				(chb_ChirpCwDiffDn.IsChecked == false)
				)
			{
				chb_Others.IsChecked = false;
			}
		}

		private void chb_default_CheckedChanged(object sender, RoutedEventArgs e)
		{
			// Same rule over the twelve default boxes, which cover names 1 to 12 only, so HART and
			// diagnostic boxes do not affect this group.
			chb_default.IsChecked = null;
			if (
				(chb_vol_flow_ref.IsChecked == true) &&
				(chb_vol_flow_act.IsChecked == true) &&
				(chb_mass_flow.IsChecked == true) &&
				(chb_vel_act.IsChecked == true) &&
				(chb_vel_cutoff.IsChecked == true) &&
				(chb_vel_noprof.IsChecked == true) &&
				(chb_vos.IsChecked == true) &&
				(chb_density.IsChecked == true) &&
				(chb_mol_weight.IsChecked == true) &&
				(chb_alarm.IsChecked == true) &&
				(chb_pressure.IsChecked == true) &&
				(chb_temperature.IsChecked == true)
				)
			{
				chb_default.IsChecked = true;
			}
			if (
				(chb_vol_flow_ref.IsChecked == false) &&
				(chb_vol_flow_act.IsChecked == false) &&
				(chb_mass_flow.IsChecked == false) &&
				(chb_vel_act.IsChecked == false) &&
				(chb_vel_cutoff.IsChecked == false) &&
				(chb_vel_noprof.IsChecked == false) &&
				(chb_vos.IsChecked == false) &&
				(chb_density.IsChecked == false) &&
				(chb_mol_weight.IsChecked == false) &&
				(chb_alarm.IsChecked == false) &&
				(chb_pressure.IsChecked == false) &&
				(chb_temperature.IsChecked == false)
				)
			{
				chb_default.IsChecked = false;
			}
		}

		/// <summary>
		/// Ticks the twelve default readings; Setup relies on this when it ticks chb_default.
		/// </summary>
		private void chb_default_Checked(object sender, RoutedEventArgs e)
		{
			chb_vol_flow_ref.IsChecked = true;
			chb_vol_flow_act.IsChecked = true;
			chb_mass_flow.IsChecked = true;
			chb_vel_act.IsChecked = true;
			chb_vel_cutoff.IsChecked = true;
			chb_vel_noprof.IsChecked = true;
			chb_vos.IsChecked = true;
			chb_density.IsChecked = true;
			chb_mol_weight.IsChecked = true;
			chb_alarm.IsChecked = true;
			chb_pressure.IsChecked = true;
			chb_temperature.IsChecked = true;
		}

		private void chb_default_Unchecked(object sender, RoutedEventArgs e)
		{
			chb_vol_flow_ref.IsChecked = false;
			chb_vol_flow_act.IsChecked = false;
			chb_mass_flow.IsChecked = false;
			chb_vel_act.IsChecked = false;
			chb_vel_cutoff.IsChecked = false;
			chb_vel_noprof.IsChecked = false;
			chb_vos.IsChecked = false;
			chb_density.IsChecked = false;
			chb_mol_weight.IsChecked = false;
			chb_alarm.IsChecked = false;
			chb_pressure.IsChecked = false;
			chb_temperature.IsChecked = false;
		}


		/// <summary>
		/// The selection is rebuilt before hiding, so later header and data lines use the new
		/// columns.
		/// </summary>
		private void bClose_Click(object sender, RoutedEventArgs e)
		{
			log_regs_list = get_log_regs_list();
			this.Hide();
		}

		/// <summary>
		/// Works through the group boxes' Checked handlers; a group box that already reads true
		/// raises no Checked event, so its members are left as they are.
		/// </summary>
		private void bSetAll_Click(object sender, RoutedEventArgs e)
		{
			chb_default.IsChecked = true;
			chb_Others.IsChecked = true;
			chb_TxRxSstats.IsChecked = true;
			chb_TofStats.IsChecked = true;
			chb_Hart.IsChecked = true;
		}

		private void bClearAll_Click(object sender, RoutedEventArgs e)
		{
			// Each group is set to true and then to false because assigning false to a box that
			// already reads false raises no event. The extra step makes sure the Unchecked handler
			// runs and clears every member, after the true step has briefly ticked them all.
			chb_default.IsChecked = true;
			chb_default.IsChecked = false;
			chb_Others.IsChecked = true;
			chb_Others.IsChecked = false;
			chb_TxRxSstats.IsChecked = true;
			chb_TxRxSstats.IsChecked = false;
			chb_TofStats.IsChecked = true;
			chb_TofStats.IsChecked = false;
			chb_Hart.IsChecked = true;
			chb_Hart.IsChecked = false;
		}
		#endregion  // EVENT HANDLERS
	}
}
