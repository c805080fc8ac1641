/*
 * Holds a display text and an associated object value, both set once in the constructor and
 * exposed read-only.
 */
namespace FIRE
{
    public class AddValue
    {
        string m_Display;
        object m_Value;

        public AddValue(string Display, object Value)
        {
            m_Display = Display;
            m_Value = Value;
        }

        public string Display
        {
            get { return m_Display; }
        }
        public object Value
        {
            get { return m_Value; }
        }
    }
}
