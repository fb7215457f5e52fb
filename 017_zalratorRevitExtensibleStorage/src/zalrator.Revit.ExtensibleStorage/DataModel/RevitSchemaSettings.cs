using System;

namespace zalrator.Revit.ExtensibleStorage
{
    /// <summary>
    /// No member has the value 0. A default AccessLevel is therefore not defined, and CreateSchema
    /// skips it.
    /// </summary>
    public enum AccessLevel
    {
        /// <summary>
        /// Everyone can access regardless of vendor
        /// </summary>
        Public = 1,

        /// <summary>
        /// Same vendor Id can access regardless of application
        /// </summary>
        Vendor = 2,

		/// <summary>
		/// Every application with same SchemaId can only access Schema and Entity 
		/// </summary>
		Application = 3
	}

    /// <summary>
    /// Revit Schema Settings
    /// </summary>
    public class RevitSchemaSettings
    {
        /// <summary>
        /// Set VendorID. (Default: <i><c>zalrator</c></i>)
        /// </summary>
        public string VendorId { get; set; } = "zalrator";

        /// <summary>
        /// Set SchemaGuid Mapping. (Required)
        /// </summary> 
        public Guid SchemaGuid { get; set; }

        /// <summary>
        /// Set SchemaDocumentation (Default: <i>null</i>)
        /// </summary>
        public string SchemaDocumentation { get; set; }

        /// <summary>
        /// Set SchemaName Mapping. (Required)
        /// </summary>
        public string SchemaName { get; set; }

        /// <summary>
        /// Set ReadAccessLevel. (Default: <i><see cref="AccessLevel.Public"/></i>)
        /// </summary> 
        public AccessLevel ReadAccessLevel { get; set; }

        /// <summary>
        /// Set WriteAccessLevel. (Default: <i><see cref="AccessLevel.Vendor"/></i>)
        /// </summary> 
        public AccessLevel WriteAccessLevel { get; set; }
    }
}
