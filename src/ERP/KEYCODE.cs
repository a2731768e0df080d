/*
 * Holds one key record in fields exposed through plain get/set properties, and can fill itself
 * from the database. Callers either pass all twelve values to the full constructor, or use the
 * default constructor and then call Get with a key string. Get runs the KEYCODE_GetByKeyCode
 * stored procedure and copies the returned columns into the fields. Its returned string is the
 * only sign of success, so callers must check it before trusting the properties.
 */
using System;
using Perfect.Data.Helper;

namespace Perfect.ERP
{
    internal class KEYCODE
    {
        private int m_Id_Key;
        private string m_KeyCode;
        private int m_Id_Contact;
        private DateTime m_DateCreate;
        private string m_Property;
        private int m_NumActive;
        private int m_Activated;
        private bool m_Blacklist;
        private int m_TypeActive;
        private int m_TypeSoft;
        private DateTime m_DateLimit;
        private bool m_Register;

        /// <summary>
        /// Numbers start at zero, strings empty, and both dates at the local time of construction;
        /// Blacklist and Register start as true, so an instance that Get never fills still reports
        /// both as true.
        /// </summary>
        public KEYCODE()
        {
            m_Id_Key = 0;
            m_KeyCode = "";
            m_Id_Contact = 0;
            m_DateCreate = DateTime.Now;
            m_Property = "";
            m_NumActive = 0;
            m_Activated = 0;
            m_Blacklist = true;
            m_TypeActive = 0;
            m_TypeSoft = 0;
            m_DateLimit = DateTime.Now;
            m_Register = true;
        }

        /// <summary>
        /// Each argument is stored as given with no checks, so a null KeyCode or Property stays
        /// null, unlike the empty strings the default constructor sets.
        /// </summary>
        public KEYCODE(int Id_Key, string KeyCode, int Id_Contact, DateTime DateCreate, string Property, int NumActive, int Activated, bool Blacklist, int TypeActive,int TypeSoft, DateTime DateLimit, bool Register)
        {
            m_Id_Key = Id_Key;
            m_KeyCode = KeyCode;
            m_Id_Contact = Id_Contact;
            m_DateCreate = DateCreate;
            m_Property = Property;
            m_NumActive = NumActive;
            m_Activated = Activated;
            m_Blacklist = Blacklist;
            m_TypeActive = TypeActive;
            m_TypeSoft = TypeSoft;
            m_DateLimit = DateLimit;
            m_Register = Register;
        }

        public int Id_Key
        {
            get { return m_Id_Key; }
            set { m_Id_Key = value; }
        }


        public string KeyCode
        {
            get { return m_KeyCode; }
            set { m_KeyCode = value; }
        }


        public int Id_Contact
        {
            get { return m_Id_Contact; }
            set { m_Id_Contact = value; }
        }


        public DateTime DateCreate
        {
            get { return m_DateCreate; }
            set { m_DateCreate = value; }
        }


        public string Property
        {
            get { return m_Property; }
            set { m_Property = value; }
        }

        public int NumActive
        {
            get { return m_NumActive; }
            set { m_NumActive = value; }
        }

        public int Activated
        {
            get { return m_Activated; }
            set { m_Activated = value; }
        }


        public bool Blacklist
        {
            get {return m_Blacklist;}
            set {m_Blacklist = value;}
        }


        public int TypeActive
        {
            get { return m_TypeActive; }
            set { m_TypeActive = value; }
        }


        public int TypeSoft
        {
            get { return m_TypeSoft; }
            set { m_TypeSoft = value;}
        }


        public DateTime DateLimit
        {
            get { return m_DateLimit; }
            set { m_DateLimit = value; }
        }


        public bool Register
        {
            get { return m_Register; }
            set { m_Register = value; }
        }

        /// <summary>
        /// Returns "OK" when the procedure yields at least one row and an empty string otherwise;
        /// with no rows the fields keep their earlier values. Each row overwrites every field, so
        /// if two rows match, the second row's values are what remain.
        /// </summary>
        public string Get(string KeyCode)
        {
            string _Kq = "";
            string[] _FieldNames = { "@KeyCode" };
            object[] _FieldValue = { KeyCode };
            SqlHelper _SqlHelper = new SqlHelper("<ENCRYPTED_CONNECTION_STRING>", "<PASSWORD>", true);
            // The key travels as the single @KeyCode parameter, paired by position between the
            // name array and the value array.
            System.Data.SqlClient.SqlDataReader _Dr = _SqlHelper.ExecuteReader("KEYCODE_GetByKeyCode", _FieldNames, _FieldValue);
            if (_Dr != null)
            {
                while (_Dr.Read())
                {
                    // The numeric, date and boolean conversions throw on a DBNull column, while
                    // Convert.ToString turns DBNull into an empty string, so only KeyCode and
                    // Property tolerate nulls here.
                    m_Id_Key = Convert.ToInt32(_Dr["Id_Key"]);
                    m_KeyCode = Convert.ToString(_Dr["KeyCode"]);
                    m_Id_Contact = Convert.ToInt32(_Dr["Id_Contact"]);
                    m_DateCreate = Convert.ToDateTime(_Dr["DateCreate"]);
                    m_Property = Convert.ToString(_Dr["Property"]);
                    m_NumActive = Convert.ToInt32(_Dr["NumActive"]);
                    m_Activated = Convert.ToInt32(_Dr["Activated"]);
                    m_Blacklist = Convert.ToBoolean(_Dr["Blacklist"]);
                    m_TypeActive = Convert.ToInt32(_Dr["TypeActive"]);
                    m_TypeSoft = Convert.ToInt32(_Dr["TypeSoft"]);
                    m_DateLimit = Convert.ToDateTime(_Dr["DateLimit"]);
                    m_Register = Convert.ToBoolean(_Dr["Register"]);
                    _Kq = "OK";
                }
                // The reader is closed before the helper, and both are released inside this
                // branch, which runs only when a reader came back.
                _Dr.Close();
                _SqlHelper.Close();
                _Dr = null;
            }
            return _Kq;
        }

        /// <summary>
        /// Fixed identification strings that do not depend on any loaded data.
        /// </summary>
        public string ProductName
        {
            get { return "Class KEYCODE";  }
        }
        public string ProductVersion
        {
            get {   return "1.0.0.0"; }
        }
    }
}
