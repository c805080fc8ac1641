/*
 * Builds an in-memory description of every table the program stores: each table is created with
 * its named, typed fields and kept in a sorted list keyed by the TableName enum. The schema
 * constructor first attaches itself to the storage object, then builds field types, stores its
 * arguments and finally defines all tables. Callers fetch tables by enum or by a formatted name
 * string, or take them all as an array. Disposal releases a component and closes a native handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FIRE
{
    public class DatabaseDefinition : IDisposable
    {
        // sorted by Table name, 
        private readonly SortedList<TableName, Table> Tables = new SortedList<TableName, Table>();

        private readonly FieldTypes tFields;

        public Table GetTable(string name)
        {
            // The storage object strips its formatting from the name, and the result is parsed
            // into a TableName before the enum overload does the lookup.
            return GetTable((TableName)Tools.Strings.StringToEnum(typeof(TableName), Database.UnformatTableName(name))); 
        }

        public Table GetTable(TableName name)
        {
            // Only tables added in DefineDatabase exist, so the SortedList indexer throws
            // KeyNotFoundException for any other name.
            return Tables[name]; 
        }

        public Table[] TheTables
        {
            // Values come out in key order, and ToArray copies them into a new array, so changing
            // the array leaves the list alone; the Table objects themselves are shared.
            get { return Tables.Values.ToArray<Table>(); }
        }

        public readonly Storage_OleDB Database;
        public readonly string Schema;
        public readonly string Parameters;

        public DatabaseDefinition(Storage_OleDB Database, string Schema, string Parameters)
        {
            // Here Database is the parameter, not the field, which is still null until it is
            // assigned below; the storage is linked to this definition before anything else runs.
            Database.myDefinition = this;
            tFields = new FieldTypes(Database);

            this.Database = Database;
            this.Schema = Schema;
            this.Parameters = Parameters;


            // Runs last because Field.Name resolves through OwnerTable.Definition.Database, so the
            // Database field must already be set when tables and fields are built.
            DefineDatabase(); 

        }

        private void DefineDatabase()
        {

            // BoundBook table
            Table tBoundBook = new Table(this, TableName.BoundBook);
            tBoundBook.AddField("BB_Id", DBTypeName.Text); 
            tBoundBook.AddField("BB_DateAquired", DBTypeName.Date);
            // we have bound book data and bound book additions
            Tables.Add(TableName.BoundBook, tBoundBook); 

            // BoundBook_Description
            Table tBoundBook_Description = new Table(this, TableName.BoundBook_Description);
            tBoundBook_Description.AddField("BB_Id", DBTypeName.Text);
            tBoundBook_Description.AddField("BBD_ManuImport", DBTypeName.Text);
            tBoundBook_Description.AddField("BBD_Model", DBTypeName.Text);
            tBoundBook_Description.AddField("BBD_Serial", DBTypeName.Text);
            tBoundBook_Description.AddField("BBD_Caliber", DBTypeName.Text);
            tBoundBook_Description.AddField("BBD_Type", DBTypeName.Text); 
            Tables.Add(TableName.BoundBook_Description, tBoundBook_Description); 

            // BoundBook_Disposition
            Table tBoundBook_Disposition = new Table(this, TableName.BoundBook_Disposition);
            tBoundBook_Disposition.AddField("BB_Id", DBTypeName.Text);
            tBoundBook_Disposition.AddField("BBDI_Type", DBTypeName.Text);   
            tBoundBook_Disposition.AddField("BBDI_Price", DBTypeName.Currency);
            tBoundBook_Disposition.AddField("BBDI_AlienId", DBTypeName.Text);
            tBoundBook_Disposition.AddField("BBDI_DOB", DBTypeName.Date);
            tBoundBook_Disposition.AddField("BBDI_Date", DBTypeName.Date);
            tBoundBook_Disposition.AddField("BBDI_NameAddrLicNo", DBTypeName.Text); 
            tBoundBook_Disposition.AddField("BBDI_OtherId", DBTypeName.Text); 
            Tables.Add(TableName.BoundBook_Disposition, tBoundBook_Disposition); 

            // BoundBook_Images
            Table tBoundBook_Images = new Table(this, TableName.BoundBook_Images, "BBI_Image", "Id");
            tBoundBook_Images.AddField("Id", DBTypeName.Text);
            tBoundBook_Images.AddField("BB_Id", DBTypeName.Text);
            tBoundBook_Images.AddField("BBI_Image", DBTypeName.Image);
            tBoundBook_Images.AddField("BBI_Description", DBTypeName.Text); 
            Tables.Add(TableName.BoundBook_Images, tBoundBook_Images); 

            // BoundBook_Receipt
            Table tBoundBook_Receipt = new Table(this, TableName.BoundBook_Receipt, "BBR_IReceipt", "BB_Id");
            tBoundBook_Receipt.AddField("BB_Id", DBTypeName.Text);  
            tBoundBook_Receipt.AddField("BBR_Date", DBTypeName.Date);
            tBoundBook_Receipt.AddField("BBR_FFLId", DBTypeName.Text);
            tBoundBook_Receipt.AddField("BBR_NameAddrLicNo", DBTypeName.Text);
            tBoundBook_Receipt.AddField("BBR_PurchasePrice", DBTypeName.Currency);
            tBoundBook_Receipt.AddField("BBR_IReceipt", DBTypeName.Image); 
            Tables.Add(TableName.BoundBook_Receipt, tBoundBook_Receipt); 
        
            // BoundBook_Audit
            Table tBBA = new Table(this, TableName.BoundBook_Audit);
            tBBA.AddField("BBAId", DBTypeName.Text); 
            tBBA.AddField("BB_Id", DBTypeName.Text); 
            tBBA.AddField("TrxnType", DBTypeName.Char);
            tBBA.AddField("BandA", DBTypeName.Char); 
            tBBA.AddField("CreateTimestamp", DBTypeName.TimeStamp); 
            tBBA.AddField("BBD_ManuImport", DBTypeName.Text); 
            tBBA.AddField("BBD_Model", DBTypeName.Text); 
            tBBA.AddField("BBD_Serial", DBTypeName.Text); 
            tBBA.AddField("BBD_Caliber", DBTypeName.Text); 
            tBBA.AddField("BBD_Type", DBTypeName.Text); 
            tBBA.AddField("BBDI_Type", DBTypeName.Text); 
            // BBDI_Price is Currency in BoundBook_Disposition but Text here, so audit rows store
            // the price as text.
            tBBA.AddField("BBDI_Price", DBTypeName.Text); 
            tBBA.AddField("BBDI_AlienId", DBTypeName.Text); 
            tBBA.AddField("BBDI_Date", DBTypeName.Date); 
            tBBA.AddField("BBDI_DOB", DBTypeName.Date);
            tBBA.AddField("BBDI_NameAddrLicNo", DBTypeName.Text); 
            tBBA.AddField("BBDI_OtherId", DBTypeName.Text); 
            tBBA.AddField("BBR_Date", DBTypeName.Date); 
            // The audit row stores FFL_Number, the FFL table's column name, where
            // BoundBook_Receipt uses BBR_FFLId.
            tBBA.AddField("FFL_Number", DBTypeName.Text);   
            tBBA.AddField("BBR_NameAddrLicNo", DBTypeName.Text); 
            tBBA.AddField("BBR_PurchasePrice", DBTypeName.Text);
            tBBA.AddField("Reason", DBTypeName.Text); 
            Tables.Add(TableName.BoundBook_Audit, tBBA); 

            // FFL
            Table tFFL = new Table(this, TableName.FFL, "FFL_Image", "FFL_Id");
            tFFL.AddField("FFL_Id", DBTypeName.Text); 
            tFFL.AddField("FFL_IsHidden", DBTypeName.Boolean, false); 
            tFFL.AddField("FFL_Image", DBTypeName.Image);
            tFFL.AddField("FFL_Type", DBTypeName.FFLTypes); 
            tFFL.AddField("FFL_ExpirationDate", DBTypeName.Date); 
            tFFL.AddField("FFL_Number", DBTypeName.Text); 
            tFFL.AddField("FFL_Name", DBTypeName.Text); 
            tFFL.AddField("FFL_PremisesAddress", DBTypeName.Text); 
            tFFL.AddField("FFL_MailingAddress", DBTypeName.Text); 
            Tables.Add(TableName.FFL, tFFL); 
 
            Table tOD = new Table(this, TableName.OwnerData);
            // OwnerData and Settings are keyed by AutoNumber; every other table uses Text for its
            // id column.
            tOD.AddField("OD_Id", DBTypeName.AutoNumber);  
            tOD.AddField("OD_Name", DBTypeName.Text); 
            tOD.AddField("OD_AddressLine1", DBTypeName.Text); 
            tOD.AddField("OD_AddressLine2", DBTypeName.Text); 
            tOD.AddField("OD_City", DBTypeName.Text); 
            tOD.AddField("OD_State", DBTypeName.Text); 
            tOD.AddField("OD_Zipcode", DBTypeName.Text); 
            tOD.AddField("OD_PhoneNumber", DBTypeName.Text); 
            tOD.AddField("OD_StateLicense", DBTypeName.Text); 
            tOD.AddField("OD_InsuranceCo", DBTypeName.Text); 
            Tables.Add(TableName.OwnerData, tOD); 

            Table tPermit = new Table(this, TableName.Permit, "P_Image", "P_Id");
            tPermit.AddField("P_Id", DBTypeName.Text); 
            tPermit.AddField("P_Image", DBTypeName.Image);
            tPermit.AddField("P_IssueDate", DBTypeName.Date);
            tPermit.AddField("P_ExpireDate", DBTypeName.Date);
            tPermit.AddField("P_State", DBTypeName.Text); 
            tPermit.AddField("P_Number", DBTypeName.Text); 
            Tables.Add(TableName.Permit, tPermit); 

            Table tSettings = new Table(this, TableName.Settings);
            tSettings.AddField("S_Id", DBTypeName.AutoNumber);  
            tSettings.AddField("S_Version", DBTypeName.Text); 
            tSettings.AddField("S_ShowFFL", DBTypeName.Boolean, true); 
            tSettings.AddField("S_SoundOn", DBTypeName.Boolean, true);
            tSettings.AddField("S_CompressBackup", DBTypeName.Boolean, false);
            tSettings.AddField("S_AutoBackup", DBTypeName.Boolean, true); 
            Tables.Add(TableName.Settings, tSettings); 

            Table tValues = new Table(this, TableName.Values);
            tValues.AddField("V_Id", DBTypeName.Text); 
            tValues.AddField("V_Type", DBTypeName.Text); 
            tValues.AddField("V_Description", DBTypeName.Text); 
            tValues.AddField("V_Code", DBTypeName.Text); 
            Tables.Add(TableName.Values, tValues); 

        }

    

        /// <summary>
        /// Created for every instance; it is disposed only on the explicit Dispose path.
        /// </summary>
        private System.ComponentModel.Component component = new System.ComponentModel.Component();

        #region IDisposable implementation


        /// <summary>
        /// Only the IntPtr constructor sets this; after the schema constructor it stays
        /// IntPtr.Zero.
        /// </summary>
        private IntPtr handle;

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            // After explicit disposal the finalizer would only repeat Dispose(false), so
            // finalization is suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This constructor only stores the handle: Database, Schema, Parameters and tFields stay
        /// null and Tables stays empty, so every GetTable call throws.
        /// </summary>
        public DatabaseDefinition(IntPtr handle)
        {
            this.handle = handle;
        }

        ~DatabaseDefinition()
        {
            // A finalizer runs Dispose with false, so only the handle is closed and the component
            // is left alone.
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes second and later calls do nothing, which also keeps
            // CloseHandle from being called twice.
            if (!disposed)
            {
                // Other managed objects are disposed only when the call comes from Dispose, not
                // from the finalizer.
                if (disposing)
                {
                    component.Dispose();
                }

                External.Kernel32.CloseHandle(handle);
                // The handle is zeroed after closing so that it no longer refers to a closed
                // handle.
                handle = IntPtr.Zero;

                disposed = true;
            }
        }

        #endregion

    }





}
