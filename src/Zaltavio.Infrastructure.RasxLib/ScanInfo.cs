/*
 * Holds the scan settings of one measurement and moves them between a keyed text header and typed
 * properties. ImportRasDataHeader reads the keys it knows, stores their values in the properties
 * and removes each key it consumes, so afterwards the dictionary holds only keys it did not
 * handle. ExportRasDataHeader writes the properties back under the same keys. Scan parameters stay
 * as the raw header strings, while times, the data count and the two flags are parsed into typed
 * values. Times are kept in UTC inside the object and written out as local time, and Copy merges
 * another instance's values into this one.
 */
using System;
using System.Collections.Generic;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
	//==================================================================================
	//	Class:		ScanInfo
	//==================================================================================
	public class ScanInfo
	{
		/// <summary>
		/// Scan parameters are kept as unparsed header text. Null means the value was never read or
		/// set, and export then skips the key.
		/// </summary>
		string axisName = null;
		string startValue = null;
		string stopValue = null;
		string stepValue = null;
		string mode = null;
		string speed = null;
		string resolution = null;
				
		string posUnit = null;
		string intUnit = null;
		string speedUnit = null;

		string ft = null;

		/// <summary>
		/// default(DateTime) marks a time as unset. Export omits the end and DSC times in that case
		/// but still writes the start time.
		/// </summary>
		DateTime startTime;
		DateTime endTime;

		int data_count;

		bool unequalySpaced;
		bool attenuator_automode;

		DateTime dscStartTime;
		DateTime dscEndTime;

		//==============================================================================
		// 1D profile

		public string AxisName
		{
			get { return axisName; }
			set
			{
				axisName = value;
			}
		}
		public string Mode
		{
			get { return mode; }
			set
			{
				mode = value;
			}
		}
		public string Start
		{
			get { return startValue; }
			set
			{
				startValue = value;
			}
		}
		public string Stop
		{
			get { return stopValue; }
			set
			{
				stopValue = value;
			}
		}
		public string Step
		{
			get { return stepValue; }
			set
			{
				stepValue = value;
			}
		}
		public string Speed
		{
			get { return speed; }
			set
			{
				speed = value;
			}
		}
		public string Resolution
		{
			get { return resolution; }
			set
			{
				resolution = value;
			}
		}
		public string FT
		{
			get { return ft; }
			set
			{
				ft = value;
			}
		}
		public string SpeedUnit
		{
			get { return speedUnit; }
			set { speedUnit = value; }
		}
		public string PositionUnit
		{
			get { return posUnit; }
			set { posUnit = value; }
		}
		public string IntensityUnit
		{
			get { return intUnit; }
			set { intUnit = value; }
		}
		public DateTime StartTime
		{
			get { return startTime; }
			set { startTime = value; }
		}
		public DateTime EndTime
		{
			get { return endTime; }
			set { endTime = value; }
		}

		//==========================================================================
		// 2D profiles

		public bool AttenuatorAutoMode
		{
			get { return attenuator_automode; }
			set { attenuator_automode = value; }
		}

		public bool UnequalySpaced
		{
			get { return unequalySpaced; }
			set { unequalySpaced = value; }
		}

		public int DataCount
		{
			get { return data_count; }
			set { data_count = value; }
		}

		public DateTime DscStartTime
		{
			get { return dscStartTime; }
			set { dscStartTime = value; }
		}

		public DateTime DscEndTime
		{
			get { return dscEndTime; }
			set { dscEndTime = value; }
		}

		//==========================================================================
		// constructor: set default values of properties
		public ScanInfo()
		{
			unequalySpaced = false;
			attenuator_automode = false;
		}

		//==========================================================================
		// import_rasdataheader
		internal void ImportRasDataHeader(SerializableSortedDictionary<string, string> header)
		{
			// The internal axis key takes priority. When both axis keys exist, only the internal
			// one is read and removed, so the plain key stays in the dictionary.
			if (header.ContainsKey("*MEAS_SCAN_AXIS_X_INTERNAL") && header["*MEAS_SCAN_AXIS_X_INTERNAL"] != null)
			{
				AxisName = string.Copy(header["*MEAS_SCAN_AXIS_X_INTERNAL"]);				
				header.Remove("*MEAS_SCAN_AXIS_X_INTERNAL");
			}
			else if (header.ContainsKey("*MEAS_SCAN_AXIS_X") && header["*MEAS_SCAN_AXIS_X"] != null)
			{
				AxisName = string.Copy(header["*MEAS_SCAN_AXIS_X"]);				
				header.Remove("*MEAS_SCAN_AXIS_X");
			}

			// Each key below is read only when it is present with a non-null value. A missing or
			// null entry leaves the property as it was, and a null entry is not removed.
			if (header.ContainsKey("*MEAS_SCAN_MODE") && header["*MEAS_SCAN_MODE"] != null)
			{
				Mode = string.Copy(header["*MEAS_SCAN_MODE"]);
				header.Remove("*MEAS_SCAN_MODE");
			}

			if (header.ContainsKey("*MEAS_SCAN_START") && header["*MEAS_SCAN_START"] != null)
			{
				Start = string.Copy(header["*MEAS_SCAN_START"]);
				header.Remove("*MEAS_SCAN_START");
			}
			if (header.ContainsKey("*MEAS_SCAN_STOP") && header["*MEAS_SCAN_STOP"] != null)
			{
				Stop = string.Copy(header["*MEAS_SCAN_STOP"]);
				header.Remove("*MEAS_SCAN_STOP");
			}
			if (header.ContainsKey("*MEAS_SCAN_STEP") && header["*MEAS_SCAN_STEP"] != null)
			{
				Step = string.Copy(header["*MEAS_SCAN_STEP"]);
				header.Remove("*MEAS_SCAN_STEP");
			}
			if (header.ContainsKey("*MEAS_SCAN_SPEED") && header["*MEAS_SCAN_SPEED"] != null)
			{
				Speed = string.Copy(header["*MEAS_SCAN_SPEED"]);
				header.Remove("*MEAS_SCAN_SPEED");
			}
			if (header.ContainsKey("*MEAS_SCAN_FT") && header["*MEAS_SCAN_FT"] != null)
			{
				FT = string.Copy(header["*MEAS_SCAN_FT"]);
				header.Remove("*MEAS_SCAN_FT");
			}

			if (header.ContainsKey("*MEAS_SCAN_SPEED_UNIT") && header["*MEAS_SCAN_SPEED_UNIT"] != null)
			{
				SpeedUnit = string.Copy(header["*MEAS_SCAN_SPEED_UNIT"]);
				header.Remove("*MEAS_SCAN_SPEED_UNIT");
			}
			if (header.ContainsKey("*MEAS_SCAN_UNIT_X") && header["*MEAS_SCAN_UNIT_X"] != null)
			{
				PositionUnit = string.Copy(header["*MEAS_SCAN_UNIT_X"]);
				header.Remove("*MEAS_SCAN_UNIT_X");
			}
			if (header.ContainsKey("*MEAS_SCAN_UNIT_Y") && header["*MEAS_SCAN_UNIT_Y"] != null)
			{
				IntensityUnit = string.Copy(header["*MEAS_SCAN_UNIT_Y"]);
				header.Remove("*MEAS_SCAN_UNIT_Y");
			}
			if (header.ContainsKey("*MEAS_SCAN_RESOLUTION_X") && header["*MEAS_SCAN_RESOLUTION_X"] != null)
			{
				Resolution = string.Copy(header["*MEAS_SCAN_RESOLUTION_X"]);
				header.Remove("*MEAS_SCAN_RESOLUTION_X");
			}

			
			// Layouts are tried under the invariant culture. The first is the one export writes,
			// so exported times read back, and the other two accept month-first text with a four-
			// or two-digit year.
			string[] dateFormats = { "yyyy-MM-dd HH:mm:ss",
									"MM/dd/yyyy HH:mm:ss",
									"MM/dd/yy HH:mm:ss" };
			DateTime dt;
			if (header.ContainsKey("*MEAS_SCAN_START_TIME")) 
			{
				// The parse result is not checked. If the text matches no layout, dt is
				// default(DateTime) and that value, after conversion, is stored. A parsed value
				// has unspecified kind, so ToUniversalTime treats it as local time before
				// converting.
				DateTime.TryParseExact(header["*MEAS_SCAN_START_TIME"], dateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);
				StartTime = dt.ToUniversalTime();
				header.Remove("*MEAS_SCAN_START_TIME");
			}
			if (header.ContainsKey("*MEAS_SCAN_END_TIME")) 
			{
				DateTime.TryParseExact(header["*MEAS_SCAN_END_TIME"], dateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);
				EndTime = dt.ToUniversalTime();
				header.Remove("*MEAS_SCAN_END_TIME");
			}			

			// Unlike the other fields, this flag is reset to false when the key is missing or its
			// text is not true/false in some letter case, so every import overwrites it.
			if (header.ContainsKey("*MEAS_SCAN_UNEQUALY_SPACED"))
			{
				bool tmpBool;
				if (bool.TryParse(header["*MEAS_SCAN_UNEQUALY_SPACED"], out tmpBool))
				{
					UnequalySpaced = tmpBool;
				}
				else
				{
					UnequalySpaced = false;
				}
				header.Remove("*MEAS_SCAN_UNEQUALY_SPACED");
			}
			else
			{
				UnequalySpaced = false;
			}

			if (header.ContainsKey("*MEAS_DATA_COUNT"))
			{
				double tmpDouble;
				// The count is parsed as a double so that text such as "1,024" or "12.0" is
				// accepted. It is then rounded with Math.Round's default to-even rule, so 12.6
				// gives 13 and 2.5 gives 2. Unparseable text leaves DataCount unchanged, but the
				// key is still removed.
				if (double.TryParse(header["*MEAS_DATA_COUNT"], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowTrailingSign, System.Globalization.CultureInfo.InvariantCulture, out tmpDouble))
				{
					DataCount = (int)Math.Round(tmpDouble);
				}
				header.Remove("*MEAS_DATA_COUNT");
			}


			if (header.ContainsKey("*HW_R_ATTENUATER_AUTOMODE"))
			{
				int tmpVal = 0;
				// Any nonzero integer turns the mode on, so "2" gives true and "0" gives false.
				// Text that is not an integer keeps the previous value, but the key is still
				// removed.
				if (int.TryParse(header["*HW_R_ATTENUATER_AUTOMODE"], out tmpVal))
				{
					AttenuatorAutoMode = tmpVal != 0;
				}
				header.Remove("*HW_R_ATTENUATER_AUTOMODE");
			}

			// DSC times go through the same layouts, unchecked parse and UTC conversion as the
			// scan times.
			if (header.ContainsKey("*DSC_MEAS_START_TIME"))
			{
				DateTime.TryParseExact(header["*DSC_MEAS_START_TIME"], dateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);
				DscStartTime = dt.ToUniversalTime();
				header.Remove("*DSC_MEAS_START_TIME");
			}
			if (header.ContainsKey("*DSC_MEAS_END_TIME"))
			{
				DateTime.TryParseExact(header["*DSC_MEAS_END_TIME"], dateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);
				DscEndTime = dt.ToUniversalTime();
				header.Remove("*DSC_MEAS_END_TIME");
			}	
		}

		
		//==========================================================================
		// export_rasdataheader
		internal void ExportRasDataHeader(SerializableSortedDictionary<string, string> header)
		{
			// The axis is written under both axis keys so that import, which prefers the internal
			// key, finds the same value either way.
			if (AxisName != null)
			{
				header["*MEAS_SCAN_AXIS_X"] = string.Copy(AxisName);
				header["*MEAS_SCAN_AXIS_X_INTERNAL"] = string.Copy(AxisName);
			}
			if (Mode != null)
			{
				header["*MEAS_SCAN_MODE"] = string.Copy(Mode);
			}

			// Null string properties are skipped, so any entry already in the header for that key
			// keeps its old value.
			if (Start != null)
			{
				header["*MEAS_SCAN_START"] = string.Copy(Start);
			}
			if (Stop != null)
			{
				header["*MEAS_SCAN_STOP"] = string.Copy(Stop);
			}
			if (Step != null)
			{
				header["*MEAS_SCAN_STEP"] = string.Copy(Step);
			}
			if (Speed != null)
			{
				header["*MEAS_SCAN_SPEED"] = string.Copy(Speed);
			}
			if (FT != null)
			{
				header["*MEAS_SCAN_FT"] = string.Copy(FT);
			}

			if (SpeedUnit != null)
			{
				header["*MEAS_SCAN_SPEED_UNIT"] = string.Copy(SpeedUnit);
			}
			if (PositionUnit != null)
			{
				header["*MEAS_SCAN_UNIT_X"] = string.Copy(PositionUnit);
			}
			if (IntensityUnit != null)
			{
				header["*MEAS_SCAN_UNIT_Y"] = string.Copy(IntensityUnit);
			}
			if (Resolution != null)
			{
				header["*MEAS_SCAN_RESOLUTION_X"] = string.Copy(Resolution);
			}

			// This matches import's first layout. Converting back to local time means a time
			// imported and exported in the same time zone keeps its text.
			string dateFormat = "yyyy-MM-dd HH:mm:ss";
			// The start time is written even when unset, unlike the end and DSC times below.
			header["*MEAS_SCAN_START_TIME"] = StartTime.ToLocalTime().ToString(dateFormat, System.Globalization.CultureInfo.InvariantCulture);
			if (!EndTime.Equals(default(DateTime)))
			{
				header["*MEAS_SCAN_END_TIME"] = EndTime.ToLocalTime().ToString(dateFormat, System.Globalization.CultureInfo.InvariantCulture);
			}
			
			// bool.ToString gives "True" or "False", which import's bool.TryParse accepts
			// regardless of case.
			header["*MEAS_SCAN_UNEQUALY_SPACED"] = UnequalySpaced.ToString();
			header["*MEAS_DATA_COUNT"] = DataCount.ToString();
			// Written as "1" or "0", which matches import's nonzero-integer test.
			header["*HW_R_ATTENUATER_AUTOMODE"] = AttenuatorAutoMode ? "1" : "0";

			if (!DscStartTime.Equals(default(DateTime)))
			{
				header["*DSC_MEAS_START_TIME"] = DscStartTime.ToLocalTime().ToString(dateFormat, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (!DscEndTime.Equals(default(DateTime)))
			{
				header["*DSC_MEAS_END_TIME"] = DscEndTime.ToLocalTime().ToString(dateFormat, System.Globalization.CultureInfo.InvariantCulture);
			}
		}


		/// <summary>
		/// Merges another instance into this one. A null argument does nothing, and null strings in
		/// the source keep this object's current values. The time, count and flag fields are always
		/// overwritten, including with unset defaults.
		/// </summary>
		public void Copy(ScanInfo scanInfo)
		{
			if (scanInfo == null)
			{
				return;
			}

			if (scanInfo.AxisName != null)
			{
				AxisName = string.Copy(scanInfo.AxisName);
			}
			if (scanInfo.Mode != null)
			{
				Mode = string.Copy(scanInfo.Mode);
			}

			if (scanInfo.Start != null)
			{
				Start = string.Copy(scanInfo.Start);
			}
			if (scanInfo.Stop != null)
			{
				Stop = string.Copy(scanInfo.Stop);
			}
			if (scanInfo.Step != null)
			{
				Step = string.Copy(scanInfo.Step);
			}
			if (scanInfo.Speed != null)
			{
				Speed = string.Copy(scanInfo.Speed);
			}
			if (scanInfo.FT != null)
			{
				FT = string.Copy(scanInfo.FT);
			}

			if (scanInfo.SpeedUnit != null)
			{
				SpeedUnit = string.Copy(scanInfo.SpeedUnit);
			}
			if (scanInfo.PositionUnit != null)
			{
				PositionUnit = string.Copy(scanInfo.PositionUnit);
			}
			if (scanInfo.IntensityUnit != null)
			{
				IntensityUnit = string.Copy(scanInfo.IntensityUnit);
			}
			if (scanInfo.Resolution != null)
			{
				Resolution = string.Copy(scanInfo.Resolution);
			}

			StartTime = scanInfo.StartTime;
			EndTime = scanInfo.EndTime;

			UnequalySpaced = scanInfo.UnequalySpaced;
			DataCount = scanInfo.DataCount;
			AttenuatorAutoMode = scanInfo.AttenuatorAutoMode;
			DscStartTime = scanInfo.DscStartTime;
			DscEndTime = scanInfo.DscEndTime;
		}
	}
}
