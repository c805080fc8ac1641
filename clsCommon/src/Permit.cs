/*
 * Represents a permit with issue and expiry dates, issuing state, number and an optional image id,
 * built from strings, DateTime values, an XML element or a database row. Every constructor funnels
 * into SetValues, which also turns the state code into the full state name. What Id holds depends
 * on the source: null for the value constructors, the XmlNode itself for XML, and the P_Id column
 * for a database row.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Data.OleDb;

namespace FIRE
{
    public class Permit
    {
        private DateTime _IssueDate;
        private DateTime _ExpireDate;
        private string _State;
        private string _StateCode;
        private string _Number;
        private object _Id;
        public string _ImageId;

        /// <summary>
        /// Dates are read with DateTime.Parse, so text that does not parse throws FormatException
        /// and no permit is built; the image id is empty.
        /// </summary>
        public Permit(string issueDate, string expireDate, string state, string number)
        {
            SetValues(null, DateTime.Parse(issueDate), DateTime.Parse(expireDate), state, number, string.Empty);
        }
        public Permit(string issueDate, string expireDate, string state, string number, string ImageId)
        {
            SetValues(null, DateTime.Parse(issueDate), DateTime.Parse(expireDate), state, number, ImageId);
        }

        public Permit(DateTime issueDate, DateTime expireDate, string state, string number,
                      string ImageId)
        {
            SetValues(null, issueDate, expireDate, state, number, ImageId);
        }

        public Permit(XmlNode pNode)
        {

            // Expects IssuedDate and ExpireDate attributes and State and Number child elements.
            // The image id comes from the id attribute of an Image child element when one is
            // present, and is empty otherwise.
            SetValues(pNode, DateTime.Parse(pNode.Attributes["IssuedDate"].Value),
                      DateTime.Parse(pNode.Attributes["ExpireDate"].Value), 
                      pNode["State"].InnerText,
                      pNode["Number"].InnerText,
                      pNode["Image"] == null ? string.Empty : pNode["Image"].Attributes["id"].Value);
        }

        public Permit(OleDbDataReader theReader, DatabaseDefinition myDefinitions)
        {
            try
            {
                using (Table tbl = myDefinitions.GetTable(TableName.Permit))
                {
                    // Both the id and the image id are read from the P_Id column.
                    SetValues(tbl.GetField<string>("P_Id").GetDBData(theReader),
                              tbl.GetField<DateTime>("P_IssueDate").GetDBData(theReader),
                              tbl.GetField<DateTime>("P_ExpireDate").GetDBData(theReader),
                              tbl.GetField<string>("P_State").GetDBData(theReader),
                              tbl.GetField<string>("P_Number").GetDBData(theReader),
                              tbl.GetField<string>("P_Id").GetDBData(theReader));
                }
            }
            catch (OleDbException ole)
            {
                // After either error, fields assigned before the failure keep their values, and
                // the rest keep defaults such as null and DateTime.MinValue.
                MessageBox.Show(ole.Message, " database error - create permit structure");
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, " internal error - create permit structure");
            }
        }

        private void SetValues(object Id, DateTime issueDate, DateTime expireDate, string state,
                               string number, string ImageId)
        {
            _Id = Id;
            _IssueDate = issueDate;
            _ExpireDate = expireDate;
            // The state argument is stored as the code, and the displayed name is derived from it.
            _StateCode = state;
            _State = Tools.State.StateCodeToName(_StateCode);
            _Number = number;
            _ImageId = ImageId;
        }

        public object Id
        {
            get
            {
                return _Id;
            }
        }

        public DateTime IssueDate
        {
            get
            {
                return _IssueDate;
            }
        }

        public DateTime ExpireDate
        {
            get
            {
                return _ExpireDate;
            }
        }

        public string State
        {
            get
            {
                return _State;
            }
        }

        public string StateCode
        {
            get
            {
                return _StateCode;
            }
        }

        public string Number
        {
            get
            {
                return _Number;
            }
        }

        public string ImageId
        {
            get
            {
                return _ImageId;
            }
        }
    }
}
