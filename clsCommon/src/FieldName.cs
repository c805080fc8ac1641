/*
 * Groups string constants into nested sealed classes, one per record kind, and each value is a
 * short prefixed field name such as BBD_Model. Callers refer to a name through its constant, for
 * example FieldName.Permit.Number, instead of repeating the literal. Some strings appear in more
 * than one group, most notably BB_Id, which every BoundBook group contains.
 */
namespace FIRE
{
    /// <summary>
    /// Holds only constants and nested classes, and consts are static, so every member is reached
    /// through the type name rather than through an instance.
    /// </summary>
    public sealed class FieldName
    {
        /// <summary>
        /// Serves as the base for the generic names, so Generic.String below evaluates to
        /// FieldName.Generic.String.
        /// </summary>
        public const string GenericPrefix = "FieldName.Generic";

        public sealed class Generic
        {
            /// <summary>
            /// Built only from constants, so the concatenation happens at compile time and the
            /// result can still be a const.
            /// </summary>
            public const string String = FieldName.GenericPrefix + "." + "String";
        }

        public sealed class BoundBook
        {
            /// <summary>
            /// BB_Id is the shared key string: Description, Disposition and Receipt use it for Id,
            /// while Images and Audit use it for BBId.
            /// </summary>
            public const string Id = "BB_Id";
            public const string DateAquired = "BB_DateAquired";
        }

        public sealed class BoundBook_Description
        {
            public const string Id = "BB_Id";
            public const string ManufactureImportor = "BBD_ManuImport";
            public const string Model = "BBD_Model";
            public const string Serial = "BBD_Serial";
            public const string Caliber = "BBD_Caliber";
            public const string Type = "BBD_Type";
        }

        public sealed class BoundBook_Disposition
        {
            public const string Id = "BB_Id";
            public const string Type = "BBDI_Type";
            public const string Price = "BBDI_Price";
            public const string AlienId = "BBDI_AlienId";
            public const string DateOfBirth = "BBDI_DOB";
            public const string Date = "BBDI_Date";
            public const string NameAddressLicenseNumber = "BBDI_NameAddrLicNo";
            public const string OtherId = "BBDI_OtherId";
        }

        public sealed class BoundBook_Images
        {
            /// <summary>
            /// Unlike the other BoundBook groups, Id here is the plain string Id, and the BB_Id
            /// value is held in BBId.
            /// </summary>
            public const string Id = "Id";
            public const string BBId = "BB_Id";
            public const string Image = "BBI_Image";
            public const string Description = "BBI_Description";
        }

        public sealed class BoundBook_Receipt
        {
            public const string Id = "BB_Id";
            public const string Date = "BBR_Date";
            public const string FflId = "BBR_FFLId";
            public const string NameAddressLicenseNumber = "BBR_NameAddrLicNo";
            public const string PurchasePrice = "BBR_PurchasePrice";
            /// <summary>
            /// The value is BBR_IReceipt, which does not follow the property name, so lookups must
            /// go through the constant.
            /// </summary>
            public const string ReceiptImage = "BBR_IReceipt";
        }

        public sealed class BoundBook_Audit
        {
            /// <summary>
            /// BBAId keys the audit entries themselves and is separate from the BB_Id field further
            /// down.
            /// </summary>
            public const string Id = "BBAId";
            public const string TransactionType = "TrxnType";
            public const string BeforeOrAfter = "BandA";
            public const string CreateTimestamp = "CreateTimestamp";
            public const string Reason = "Reason";
            public const string BBId = "BB_Id";
            /// <summary>
            /// From here on the values repeat the Description, Disposition and Receipt strings
            /// exactly, so a field on those records maps to an audit field with the same name.
            /// </summary>
            public const string BBDManufactureImportor = "BBD_ManuImport";
            public const string BBDModel = "BBD_Model";
            public const string BBDSerial = "BBD_Serial";
            public const string BBDCaliber = "BBD_Caliber";
            public const string BBDType = "BBD_Type";
            public const string BBDIType = "BBDI_Type";
            public const string BBDIPrice = "BBDI_Price";
            public const string BBDIAlienId = "BBDI_AlienId";
            public const string BBDIDateOfBirth = "BBDI_DOB";
            public const string BBDIDate = "BBDI_Date";
            public const string BBDINameAddressLicenseNumber = "BBDI_NameAddrLicNo";
            public const string BBDIOtherId = "BBDI_OtherId";
            public const string BBRDate = "BBR_Date";
            /// <summary>
            /// BBRFflNumber takes the FFL group's FFL_Number string, not Receipt's BBR_FFLId.
            /// </summary>
            public const string BBRFflNumber = "FFL_Number";
            public const string BBRNameAddressLicenseNumber = "BBR_NameAddrLicNo";
            public const string BBRPurchasePrice = "BBR_PurchasePrice";
        }

        public sealed class FFL
        {
            /// <summary>
            /// FFL, OwnerData, Permit, Settings and Values each use their own prefix, and of their
            /// strings only FFL_Number also appears in another group, namely Audit.
            /// </summary>
            public const string Id = "FFL_Id";
            public const string IsHidden = "FFL_IsHidden";
            public const string Image = "FFL_Image";
            public const string Type = "FFL_Type";
            public const string ExpirationDate = "FFL_ExpirationDate";
            public const string Number = "FFL_Number";
            public const string Name = "FFL_Name";
            public const string PremisesAddress = "FFL_PremisesAddress";
            public const string MailingAddress = "FFL_MailingAddress";
        }

        public sealed class OwnerData
        {
            public const string Id = "OD_Id";
            public const string Name = "OD_Name";
            public const string AddressLine1 = "OD_AddressLine1";
            public const string AddressLine2 = "OD_AddressLine2";
            public const string City = "OD_City";
            public const string State = "OD_State";
            public const string Zipcode = "OD_Zipcode";
            public const string PhoneNumber = "OD_PhoneNumber";
            public const string StateLicenseInfo = "OD_StateLicense";
            public const string InsuranceCo = "OD_InsuranceCo";
        }

        public sealed class Permit
        {
            public const string Id = "P_Id";
            public const string Image = "P_Image";
            public const string IssuedDate = "P_IssueDate";
            public const string ExpiredDate = "P_ExpireDate";
            public const string State = "P_State";
            public const string Number = "P_Number";
        }

        public sealed class Settings
        {
            public const string Id = "S_Id";
            public const string ShowFfl = "S_ShowFFL";
            public const string SoundOn = "S_SoundOn";
            public const string Version = "S_Version";
            public const string CompressBackup = "S_CompressBackup";
            public const string AutoBackup = "S_AutoBackup";
        }

        public sealed class Values
        {
            public const string Id = "V_Id";
            public const string Type = "V_Type";
            public const string Description = "V_Description";
            public const string Code = "V_Code";
        }
    }
}
