/*
 * Translates axis names between the names used in RAS data, which are the keys, and internal
 * component names, which are the values, through one shared static dictionary. Several keys share
 * a value; e.g. "IncidentSlitBox", "IncidentSlitBox-_Axis" and "SlitDS" all map to "IS". So the
 * RAS-to-internal direction is a single lookup, while the reverse direction has to scan every
 * entry and can find several matches. Names not in the table come back unchanged in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zaltavio.Infrastructure.RasxLib
{
    public class RasxAxisNameConverter
    {
        /// <summary>
        /// Keys must be unique: a duplicate in this initializer makes Dictionary.Add throw during
        /// type initialization. The field is public and mutable, so any change to it affects every
        /// conversion.
        /// </summary>
        static public Dictionary<string, string> RasKeyDictionary = new Dictionary<string, string>()
        {
            { "Theta","Theta" },
            { "TwoTheta","TwoTheta" },
            { "TwoThetaChi","TwoThetaChi" },
            { "Attenuator","Attenuator" },
            { "HV","HV" },
            { "Omega","Omega" },
            { "OmegaM1","OmegaM1" },
            { "Phi","Phi" },
            { "Alpha","Alpha" },
            { "Beta","Beta" },
            { "PHA","PHA" },
            { "Rx","Rx" },
            { "Ry","Ry" },
            { "RHLSlit","RHLSlit" },
            { "S","S" },
            { "SHLSlit","SHLSlit" },
            { "ThetaS","ThetaS" },
            { "ThetaD","ThetaD" },
            { "Ts","Ts" },
            { "Zs","Zs" },
            { "T","T" },
            { "TwoThetaOmega","TwoThetaOmega" },
            { "TwoThetaTheta","TwoThetaTheta" },
            { "OmegaTwoTheta","OmegaTwoTheta" },
            { "TwoThetaPhi","TwoThetaPhi" },
            { "X","X" },
            { "Y","Y" },
            { "Z","Z" },
            { "kV","Voltage" },
            { "mA","Current" },
            { "Chi","Chi" },
            { "CBO","SelectionSlit" },
            { "IncidentMonochromator","IncidentOptics"},
            { "IncidentMonochromator-OmegaM","OmegaM"},
            { "IncidentSollerSlit","ISS" },
            { "IncidentSlitBox","IS" },
            { "IncidentSlitBox-_Axis","IS" },
            { "IncidentAxdSlit","LLS" },
            { "LLS","LLS" },
            { "ReceivingSlitBox1","RS1" },
            { "ReceivingSlitBox1-_Axis","RS1" },
            { "Zr","Zr" },
            { "ReceivingOptics","ReceivingOptics1" },
            { "ReceivingOptics-OmegaA","OmegaA" },
            { "ReceivingSollerSlit","RSS" },
            { "ReceivingSlitBox2","RS2" },
            { "ReceivingSlitBox2-_Axis","RS2" },
            { "ReceivingSlitBox2-Zd","Zd" },
            { "CounterSlit","DetectorSlit" },
            { "CounterMonochromator","MirrorType" },
            { "CounterMonochromatorKind","DetectorMonochromator" },
            { "TwoThetaChiPhi","TwoThetaChiPhi" },
            { "TwoThetaChiChi","TwoThetaChiChi" },
            { "IncidentMonochromator-InAttenuator","InAttenuator" },
            { "IncidentPrimary","IncidentPrimary" },
            { "Filter","Filter1" },
            { "Qx","Qx" },
            { "Qy","Qy" },
            { "Qz","Qz" },
            { "CBO-M","M" },
            { "DHLSlit","LLS" },
            { "SlitSS","RS1" },
            { "SlitRS","RS2" },
            { "SlitDS","IS" },
            { "AlphaT","AlphaT" },
            { "BetaT","BetaT" },
            { "AlphaI","AlphaI" },
            { "BetaI","BetaI" },
        };

        // Convert from component axis name to RASX axis name
        static public string ConvertToRASAxisNameInternal(string axisName)
        {
            // A linear scan that returns the first key whose value matches, in dictionary
            // enumeration order; e.g. "LLS" matches "IncidentAxdSlit", "LLS" and "DHLSlit", and
            // only one of them is returned.
            foreach (KeyValuePair<string, string> kv in RasKeyDictionary)
            {
                if (kv.Value == axisName)
                {
                    return kv.Key;
                }
            }

            return axisName;
        }

        // Get all RAS axis names corresponding to internal axis name
        static public List<string> GetRasAxisNamesInternal(string axisName)
        {
            // Collects every key that maps to the name; e.g. "RS1" yields "ReceivingSlitBox1",
            // "ReceivingSlitBox1-_Axis" and "SlitSS". The list is never empty, because an unknown
            // name is returned as its only element.
            List<string> retval = new List<string>();
            foreach (KeyValuePair<string, string> kv in RasKeyDictionary)
            {
                if (kv.Value == axisName)
                {
                    retval.Add(kv.Key);
                }
            }
            if (retval.Count == 0)
            {
                retval.Add(axisName);
            }
            return retval;
        }

        // Convert from component axis name to RASX axis names
        // NOTE : it returns list due to the situation of many original axis -> internal axis mapping
        static public List<string> ConvertToRASAxisNamesInternal(string axisName)
        {
            return GetRasAxisNamesInternal(axisName);
        }

        // Convert from RASX axis name to component axis name
        static public string ConvertFromRASAxisNameInternal(string rasAxisName)
        {
            // TryGetValue sets retval to null on a miss, which is why the input is returned
            // explicitly afterwards. For example, "kV" gives "Voltage", while "Voltage" is not a
            // key and comes back as is. Lookups are case-sensitive, and a null name throws
            // ArgumentNullException from the dictionary.
            string retval = rasAxisName;
            if (RasKeyDictionary.TryGetValue(rasAxisName, out retval))
            {
                return retval;
            }
            return rasAxisName;
        }

    }
}
