using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace FIRE
{
    /// <summary>
    /// Containerizes storages and enumerates all possible storage types
    /// </summary>
    public static class StorageContainer
    {
        private static string clsCommon = "clsCommon.dll";
        private static BindingFlags flagsBinding =
            BindingFlags.Instance | BindingFlags.Static |
            BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// List of all storage types
        /// </summary>
        /// <remarks>
        /// We want the enumeration to have strongly typed properties.
        /// This is achieved using an assembly and reflection.
        /// You will need to add the new storage to the enumeration.
        /// The enumeration isn't strongly typed, but it also isn't 
        /// dependent on runtime binding to ensure function.
        /// </remarks>
        public enum ContainerTypes
        {
            Unknown = 0,
            File,
            MSAccess,
            MSSqlServer,
            MySql
        }

        /// <summary>
        /// Attach to Storage_Data object so it can be containerized
        /// </summary>
        /// <remarks>
        /// You will need to make the type StaticGettable
        /// </remarks>
        public interface IStorageContainer
        {
            ContainerTypes ContainerType { get; }
            String FormatTableName(Table theTable);
            String FormatFieldName(IField Name);
            DBType TypeSpecifier(DBTypeName TheType);
        }

        /// <summary>
        /// Marks the desktop (file) database container.
        /// </summary>
        public interface IMSAccessContainer { }

        /// <summary>
        /// Marks the database server container.
        /// </summary>
        public interface ISqlServerContainer { }

        #region Static Properties

        // Must search for types dynamically
        // so that new types can be added without adding reams of code

        internal static StorageOption ParseStorageType(String Type)
        {
            StorageOption opt = null;
            foreach (StorageOption o in AvailableStorageTypes)
            {
                if (o.Type.ToString() == Type)
                    opt = o;
            }

            if (opt == null ||
                opt.SortingOrdinal == Storage_Data.SortOrdinals.StorageTypeUnavailable)
                return StorageOption.Unknown;

            return opt;
        }

        /// <summary>
        /// Returns a list of available storage types as StorageOption objects
        /// </summary>
        internal static StorageOption[] AvailableStorageTypes
        {
            get
            {
                if (_AvailableStorageTypes.Count() == 0)
                {
                    Assembly myAssembly = Assembly.LoadFrom(Path.Combine(Tools.Pathing.ApplicationPath, clsCommon));
                    foreach (Type t in myAssembly.GetTypes())
                    {
                        if (t.IsSubclassOf(typeof(Storage_Data)) && !t.IsAbstract)
                        {
                            // Found it.
                            // Now accord it to instantiate it

                            PropertyInfo piHumanName = t.GetProperty("HumanName", flagsBinding);
                            PropertyInfo piContainerType = t.GetProperty("MyStorageType", flagsBinding);
                            PropertyInfo piOrdinal = t.GetProperty("SortOrdinal", flagsBinding);
                            PropertyInfo piDefaultConnectStringTemplate = t.GetProperty("DefaultConnectStringTemplate", flagsBinding);
                            PropertyInfo piParameterControls = t.GetProperty("ParameterControls", flagsBinding);

                            Object o = Activator.CreateInstance(t);
                            String TheHumanName = (String)piHumanName.GetValue(o, null);
                            StorageContainer.ContainerTypes TheContainerType = (ContainerTypes)piContainerType.GetValue(o, null);
                            int TheOrdinal = (int)piOrdinal.GetValue(o, null);
                            String DefaultConnectStringTemplate = (String)piDefaultConnectStringTemplate.GetValue(o, null);
                            List<Object> ParameterControls = (List<Object>)piParameterControls.GetValue(o, null);

                            _AvailableStorageTypes.Add(TheOrdinal,
                                new StorageOption(TheHumanName,
                                                  TheContainerType,
                                                  TheOrdinal,
                                                  DefaultConnectStringTemplate,
                                                  ParameterControls,
                                                  t));
                        }
                    }
                }

                List<StorageOption> myAvailable = new List<StorageOption>();
                foreach (KeyValuePair<int, StorageOption> pair in _AvailableStorageTypes)
                {
                    myAvailable.Add(pair.Value);
                }

                return myAvailable.ToArray();
            }
        }
        private static SortedList<int, StorageOption> _AvailableStorageTypes = new SortedList<int, StorageOption>();

        #endregion

        #region Creation

        internal static Storage_Data CreateTheStorage(ContainerTypes TypeOfContainer)
        {
            Assembly myAssembly = Assembly.LoadFrom(Path.Combine(Tools.Pathing.ApplicationPath, clsCommon));
            foreach (Type t in myAssembly.GetTypes())
            {
                if (t.IsSubclassOf(typeof(Storage_Data)) && !t.IsAbstract)
                {
                    Object o = Activator.CreateInstance(t);
                    PropertyInfo piContainerType = t.GetProperty("MyStorageType", flagsBinding);
                    if (TypeOfContainer == (ContainerTypes)piContainerType.GetValue(o, null))
                        return (Storage_Data)o;
                }
            }
            throw new Exception(SeverityLevel.Critical,
                                LogLevel.Debug,
                                null,
                                "StorageContainer.CreateTheStoarge unknown storage type: " + TypeOfContainer.ToString());
        }

        #endregion

    }
}
