/*
 * Describes one firearm type as an id, a display description and a FATypes category. The
 * three-argument constructor accepts the category either as the enum itself or as its name string,
 * which FATypes.Parse converts.
 */
using System;

namespace FIRE
{
    public sealed class FAType
    {
        public string m_Id;
        public string m_Description;
        public FATypes.Types m_Type;

        public FAType()
        {
            m_Id = null;
            m_Description = string.Empty;
        }

        public FAType(string id, string description, object type)
        {
            m_Id = id;
            m_Description = description;
            m_Type = type is FATypes.Types ? (FATypes.Types)type : m_Type = FATypes.Parse((string)type);
        }

        public static FAType Parse(string type)
        {
            return Global.FAType(type);
        }
        public static FAType Default
        {
            get
            {
                // Each call builds a fresh entry whose id is the current tick count, with an empty
                // description and an unset category.
                return new FAType(DateTime.Now.Ticks.ToString(), string.Empty, FATypes.Types.unset);
            }
        }

        public string Value
        {
            get { return m_Id; }
        }

        public string Display
        {
            get { return m_Description; }
        }
    }
}
