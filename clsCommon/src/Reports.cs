using System.Collections;
using System.Collections.Generic;
using FIRETypes;

namespace FIRE
{
    /// <summary>
    /// The data a report shows: bound book entries, permits and the owner data, read from the
    /// current storage as the constructor chose them. Refresh reads them again the same way.
    /// </summary>
    public class Reports
    {
        public List<BoundBookEntry> BoundBook { get; } = new List<BoundBookEntry>();
        public List<Permit> Permits { get; } = new List<Permit>();
        public List<OwnerData> OwnersData { get; } = new List<OwnerData>();
        public string SubTitle { get; private set; } = string.Empty;
        private readonly System.Action load;

        /// <summary>
        /// Every entry and every permit.
        /// </summary>
        public Reports()
        {
            load = () =>
            {
                for (BoundBookEntry e = Storage.bbGetFirst(); e != null; e = Storage.bbGetNext(e))
                    BoundBook.Add(e);
                for (Permit p = Storage.pGetFirst(); p != null; p = Storage.pGetNext(p))
                    Permits.Add(p);
                Storage.EndSequence();
            };
            Refresh();
        }

        /// <summary>
        /// The entries received under one licence.
        /// </summary>
        public Reports(RowID FFLId)
        {
            load = () =>
            {
                FFL ffl = Storage.fflGetById(FFLId);
                SubTitle = ffl == null ? string.Empty : FFLType.ToFormalName(ffl.Type) + " " + ffl.Number;
                for (BoundBookEntry e = Storage.bbGetFirst(FFLId); e != null; e = Storage.bbGetNext(e, FFLId))
                    BoundBook.Add(e);
                Storage.EndSequence();
            };
            Refresh();
        }

        /// <summary>
        /// The entries of one firearm type, by its id; an empty type gives every entry.
        /// </summary>
        public Reports(string FirearmType)
        {
            load = () =>
            {
                SubTitle = FirearmType.Length == 0 ? string.Empty : Global.FADescription(FirearmType);
                for (BoundBookEntry e = Storage.bbGetFirst(); e != null; e = Storage.bbGetNext(e))
                {
                    if (FirearmType.Length == 0 || e.descType == FirearmType)
                        BoundBook.Add(e);
                }
                Storage.EndSequence();
            };
            Refresh();
        }

        /// <summary>
        /// One entry, as a bill of sale shows it.
        /// </summary>
        public Reports(BoundBookEntry Entry)
        {
            load = () => BoundBook.Add(Storage.bbGetById(Entry.Id));
            Refresh();
        }

        /// <summary>
        /// The chosen entries and permits, given as their ids.
        /// </summary>
        public Reports(IEnumerable BoundBookEntryIds, IEnumerable PermitIds)
        {
            load = () =>
            {
                foreach (object id in BoundBookEntryIds)
                    BoundBook.Add(Storage.bbGetById(RowID.Parse(id)));
                foreach (object id in PermitIds)
                    Permits.Add(Storage.pGetById(id));
            };
            Refresh();
        }

        private static Storage_Data Storage
        {
            get { return Global.g_CurrentBase.CurrentDataStorage; }
        }

        public bool HasBoundBookData
        {
            get { return BoundBook.Count > 0; }
        }

        public bool HasData
        {
            get { return BoundBook.Count > 0 || Permits.Count > 0; }
        }

        /// <summary>
        /// Reads the report's data again; report row numbers count from 1.
        /// </summary>
        public void Refresh()
        {
            BoundBook.Clear();
            Permits.Clear();
            OwnersData.Clear();
            load();
            for (int i = 0; i < BoundBook.Count; i++)
                BoundBook[i]._ReportRowNumber = i + 1;
            if (Storage.OwnersData != null)
                OwnersData.Add(Storage.OwnersData);
        }
    }
}
