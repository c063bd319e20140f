/*
 * Holds the X-ray source settings from a RAS header. Tube, target, focus, current, voltage and
 * their units are kept as raw strings, while the target atomic number and three characteristic
 * wavelengths are kept as numbers. ImportRasDataHeader consumes each known key from the sorted
 * dictionary, parses the numeric ones with the invariant culture, and leaves a property untouched
 * when its key is missing or its text does not parse. ExportRasDataHeader writes a string property
 * only when it is non-null but always writes the four numeric entries. Copy merges the string
 * properties and always takes the numeric values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// X線発生装置情報
    /// </summary>
    public class XrayGenerator
    {
        /// <summary>
        /// 装置タイプ
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// ビームのサイズ
        /// </summary>
        public string FocusSize { get; set; }

        /// <summary>
        /// ビームの形状
        /// </summary>
        public string FocusType { get; set; }

        /// <summary>
        /// 装置の名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ターゲットの原子番号
        /// </summary>
        public int TargetAtomicNumber { get; set; }

        /// <summary>
        /// ターゲットの名称
        /// </summary>
        public string TargetName { get; set; }

        /// <summary>
        /// X線タイプ（固定/位置可変）
        /// </summary>
        public string WaveType { get; set; }

        /// <summary>
        /// 焦点の名称
        /// </summary>
        public string TubeName { get; set; }

        /// <summary>
        /// 印加電流
        /// </summary>
        public string Current { get; set; }

        /// <summary>
        /// 印加電流の単位
        /// </summary>
        public string CurrentUnit { get; set; }

        /// <summary>
        /// 印加電圧
        /// </summary>
        public string Voltage { get; set; }

        /// <summary>
        /// 印加電圧の単位
        /// </summary>
        public string VoltageUnit { get; set; }

        /// <summary>
        /// Kβの波長
        /// </summary>
        public double WavelengthKbeta { get; set; }

        /// <summary>
        /// Kα1の波長
        /// </summary>
        public double WavelengthKalpha1 { get; set; }

        /// <summary>
        /// Kα２の波長
        /// </summary>
        public double WavelengthKalpha2 { get; set; }

        /// <summary>
        /// Import from SerializableSortedDictionary&lt;string, string&gt; for RAS data
        /// </summary>
        /// <param name="header"></param>
        /// <remarks>
        /// Parameters used in the dictionary will be deleted after the info import is complete.
        /// </remarks>
        internal void ImportRasDataHeader(SerializableSortedDictionary<string, string> header)
        {             
            // Each string key is copied into its property and then removed from the header. A
            // missing key leaves that property's previous value in place.
            if (header.ContainsKey("*HW_XG_TYPE"))
            {                 
                this.Type = string.Copy(header["*HW_XG_TYPE"]);                 
                header.Remove("*HW_XG_TYPE");             
            }             
            if (header.ContainsKey("*HW_XG_FOCUS"))
            {                 
                this.FocusSize = string.Copy(header["*HW_XG_FOCUS"]);                 
                header.Remove("*HW_XG_FOCUS");             
            }             
            if (header.ContainsKey("*HW_XG_FOCUS_TYPE"))
            {                 
                this.FocusType = string.Copy(header["*HW_XG_FOCUS_TYPE"]);                 
                header.Remove("*HW_XG_FOCUS_TYPE");             
            }             
            if (header.ContainsKey("*HW_XG_NAME"))
            {                 
                this.Name = string.Copy(header["*HW_XG_NAME"]);                 
                header.Remove("*HW_XG_NAME");             
            }             
            // The target name and the atomic number are separate keys, and neither is derived from
            // the other here, so the two can disagree if the header does.
            if (header.ContainsKey("*HW_XG_TARGET_NAME"))
            {                 
                this.TargetName = string.Copy(header["*HW_XG_TARGET_NAME"]);                 
                header.Remove("*HW_XG_TARGET_NAME");             
            }             
            // The atomic number is parsed as a double rather than an int, so text such as "29.0"
            // or "2.9E1" is accepted. NumberStyles.Number also allows surrounding whitespace, a
            // leading sign and, in the invariant culture, comma thousands separators.
            if (header.ContainsKey("*HW_XG_TARGET_ATOMIC_NUMBER"))
            {                 
                double val;                 
                if (Double.TryParse(header["*HW_XG_TARGET_ATOMIC_NUMBER"], NumberStyles.Number | NumberStyles.AllowExponent,                                     
                        CultureInfo.InvariantCulture, out val))                 
                {                     
                    // Math.Round uses round-half-to-even by default, so 28.5 becomes 28 and 29.5
                    // becomes 30 before the cast to int.
                    this.TargetAtomicNumber = (int)Math.Round(val);                 
                }                 
                // The key is removed even when parsing fails. Unreadable text is therefore
                // dropped, and TargetAtomicNumber keeps whatever it held before, which is 0 on a
                // new object.
                header.Remove("*HW_XG_TARGET_ATOMIC_NUMBER");             
            }             
            // Wave type is a measurement-condition key, while the entries around it are hardware
            // keys; both kinds are taken from the same dictionary.
            if (header.ContainsKey("*MEAS_COND_XG_WAVE_TYPE"))
            {                 
                this.WaveType = string.Copy(header["*MEAS_COND_XG_WAVE_TYPE"]);                 
                header.Remove("*MEAS_COND_XG_WAVE_TYPE");             
            }             
            if (header.ContainsKey("*HW_XG_TUBENAME"))
            {                 
                this.TubeName = string.Copy(header["*HW_XG_TUBENAME"]);                 
                header.Remove("*HW_XG_TUBENAME");             
            }             
            // Current and voltage values come from measurement-condition keys, and their units
            // come from hardware keys. Each is imported on its own, so a value can arrive without
            // its unit.
            if (header.ContainsKey("*MEAS_COND_XG_CURRENT"))             
            {                 
                this.Current = string.Copy(header["*MEAS_COND_XG_CURRENT"]);                 
                header.Remove("*MEAS_COND_XG_CURRENT");             
            }             
            if (header.ContainsKey("*MEAS_COND_XG_VOLTAGE"))
            {                 
                this.Voltage = string.Copy(header["*MEAS_COND_XG_VOLTAGE"]);                 
                header.Remove("*MEAS_COND_XG_VOLTAGE");             
            }             
            if (header.ContainsKey("*HW_XG_CURRENT_UNIT"))             
            {                 
                this.CurrentUnit = string.Copy(header["*HW_XG_CURRENT_UNIT"]);                 
                header.Remove("*HW_XG_CURRENT_UNIT");             
            }             
            if (header.ContainsKey("*HW_XG_VOLTAGE_UNIT"))             
            {                 
                this.VoltageUnit = string.Copy(header["*HW_XG_VOLTAGE_UNIT"]);                 
                header.Remove("*HW_XG_VOLTAGE_UNIT");             
            }             
            // Wavelengths use the same parse-then-remove pattern as the atomic number but keep the
            // full double. For example, "1.54056" is stored as 1.54056, and text that fails to
            // parse leaves the old value, which is 0 on a fresh instance.
            if (header.ContainsKey("*HW_XG_WAVE_LENGTH_BETA"))
            {                 
                double val;                 
                if (Double.TryParse(header["*HW_XG_WAVE_LENGTH_BETA"], NumberStyles.Number | NumberStyles.AllowExponent,                                     
                        CultureInfo.InvariantCulture, out val))                 
                {                     
                    this.WavelengthKbeta = val;                 
                }                 
                header.Remove("*HW_XG_WAVE_LENGTH_BETA");             
            }             
            // Kα1 follows the same rule: the key is consumed even if the text is not a number.
            if (header.ContainsKey("*HW_XG_WAVE_LENGTH_ALPHA1"))             
            {                 
                double val;                 
                if (Double.TryParse(header["*HW_XG_WAVE_LENGTH_ALPHA1"], NumberStyles.Number | NumberStyles.AllowExponent,                                     
                        CultureInfo.InvariantCulture, out val))                 
                {                     
                    this.WavelengthKalpha1 = val;                 
                }                 
                header.Remove("*HW_XG_WAVE_LENGTH_ALPHA1");             
            }             
            // Kα2 is the last key consumed. Anything else stays in the dictionary for other
            // readers.
            if (header.ContainsKey("*HW_XG_WAVE_LENGTH_ALPHA2"))             
            {                 
                double val;                 
                if (Double.TryParse(header["*HW_XG_WAVE_LENGTH_ALPHA2"], NumberStyles.Number | NumberStyles.AllowExponent,                                     
                        CultureInfo.InvariantCulture, out val))                 
                {                     
                    this.WavelengthKalpha2 = val;                 
                }                 
                header.Remove("*HW_XG_WAVE_LENGTH_ALPHA2");             
            }         
        }

        /// <summary>
        /// Export to SerializableSortedDictionary&lt;string, string&gt; for RAS data
        /// </summary>
        /// <param name="header"></param>        
        internal void ExportRasDataHeader(SerializableSortedDictionary<string, string> header)
        {             
            // String properties are written only when they are non-null, and each write overwrites
            // any existing entry under that key. A null property leaves the dictionary's current
            // entry for that key as it is.
            if (this.Type != null)
            {                 
                header["*HW_XG_TYPE"] = string.Copy(this.Type);             
            }             
            if (this.FocusSize != null)
            {                 
                header["*HW_XG_FOCUS"] = string.Copy(this.FocusSize);             
            }             
            if (this.FocusType != null)
            {                 
                header["*HW_XG_FOCUS_TYPE"] = string.Copy(this.FocusType);             
            }             
            if (this.Name != null)
            {                 
                header["*HW_XG_NAME"] = string.Copy(this.Name);             
            }             
            // The atomic number is always written, even if it was never set, so a header that
            // lacked this key gains "0" after a round trip through import and export.
            header["*HW_XG_TARGET_ATOMIC_NUMBER"] = this.TargetAtomicNumber.ToString();             
            if (this.TargetName != null)
            {                 
                header["*HW_XG_TARGET_NAME"] = string.Copy(this.TargetName);             
            }             
            if (this.WaveType != null)
            {                 
                header["*MEAS_COND_XG_WAVE_TYPE"] = string.Copy(this.WaveType);              
            }             
            if (this.TubeName != null)
            {                 
                header["*HW_XG_TUBENAME"] = string.Copy(this.TubeName);             
            }             
            if (this.Current != null)
            {                 
                header["*MEAS_COND_XG_CURRENT"] = string.Copy(this.Current);             
            }             
            if (this.CurrentUnit != null)
            {                 
                header["*HW_XG_CURRENT_UNIT"] = string.Copy(this.CurrentUnit);             
            }             
            if (this.Voltage != null)
            {                 
                header["*MEAS_COND_XG_VOLTAGE"] = string.Copy(this.Voltage);             
            }             
            if (this.VoltageUnit != null)
            {                 
                header["*HW_XG_VOLTAGE_UNIT"] = string.Copy(this.VoltageUnit);             
            }             
            // The wavelengths are always written with six decimals in the invariant culture. For
            // example, 1.5405929 becomes "1.540593" and an unset 0 becomes "0.000000", so an
            // export followed by an import keeps only six decimal places.
            header["*HW_XG_WAVE_LENGTH_BETA"] = this.WavelengthKbeta.ToString("F6", CultureInfo.InvariantCulture);             
            header["*HW_XG_WAVE_LENGTH_ALPHA1"] = this.WavelengthKalpha1.ToString("F6", CultureInfo.InvariantCulture);             
            header["*HW_XG_WAVE_LENGTH_ALPHA2"] = this.WavelengthKalpha2.ToString("F6", CultureInfo.InvariantCulture);         
        }

        /// <summary>
        /// 内容をコピーする
        /// </summary>
        /// <param name="xrayGenerator">コピー元</param>
        public void Copy(XrayGenerator xrayGenerator)         
        {             
            // A null source is ignored and this object is left unchanged.
            if (xrayGenerator == null)
            {                 
                return;             
            }             
            // String fields that are null in the source keep this object's values, so those fields
            // are merged rather than replaced.
            if (xrayGenerator.Type != null)
            {                 
                this.Type = string.Copy(xrayGenerator.Type);             
            }             
            if (xrayGenerator.FocusSize != null)
            {                 
                this.FocusSize = string.Copy(xrayGenerator.FocusSize);             
            }             
            if (xrayGenerator.FocusType != null)
            {                 
                this.FocusType = string.Copy(xrayGenerator.FocusType);             
            }             
            if (xrayGenerator.Name != null)
            {                 
                this.Name = string.Copy(xrayGenerator.Name);             
            }             
            // The numeric fields cannot be null, so they are always taken from the source. A
            // source whose atomic number was never set overwrites this one with 0.
            this.TargetAtomicNumber = xrayGenerator.TargetAtomicNumber;             
            if (xrayGenerator.TargetName != null)
            {                 
                this.TargetName = string.Copy(xrayGenerator.TargetName);             
            }             
            if (xrayGenerator.WaveType != null)
            {                 
                this.WaveType = string.Copy(xrayGenerator.WaveType);             
            }             
            if (xrayGenerator.TubeName != null)
            {                 
                this.TubeName = string.Copy(xrayGenerator.TubeName);             
            }             
            if (xrayGenerator.Current != null)
            {                 
                this.Current = string.Copy(xrayGenerator.Current);             
            }             
            if (xrayGenerator.CurrentUnit != null)
            {                 
                this.CurrentUnit = string.Copy(xrayGenerator.CurrentUnit);             
            }             
            if (xrayGenerator.Voltage != null)
            {                 
                this.Voltage = string.Copy(xrayGenerator.Voltage);             
            }             
            if (xrayGenerator.VoltageUnit != null)             
            {                 
                this.VoltageUnit = string.Copy(xrayGenerator.VoltageUnit);             
            }             
            // The three wavelengths are likewise always overwritten, even when the source still
            // holds its default of 0.
            this.WavelengthKbeta = xrayGenerator.WavelengthKbeta;             
            this.WavelengthKalpha1 = xrayGenerator.WavelengthKalpha1;             
            this.WavelengthKalpha2 = xrayGenerator.WavelengthKalpha2;         
        }
    }
}
