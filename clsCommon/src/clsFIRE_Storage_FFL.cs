/*
 * Holds one license record and its long name. FFL00 is a ready-made placeholder record with id
 * "FFL00", type FFL00, an expiration of DateTime.MaxValue and Hidden false.
 */
using System;

namespace FIRE
{
    public class FFL
    {
        public FIRETypes.RowID Id;
        public string Number;
        public FFLTypes Type;
        public DateTime Expiration;
        public string Name;
        public string PremisesAddress;
        public string MailingAddress;
        public string ImageId;
        public bool Hidden;

        public string LongName
        {
            get
            {
                return FFLType.ToLongName(Type);
            }
        }

    }

    public class FFL00 : FFL
    {
        public FFL00()
        {
            Id = FIRETypes.RowID.Parse("FFL00");
            Type = FFLTypes.FFL00;
            Expiration = DateTime.MaxValue;
            Hidden = false;
        }
    }

}
