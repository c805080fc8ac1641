/*
 * Supplies DataGridView columns for dates, licence types and states, and the state table the state
 * column reads. The calendar column hands the grid a text cell that re-parses each edit as a date.
 * The two combo columns fill their items once, in their constructors. The licence column fills
 * only if Global.FFLTypes is set when it is built.
 */
namespace MyDataGridViewCustomColumns
{
    /// <summary>
    /// Each row must stay a name-then-code pair, because StateColumn reads column 0 by position.
    /// </summary>
    public static class Data
    {
        /// <summary>
        /// State names and postal codes; row 0 is the empty choice.
        /// </summary>
        public static readonly string[,] States =
        {
            { "", "" },
            { "Alabama", "AL" }, { "Alaska", "AK" }, { "Arizona", "AZ" }, { "Arkansas", "AR" }, { "California", "CA" },
            { "Colorado", "CO" }, { "Connecticut", "CT" }, { "Delaware", "DE" }, { "District of Columbia", "DC" },
            { "Florida", "FL" }, { "Georgia", "GA" }, { "Hawaii", "HI" }, { "Idaho", "ID" }, { "Illinois", "IL" },
            { "Indiana", "IN" }, { "Iowa", "IA" }, { "Kansas", "KS" }, { "Kentucky", "KY" }, { "Louisiana", "LA" },
            { "Maine", "ME" }, { "Maryland", "MD" }, { "Massachusetts", "MA" }, { "Michigan", "MI" }, { "Minnesota", "MN" },
            { "Mississippi", "MS" }, { "Missouri", "MO" }, { "Montana", "MT" }, { "Nebraska", "NE" }, { "Nevada", "NV" },
            { "New Hampshire", "NH" }, { "New Jersey", "NJ" }, { "New Mexico", "NM" }, { "New York", "NY" },
            { "North Carolina", "NC" }, { "North Dakota", "ND" }, { "Ohio", "OH" }, { "Oklahoma", "OK" }, { "Oregon", "OR" },
            { "Pennsylvania", "PA" }, { "Rhode Island", "RI" }, { "South Carolina", "SC" }, { "South Dakota", "SD" },
            { "Tennessee", "TN" }, { "Texas", "TX" }, { "Utah", "UT" }, { "Vermont", "VT" }, { "Virginia", "VA" },
            { "Washington", "WA" }, { "West Virginia", "WV" }, { "Wisconsin", "WI" }, { "Wyoming", "WY" }
        };
    }
}

namespace MyDataGridViewCustomColumns
{
    using System;
    using System.Globalization;
    using System.Windows.Forms;

    /// <summary>
    /// A column of dates shown as short dates; an edit that is not a date is refused.
    /// </summary>
    public class CalendarColumn : DataGridViewColumn
    {
        /// <summary>
        /// The template cell is a CalendarCell, so every cell in this column parses edits its way.
        /// </summary>
        public CalendarColumn() : base(new CalendarCell()) { }
    }

    public class CalendarCell : DataGridViewTextBoxCell
    {
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
                                                   System.ComponentModel.TypeConverter formattedValueTypeConverter,
                                                   System.ComponentModel.TypeConverter valueTypeConverter)
        {
            // The stored value is the short-date string of the current culture, not a DateTime.
            // Text that is not a date throws FormatException.
            return DateTime.Parse(Convert.ToString(formattedValue), CultureInfo.CurrentCulture).ToShortDateString();
        }
    }

    /// <summary>
    /// A choice of the licence types the storage holds, by their formal names.
    /// </summary>
    public class FFLColumn : DataGridViewComboBoxColumn
    {
        public FFLColumn()
        {
            // When FFLTypes is null the column is left with no items, and nothing here fills it
            // later.
            if (FIRE.Global.FFLTypes != null)
                FIRE.Global.LoadTypeCombo(this);
        }
    }

    /// <summary>
    /// A choice of the states, by name.
    /// </summary>
    public class StateColumn : DataGridViewComboBoxColumn
    {
        public StateColumn()
        {
            // Only the names are added, including the empty row 0, so an item's index matches its
            // row in Data.States. The postal code must be looked up from column 1.
            for (int s = 0; s < Data.States.GetLength(0); s++)
                Items.Add(Data.States[s, 0]);
        }
    }
}
