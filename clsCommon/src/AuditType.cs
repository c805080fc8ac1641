/*
 * Maps a one-character audit code to an edit or delete type: only the character with code 2 yields
 * Delete, and every other character yields Edit.
 */
namespace FIRE
{
    public class AuditType
    {
        public enum AuditTypes : byte
        {
            Edit = 1,
            Delete = 2,
        }

        public static AuditTypes Parse(char type)
        {
            switch (type)
            {
                case (char)AuditTypes.Delete:
                    return AuditTypes.Delete;
                default:
                    return AuditTypes.Edit;
            }
        }
    }
}
