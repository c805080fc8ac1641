using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static FIRE.StorageContainer;

namespace FIRE
{
    class StorageOption
    {
        public readonly ContainerTypes Type;
        public readonly List<object> ParameterData;

        /// <summary>
        /// Sort ordinal 999 places this entry after real options. Its type is null, so
        /// ConnectString and SetParameters throw when called on it.
        /// </summary>
        public static StorageOption Unknown = new StorageOption("Unknown", ContainerTypes.Unknown, Storage_Data.SortOrdinals.StorageTypeUnavailable, string.Empty, new List<object>(), null);
        
        private string name = string.Empty;
        private int sorterOrd = -1;
        private string connectionStringTemplate = string.Empty;
        private Type theType;

        public StorageOption(string Name, ContainerTypes Type, int SortOrd, string connectionStringTemplate, List<object> parmData, Type theType)
        {
            name = Name;
            this.Type = Type;
            sorterOrd = SortOrd;
            this.connectionStringTemplate = connectionStringTemplate;
            this.ParameterData = parmData;
            this.theType = theType;
        }

        /// <summary>
        /// method that will connectstring from the user controls in the dialog
        /// </summary>
        /// <param name="Controls"></param>
        /// <returns></returns>
        public string ConnectString(Control.ControlCollection Controls)
        {
            // Each call creates a new instance, so theType needs a public parameterless
            // constructor. GetMethod is case-sensitive and needs a public method named exactly
            // "Connectstring"; otherwise it returns null and the Invoke fails.
            object theClass = Activator.CreateInstance(theType);
            return (string)theType.GetMethod("Connectstring").Invoke(theClass, new object[] { Controls });
        }

        /// <summary>
        /// passes the connect string to the container implementation so it can fill the user controls
        /// </summary>
        /// <param name="Controls"></param>
        /// <param name="ConnectString"></param>
        public void SetParameters(Control.ControlCollection Controls, string ConnectString)
        {
            object theClass = Activator.CreateInstance(theType);
            // Same requirements as ConnectString, for a public method named "SetParameters".
            theType.GetMethod("SetParameters").Invoke(theClass, new object[] { Controls, ConnectString });
        }

        /// <summary>
        /// returns an empty default connect string
        /// </summary>
        /// <param name="Controls"></param>
        /// <returns></returns>
        public string DefaultConnectstring(Control.ControlCollection Controls)
        {
            // Controls is ignored; the result is always empty.
            return string.Empty;
        }

        public string Name { get { return name; } }

        public ContainerTypes Value { get { return Type; } }

        public int SortingOrdinal { get { return sorterOrd; } }

        public string ConnectionStringTemplate { get { return connectionStringTemplate; } }
    }
}
