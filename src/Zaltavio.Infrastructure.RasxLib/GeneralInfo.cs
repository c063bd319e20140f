/*
 * Moves the descriptive strings of a measurement file between this object and header dictionaries
 * of string keys and values. ImportRasDataHeader reads keys that start with "*FILE_" and removes
 * each one it uses, so the caller is left with only the entries this class does not handle.
 * ExportRasDataHeader writes the same keys back for every property that is not null. Copy merges
 * non-null values from another instance. The dTREK pair maps just four properties, under other key
 * names, and the dTREK import leaves the dictionary unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// General file information used in RAS File.
    /// </summary>
    public class GeneralInfo : Node
    {
        /// <summary>
        /// Information about a operator.
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// Information about a user group.
        /// </summary>
        public string UserGroup { get; set; }

        /// <summary>
        /// A comment about the file.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// The sample name, if any.
        /// </summary>
        public string SampleName { get; set; }

        /// <summary>
        /// The file type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// The application version number.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Memos about the file.
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// System name.
        /// </summary>
        public string SystemName { get; set; }

        /// <summary>
        /// Type of measurement data (raw data, stored).
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// Ras package ID.
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// Part ID. Always "General" for RAS Version-2.
        /// </summary>
        public string PartName { get; set; }

        /// <summary>
        /// Copy member variables of a given header into itself.
        /// </summary>
        /// <param name="header"></param>
        internal void ImportRasDataHeader(SerializableSortedDictionary<string, string> header)
        {
            // Each block acts only when its key is present. A missing key keeps the property's
            // current value instead of clearing it, so importing into an instance that already has
            // values merges with them. Example: {"*FILE_SAMPLE":"A1","*X":"y"} sets SampleName to
            // "A1" and leaves the other ten properties as they were.
            if (header.ContainsKey("*FILE_OPERATOR"))
            {
                Operator = String.Copy(header["*FILE_OPERATOR"]);
                // The key is removed after its value is copied, so when the method returns the
                // dictionary holds only entries that no block handled. In the example above only
                // "*X" is left. A second call on the same dictionary finds none of these keys and
                // changes nothing.
                header.Remove("*FILE_OPERATOR");
            }

            if (header.ContainsKey("*FILE_USERGROUP"))
            {
                UserGroup = String.Copy(header["*FILE_USERGROUP"]);
                header.Remove("*FILE_USERGROUP");
            }

            if (header.ContainsKey("*FILE_COMMENT"))
            {
                Comment = String.Copy(header["*FILE_COMMENT"]);
                header.Remove("*FILE_COMMENT");
            }

            if (header.ContainsKey("*FILE_SAMPLE"))
            {
                SampleName = String.Copy(header["*FILE_SAMPLE"]);
                header.Remove("*FILE_SAMPLE");
            }

            if (header.ContainsKey("*FILE_TYPE"))
            {
                Type = String.Copy(header["*FILE_TYPE"]);
                header.Remove("*FILE_TYPE");
            }

            if (header.ContainsKey("*FILE_MEMO"))
            {
                Memo = String.Copy(header["*FILE_MEMO"]);
                header.Remove("*FILE_MEMO");
            }

            if (header.ContainsKey("*FILE_VERSION"))
            {
                Version = String.Copy(header["*FILE_VERSION"]);
                header.Remove("*FILE_VERSION");
            }

            if (header.ContainsKey("*FILE_SYSTEM_NAME"))
            {
                SystemName = String.Copy(header["*FILE_SYSTEM_NAME"]);
                header.Remove("*FILE_SYSTEM_NAME");
            }

            if (header.ContainsKey("*FILE_DATA_TYPE"))
            {
                DataType = String.Copy(header["*FILE_DATA_TYPE"]);
                header.Remove("*FILE_DATA_TYPE");
            }

            if (header.ContainsKey("*FILE_PACKAGE_NAME"))
            {
                PackageName = String.Copy(header["*FILE_PACKAGE_NAME"]);
                header.Remove("*FILE_PACKAGE_NAME");
            }

            if (header.ContainsKey("*FILE_PART_ID"))
            {
                // The property and its key have different names here, PartName and
                // "*FILE_PART_ID", and the export uses the same pairing.
                PartName = String.Copy(header["*FILE_PART_ID"]);
                header.Remove("*FILE_PART_ID");
            }
        }

        /// <summary>
        /// Copy member variables from itself into a passed param.
        /// </summary>
        /// <param name="header"></param>
        internal void ExportRasDataHeader(SerializableSortedDictionary<string, string> header)
        {
            // A null property writes nothing, so a key that is already in the dictionary keeps its
            // old value rather than being removed. The indexer overwrites a key that exists and
            // adds one that does not. Exporting right after ImportRasDataHeader puts back the
            // removed keys for every property that is still non-null.
            if (Operator != null) {
                header["*FILE_OPERATOR"] = String.Copy(Operator);
            }

            if (UserGroup != null) {
                header["*FILE_USERGROUP"] = String.Copy(UserGroup);
            }

            if (Comment != null) {
                header["*FILE_COMMENT"] = String.Copy(Comment);
            }

            if (SampleName != null) {
                header["*FILE_SAMPLE"] = String.Copy(SampleName);
            }

            if (Type != null) {
                header["*FILE_TYPE"] = String.Copy(Type);
            }

            if (Version != null) {
                header["*FILE_VERSION"] = String.Copy(Version);
            }

            if (Memo != null) {
                header["*FILE_MEMO"] = String.Copy(Memo);
            }

            if (SystemName != null) {
                header["*FILE_SYSTEM_NAME"] = String.Copy(SystemName);
            }

            if (DataType != null) {
                header["*FILE_DATA_TYPE"] = String.Copy(DataType);
            }

            if (PackageName != null) {
                header["*FILE_PACKAGE_NAME"] = String.Copy(PackageName);
            }

            if (PartName != null) {
                header["*FILE_PART_ID"] = String.Copy(PartName);
            }
        }

        /// <summary>
        /// Copies the defined member variables from a given GeneralInfo.
        /// </summary>
        /// <param name="generalInfo"></param>
        public void Copy(GeneralInfo generalInfo)
        {
            // A null source counts as having nothing to copy, so the method returns without
            // changing anything.
            if (generalInfo == null) {
                return;
            }

            // Only non-null source values are taken, so Copy lays them over this instance rather
            // than replacing it. A property that is null in the source keeps this instance's
            // value. String.Copy gives each property its own string instance with the same text.
            if (generalInfo.Operator != null) {
                Operator = String.Copy(generalInfo.Operator);
            }

            if (generalInfo.UserGroup != null) {
                UserGroup = String.Copy(generalInfo.UserGroup);
            }

            if (generalInfo.Comment != null) {
                Comment = String.Copy(generalInfo.Comment);
            }

            if (generalInfo.SampleName != null) {
                SampleName = String.Copy(generalInfo.SampleName);
            }

            if (generalInfo.Type != null) {
                Type = String.Copy(generalInfo.Type);
            }

            if (generalInfo.Version != null) {
                Version = String.Copy(generalInfo.Version);
            }

            if (generalInfo.Memo != null) {
                Memo = String.Copy(generalInfo.Memo);
            }

            if (generalInfo.SystemName != null) {
                SystemName = String.Copy(generalInfo.SystemName);
            }

            if (generalInfo.DataType != null) {
                DataType = String.Copy(generalInfo.DataType);
            }

            if (generalInfo.PackageName != null) {
                PackageName = String.Copy(generalInfo.PackageName);
            }

            if (generalInfo.PartName != null) {
                PartName = String.Copy(generalInfo.PartName);
            }
        }

        /// <summary>
        /// Copy member variables of a given header into itself.
        /// </summary>
        /// <param name="dtHeader"></param>
        internal void ImportDtrekHeader(SerializableDictionary<string, string> dtHeader)
        {
            // The dTREK mapping covers four properties only, under key names without the "*FILE_"
            // prefix. Unlike the RAS import it removes no keys, so reading the same header again
            // gives the same result.
            if (dtHeader.ContainsKey("OPERATOR_NAME")) {
                this.Operator = string.Copy(dtHeader["OPERATOR_NAME"]);
            }

            if (dtHeader.ContainsKey("COMMENT")) {
                this.Comment = string.Copy(dtHeader["COMMENT"]);
            }

            if (dtHeader.ContainsKey("SAMPLE_NAME")) {
                this.SampleName = string.Copy(dtHeader["SAMPLE_NAME"]);
            }

            if (dtHeader.ContainsKey("MEMO")) {
                this.Memo = string.Copy(dtHeader["MEMO"]);
            }
        }

        /// <summary>
        /// Copy member variables from itself into a passed param.
        /// </summary>
        /// <param name="dtHeader"></param>
        internal void ExportDtrekHeader(SerializableDictionary<string, string> dtHeader)
        {
            // The same null rule as the RAS export applies, limited to the four properties the
            // dTREK import reads. Type, Version, UserGroup and the other fields never reach this
            // dictionary.
            if (this.Operator != null) {
                dtHeader["OPERATOR_NAME"] = string.Copy(this.Operator);
            }

            if (this.Comment != null) {
                dtHeader["COMMENT"] = string.Copy(this.Comment);
            }

            if (this.SampleName != null) {
                dtHeader["SAMPLE_NAME"] = string.Copy(this.SampleName);
            }

            if (this.Memo != null) {
                dtHeader["MEMO"] = string.Copy(this.Memo);
            }
        }
    }
}
