/*
 * Models one bound-book entry for a firearm as three linked parts, a description, a receipt and a
 * disposition, together with the audit records kept about entries. Each part holds a
 * back-reference to its BoundBookEntry, which the entry's constructors and property setters keep
 * pointing at itself. The entry reads license records, images, the seller's owner data and the
 * whole stored entry through the current storage of Global.g_CurrentBase. Sentinel defaults
 * (DateTime.MinValue, a price of -1, RecipientType NotSet) mark receipt and disposition data that
 * is absent.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FIRE
{
    #region BoundBookEntry
    public class bbDescription
    {
        public string ManufacturerImporter;
        public string Model;
        public string Serial;
        public string Caliber;
        public string Type;
        /// <summary>
        /// Set by BoundBookEntry when this part is attached to it.
        /// </summary>
        public BoundBookEntry Owner;
    }

    public class bbReceipt
    {
        public DateTime Date;
        public string NameAddrLicNo;
        public object ImageId;
        public FIRETypes.RowID FFLId;
        public BoundBookEntry Owner;
        /// <summary>
        /// A price of -1 means no price was recorded; descEnglishLike prints a price only when it
        /// is above zero.
        /// </summary>
        public decimal PurchasePrice = -1;

        private FFL _ffl;
        /// <summary>
        /// Fetched from the current storage on first use and cached for this object's lifetime, so
        /// a later change to FFLId does not reload it.
        /// </summary>
        private FFL ffl
        {
            get
            {
                if (_ffl == null)
                    _ffl = Global.g_CurrentBase.CurrentDataStorage.fflGetById(FFLId);
                return _ffl;
            }
        }
        public string FFLCode
        {
            get { return FIRE.FFLType.ToCode(FFLType); }
        }
        public FFLTypes FFLType
        {
            get
            {
                // The FFL00 ids are answered without a storage lookup, and a license record that
                // cannot be found also counts as FFL00.
                if ((FFLId.Id == "FFL00") ||
                    (FFLId.Id == "00"))
                    return FFLTypes.FFL00;
                if (ffl == null)
                    return FFLTypes.FFL00;
                return ffl.Type;
            }
        }

        public string FFLNumber
        {
            get
            {
                // FFL00 receipts have no license number and return an empty string.
                if (FFLType == FFLTypes.FFL00)
                    return "";
                else
                    return ffl.Number;
            }
        }

    }

    public class RecipientType
    {
        public enum Types
        {
            Licensed,
            NonLicensed,
            NotSet
        }

        /// <summary>
        /// Matches the enum member names exactly; any other text, including differently cased
        /// names, gives NotSet.
        /// </summary>
        public static Types Parse(string Type)
        {
            if (Type == Types.Licensed.ToString())
                return Types.Licensed;
            if (Type == Types.NonLicensed.ToString())
                return Types.NonLicensed;
            return Types.NotSet;
        }

    }
    
    /// <summary>
    /// The defaults describe a firearm not yet disposed of: type NotSet, MinValue dates, empty
    /// strings and a sale price of -1.
    /// </summary>
    public class bbDisposition
    {
        public BoundBookEntry Owner;
        public RecipientType.Types Type = RecipientType.Types.NotSet;
        public DateTime Date = DateTime.MinValue;
        public string NameAddrLicNo = string.Empty;
        public DateTime DOB = DateTime.MinValue;
        public string AlienId = string.Empty;
        public string OtherId = string.Empty;
        public decimal SalePrice = -1;
    }

    public class bbImageEntry
    {
        public FIRETypes.RowID FirearmId;
        public object Id;
        public string Description;
    }
    #endregion

    #region AuditEntry
    public class AuditSummary
    {
        public Int64 Id;
        public AuditType.AuditTypes TransactionType;
        public char BeforeOrAfter;
        public DateTime Timestamp;
        public string Reason;
        public bool DescriptionChanged;
        public bool ReceiptChanged;
        public bool DispositionChanged;
        public string descLongForm;
    }

    /// <summary>
    /// Holds the full field values of one audited entry; unlike bbReceipt and bbDisposition, prices
    /// here are strings.
    /// </summary>
    public class AuditEntry
    {
        #region subclasses
        public class aBoundBook
        {
            public class aDescription
            {
                public string ManufacturerImporter;
                public string Model;
                public string Serial;
                public string Caliber;
                public string Type;
            }
            public class aReceipt
            {
                public DateTime Date;
                public string FFLNumber;
                public string NameAddressLicenseNumber;
                public string Price;
            }
            public class aDisposition
            {
                public string Price;
                public string AlienId;
                public DateTime Date;
                public DateTime DateOfBirth;
                public string NameAddressLicenseNumber;
                public string OtherId;
                public string Type;
            }

            public string Id;
            public aDescription Description = new aDescription();
            public aDisposition Disposition = new aDisposition();
            public aReceipt Receipt = new aReceipt();
        }
        #endregion

        public Int64 Id;
        public AuditType.AuditTypes TransactionType;
        public char BeforeOrAfter;
        public DateTime Timestamp;
        public string Reason;
        public aBoundBook BoundBook = new aBoundBook();
    }
    #endregion

    public class BoundBookEntry
    {
        public int _ReportRowNumber = 0;
        internal string NewFFLNumber = string.Empty;
        public FIRETypes.RowID Id;
        public bool HasAudits = false;

        public bbDescription _Description = new bbDescription();
        public bbReceipt _Receipt = new bbReceipt();
        public bbDisposition _Disposition = new bbDisposition();

        /// <summary>
        /// The default constructor only wires the back-references of the three default parts. The
        /// other constructor runs it first and then replaces each part through its setter, which
        /// repoints the new part's Owner.
        /// </summary>
        public BoundBookEntry()
        {
            Description.Owner = Receipt.Owner = Disposition.Owner = this;
        }
        public BoundBookEntry(FIRETypes.RowID id, bbDescription description,
                              bbReceipt receipt, bbDisposition disposition)
            : this()
        {
            Id = id;

            Description = description;
            Receipt = receipt;
            Disposition = disposition;
        }

        public bbDescription Description
        {
            get
            {
                return _Description;
            }
            set
            {
                // Assigning a part makes this entry its owner, so the part's Owner points here
                // even if it belonged to another entry before.
                _Description = value;
                _Description.Owner = this;
            }
        }

        public bbReceipt Receipt
        {
            get
            {
                return _Receipt;
            }
            set
            {
                _Receipt = value;
                _Receipt.Owner = this;
            }
        }

        public bbDisposition Disposition
        {
            get
            {
                return _Disposition;
            }
            set
            {
                _Disposition = value;
                _Disposition.Owner = this;
            }
        }

        public byte[] FirstImageThumb
        {
            get
            {

                // Uses the first image the storage lists for this entry, or the shared no-image
                // resource when there are none, scales it to 50 by 50, and returns the result as
                // PNG bytes.
                bbImageEntry[] Images = Global.g_CurrentBase.CurrentDataStorage.bbGetImageList(Id);
                Image TheImage = null;

                if (Images.GetLength(0) > 0)
                    TheImage = Global.g_CurrentBase.CurrentDataStorage.bbGetImageFile(Images[0].Id);
                else
                    TheImage = Tools.Resource.NoImageImage;

                MemoryStream ms = new MemoryStream();
                using (Image Thumb = Tools.Image.scaleImage(TheImage, 50, 50))
                    Thumb.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                TheImage.Dispose();
                return ms.ToArray();
            }
        }

        public bool Matches(SearchCriteria Criteria)
        {
            // Fields without a case here leave the text empty, so comparisons run against an empty
            // string.
            string InThisField = string.Empty;
            int CompareToResult;

            switch (Criteria.TheField)
            {
                case SearchCriteria.BBField.descriptionCaliber:
                    InThisField = descCaliber;
                    break;
                case SearchCriteria.BBField.descriptionManufImporter:
                    InThisField = descManufacturerImporter;
                    break;
                case SearchCriteria.BBField.descriptionModel:
                    InThisField = descModel;
                    break;
                case SearchCriteria.BBField.descriptionSerialNum:
                    InThisField = descSerial;
                    break;
                case SearchCriteria.BBField.descriptionType:
                    InThisField = descTypeDescription;
                    break;
                case SearchCriteria.BBField.dispositionAlienId:
                    InThisField = disAlienId;
                    break;
                case SearchCriteria.BBField.dispositionTo:
                // Searches by recipient and by driver's license both look in the disposition's
                // combined name, address and license text.
                case SearchCriteria.BBField.dispositionDriversLicense:
                    InThisField = disNameAddrLicNo;
                    break;
                case SearchCriteria.BBField.dispositionOtherId:
                    InThisField = disOtherId;
                    break;
                case SearchCriteria.BBField.receiptFrom:
                    InThisField = Receipt.NameAddrLicNo;
                    break;
                case SearchCriteria.BBField.receiptLicense:
                    InThisField = Receipt.FFLNumber;
                    break;
                case SearchCriteria.BBField.Any:
                    // Any searches the inner text of the whole entry as the storage returns it,
                    // not just one field.
                    InThisField = Global.g_CurrentBase.CurrentDataStorage.bbGet(Id).InnerText;
                    break;
                case SearchCriteria.BBField.Unset:
                    return true;
            }

            // Both sides are lowercased, so matching ignores case. CompareTo orders by the current
            // culture, so GreaterThan with field "Colt" and search "beretta" is true because
            // "colt" sorts after "beretta".
            CompareToResult = InThisField.ToLower().CompareTo(Criteria.strSearchString.ToLower());

            switch (Criteria.TheOperator)
            {
                case SearchCriteria.Operator.EqualTo:
                    return CompareToResult == 0;
                case SearchCriteria.Operator.NotEqual:
                    return CompareToResult != 0;
                case SearchCriteria.Operator.GreaterThan:
                    return CompareToResult > 0;
                // Contains and DoesNotContain ignore CompareToResult and test for a
                // case-insensitive substring.
                case SearchCriteria.Operator.Contains:
                    return InThisField.ToLower().Contains(Criteria.strSearchString.ToLower());
                case SearchCriteria.Operator.DoesNotContain:
                    return !InThisField.ToLower().Contains(Criteria.strSearchString.ToLower());
                case SearchCriteria.Operator.LessThan:
                    return CompareToResult < 0;
                // An unset operator accepts every entry, while an operator value with no case
                // rejects it.
                case SearchCriteria.Operator.Unset:
                    return true;
                default:
                    return false;
            }
        }

        public int ReportRowNumber { get { return _ReportRowNumber; } }

        public string descManufacturerImporter { get { return Description.ManufacturerImporter; } }
        public string descModel { get { return Description.Model; } }
        public string descSerial { get { return Description.Serial; } }
        public string descCaliber { get { return Description.Caliber; } }
        public string descType { get { return Description.Type; } }
        /// <summary>
        /// The stored type id is turned into its description through Global.FADescription.
        /// </summary>
        public string descTypeDescription { get { return Global.g_CurrentBase.FirearmIdToDescription(descType); } }
        public string descDescription
        {
            get
            {
                return descManufacturerImporter + System.Environment.NewLine +
                       descModel + System.Environment.NewLine +
                       descTypeDescription;
            }
        }
        public string descLongForm
        {
            get
            {
                // Only the manufacturer text is flattened: CR and LF each become a space and tabs
                // are removed, so a two-line name joined by "\r\n" ends up with two spaces between
                // its parts.
                return descManufacturerImporter.Replace("\n", " ").Replace("\r", " ").Replace("\t", "") + " " +
                       descModel + " " +
                       descTypeDescription + " " +
                       descCaliber  + " " +
                       descSerial;
            }
        }
        public string descEnglishLike
        {
            get
            {
                string result = "A model " + descModel + " " +
                       descTypeDescription +
                       " manufactured or imported by " + descManufacturerImporter.Replace("\n", " ").Replace("\r", " ").Replace("\t", "") +
                       " chambered in " + descCaliber;

                // The receipt clause is added only when a receipt date was set, since recDate is
                // empty for DateTime.MinValue, and a price of 0 or -1 gives the wording without a
                // price. For a price of 250 the clause reads " purchased for ", then 250 in the
                // current culture's currency format, then " on " and the long date.
                if (recDate.Length > 0)
                {
                    if (Receipt.PurchasePrice > 0)
                        result += " purchased for " + Receipt.PurchasePrice.ToString("c") + " on ";
                    else
                        result += " aquired on ";
                    result += Receipt.Date.ToLongDateString();
                }


                return result;
            }
        }

        public string recDate
        {
            get
            {
                // DateTime.MinValue marks a missing receipt date and yields an empty string.
                if (Receipt.Date == DateTime.MinValue)
                    return "";
                else
                    return Receipt.Date.ToShortDateString();
            }
        }
        public string recNameAddrLicNo { get { return Receipt.NameAddrLicNo; } }
        /// <summary>
        /// Converts the receipt's license type to its two-digit code, such as "03" for FFL03.
        /// </summary>
        public string recFFLType
        {
            get { return FFLType.ToCode(Receipt.FFLType); }
        }
        public string recFFLNumber
        {
            get { return Receipt.FFLNumber; }
        }
        public FIRETypes.RowID recFFLId { get { return Receipt.FFLId; } }
        public string disDate
        {
            get
            {
                // disDate, disNameAddrLicNo, disDisposed, disAlienId and disOtherId return empty
                // or false while the type is NotSet, whatever the other fields hold.
                if (Disposition.Type == RecipientType.Types.NotSet)
                    return string.Empty;
                return Disposition.Date.ToShortDateString();
            }
        }

        public string disNameAddrLicNo
        {
            get
            {
                if (Disposition.Type == RecipientType.Types.NotSet)
                    return string.Empty;
                return Disposition.NameAddrLicNo;
            }
        }
        public bool disDisposed
        {
            get
            {
                if (Disposition.Type == RecipientType.Types.NotSet)
                    return false;
                return true;
            }
        }
        public string disDOB
        {
            get
            {
                // A date of birth is shown only for a non-licensed recipient; licensed and unset
                // types give an empty string.
                if (Disposition.Type == RecipientType.Types.NonLicensed)
                    return Disposition.DOB.ToShortDateString();
                return "";
            }
        }
        public string disAlienId
        {
            get
            {
                if (Disposition.Type == RecipientType.Types.NotSet)
                    return string.Empty;
                return Disposition.AlienId;
            }
        }
        public string disOtherId
        {
            get
            {
                if (Disposition.Type == RecipientType.Types.NotSet)
                    return string.Empty;
                return Disposition.OtherId;
            }
        }
        public string disSellerNameAddr
        {
            get
            {
                // Reads the owner data of the current storage, not of this entry, so every entry
                // shows the same seller text.
                if (Global.g_CurrentBase.CurrentDataStorage.OwnersData.NameAddr == null)
                    return string.Empty;
                return Global.g_CurrentBase.CurrentDataStorage.OwnersData.NameAddr;
            }
        }
        /// <summary>
        /// Returns -1 when no sale price was recorded.
        /// </summary>
        public decimal disPrice { get { return Disposition.SalePrice; } }
        public object ReceiptImageId { get { return Receipt.ImageId; } }
    }
}
