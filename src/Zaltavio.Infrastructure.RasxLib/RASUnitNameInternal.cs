using System.Collections.Generic;
using System.Linq;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// A hardware unit as RAS headers name it: its ID, its category and its unit name.
    /// </summary>
    public class RASUnitNameInternal
    {
        /// <summary>
        /// Units seen in RAS headers.
        /// </summary>
        private static readonly List<RASUnitNameInternal> units = new List<RASUnitNameInternal>()
        {
            new RASUnitNameInternal("GON0021", "Goniometer", "Standard"),
            new RASUnitNameInternal("GON0022", "Goniometer", "StandardInplane"),
            new RASUnitNameInternal("ATT0025", "AttachmentHead", "Standard"),
            new RASUnitNameInternal("ATT0033", "AttachmentHead", "ASC6_Reflection"),
            new RASUnitNameInternal("SMP0021", "AttachmentStage", "Z_ChiPhi"),
            new RASUnitNameInternal("CUT0041", "Detector", "DteX250(H)"),
            new RASUnitNameInternal("CUT0051", "Detector", "HyPix3000(H)"),
            new RASUnitNameInternal("CMC0020", "DetectorMonochromator", "None"),
            new RASUnitNameInternal("CBO0021", "IncidentCBO", "CBO"),
            new RASUnitNameInternal("RSS0022", "ReceivingSlitBox1", "Auto_Zr"),
            new RASUnitNameInternal("RCR0022", "ReceivingOptics1", "ROD_adaptor"),
            new RASUnitNameInternal("RSO0021", "ReceivingOptics2", "RPS_adaptor"),
            new RASUnitNameInternal("RRS0022", "ReceivingSlitBox2", "Virtual"),
            new RASUnitNameInternal("ATN0020", "ReceivingAttenuator", "No_unit"),
        };

        /// <summary>
        /// ID of the unit in RAS headers.
        /// </summary>
        public string RasID { get; private set; }

        /// <summary>
        /// Category of the unit.
        /// </summary>
        public string CategoryName { get; private set; }

        /// <summary>
        /// Name of the unit; alternative names are separated by '|'.
        /// </summary>
        public string UnitName { get; private set; }

        /// <summary>
        /// Private, so the static list holds every instance there is, and lookups return those
        /// shared objects.
        /// </summary>
        private RASUnitNameInternal(string rasID, string categoryName, string unitName)
        {
            RasID = rasID;
            CategoryName = categoryName;
            UnitName = unitName;
        }

        /// <summary>
        /// Finds a unit by its RAS ID.
        /// </summary>
        /// <param name="id">RAS ID.</param>
        /// <returns>The unit, or null when it is not known.</returns>
        public static RASUnitNameInternal GetUnitNameInternalByRasID(string id)
        {
            // Exact, case-sensitive match where the first entry in list order wins. An unknown or
            // null ID gives null.
            return units.FirstOrDefault(x => x.RasID == id);
        }

        /// <summary>
        /// Finds a unit by its category and one of its names.
        /// </summary>
        /// <param name="category">Category name.</param>
        /// <param name="unit">Unit name.</param>
        /// <returns>The unit, or null when it is not known.</returns>
        public static RASUnitNameInternal GetUnitNameInternal(string category, string unit)
        {
            // The category must match exactly, and the name must equal one '|'-separated
            // alternative in full. A stored "A|B" matches "B", but not "A|B" or "a".
            return units.FirstOrDefault(x => x.CategoryName == category && x.UnitName.Split('|').Contains(unit));
        }
    }
}
