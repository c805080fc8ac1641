using System;

namespace FIRE
{
    /// <summary>
    /// Licence types. Any means "no licence" and shares FFL00's value; it is declared first so
    /// that the value's name stays FFL00 (FFLType.ToCode and the stored text read that name).
    /// </summary>
    public enum FFLTypes
    {
        Any = 0,
        FFL00 = 0,
        FFL01 = 1,
        FFL02 = 2,
        FFL03 = 3,
        FFL06 = 6,
        FFL07 = 7,
        FFL08 = 8,
        FFL09 = 9,
        FFL10 = 10,
        FFL11 = 11
    }

    public enum SeverityLevel { None, Information, Info, Error, Major, Critical, Fatal }

    public enum LogLevel { Debug, Event, Error, SmartJump, All }

    /// <summary>
    /// The logical column types; each storage maps them to its own through TypeSpecifier.
    /// </summary>
    public enum DBTypeName { Image, Text, DateTime, Date, Currency, Number, AutoNumber, Boolean, FFLTypes, Char, TimeStamp }

    /// <summary>
    /// The tables of DatabaseDefinition; the enum names are the raw table names.
    /// </summary>
    public enum TableName
    {
        BoundBook,
        BoundBook_Audit,
        BoundBook_Description,
        BoundBook_Disposition,
        BoundBook_Images,
        BoundBook_Receipt,
        FFL,
        OwnerData,
        Permit,
        Settings,
        Values
    }

    /// <summary>
    /// A field without its C# type, so lists of fields can be walked.
    /// </summary>
    public interface IField
    {
        string IName { get; }
        string IUnqualifiedName { get; }
        FieldType IType { get; }
        string IDBNullValue { get; }
    }

    /// <summary>
    /// The program's own exception, carrying how severe it is and how it should be logged.
    /// </summary>
    public class Exception : System.Exception
    {
        public readonly SeverityLevel Severity;
        public readonly LogLevel Level;

        public Exception(SeverityLevel Severity, LogLevel Level, System.Exception Inner, string Message)
            : base(Message, Inner)
        {
            this.Severity = Severity;
            this.Level = Level;
        }

        public static Exception CreateException(string File, string Method, SeverityLevel Severity, LogLevel Level, string Message)
        {
            return new Exception(Severity, Level, null, string.Format("{0} {1}: {2}", File, Method, Message));
        }
    }

    public class StatusData
    {
        public SeverityLevel Level;
        public string Message;
    }

    /// <summary>
    /// One search over bound book entries: which field, how to compare, and the text.
    /// </summary>
    public class SearchCriteria
    {
        public enum BBField
        {
            Unset, Any,
            descriptionCaliber, descriptionManufImporter, descriptionModel, descriptionSerialNum, descriptionType,
            dispositionAlienId, dispositionTo, dispositionDriversLicense, dispositionOtherId,
            receiptFrom, receiptLicense
        }

        public enum Operator { Unset, EqualTo, NotEqual, GreaterThan, LessThan, Contains, DoesNotContain }

        public BBField TheField;
        public Operator TheOperator;
        public string strSearchString;

        public SearchCriteria(BBField TheField, Operator TheOperator, string strSearchString)
        {
            this.TheField = TheField;
            this.TheOperator = TheOperator;
            this.strSearchString = strSearchString;
        }
    }
}

namespace FIRETypes
{
    /// <summary>
    /// The key of a stored row, kept as text.
    /// </summary>
    public class RowID
    {
        public readonly string Id;

        public RowID(string Id)
        {
            this.Id = Id;
        }

        public static RowID Parse(object Value)
        {
            if (Value == null || Value is RowID)
                return (RowID)Value;
            return new RowID(Value.ToString());
        }

        public override string ToString()
        {
            return Id;
        }
    }
}

namespace FIRE.Interfaces
{
    public interface IFireFFL
    {
        void IFFLListUpdated(object sender);
        void IFFLShowChanged(object sender);
    }

    public interface IFireBB
    {
        void IBBListUpdated(object sender);
    }

    public interface IDirty
    {
        void IIsDirty(object sender, bool IsDirty);
    }
}
