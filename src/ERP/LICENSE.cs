/*
 * Holds one license record in memory and moves it to and from the database through stored
 * procedures run by SqlHelper. Get looks up a row by key code and machine code and copies its
 * columns into the fields, so the properties hold stored data only after it returns "OK". Insert
 * and Update send their arguments straight to the database and leave the fields untouched, so a
 * caller who needs the stored values afterwards must call Get again. Each method builds its own
 * SqlHelper, so calls share no connection.
 */
using System;

using Perfect.Data.Helper;

namespace Perfect.ERP
{
	//Class definition	
	internal class LICENSE
	{
		private int m_Id_License;
		private int m_Id_Soft;
		private string m_KeyCode;
		private string m_MachineCode;
		private bool m_Active;
		private string m_Version;
		private System.DateTime m_DateActive;
		private int m_ReActive;
		//Constructors 
		public LICENSE()
		{
			m_Id_License = 0;
			m_Id_Soft = 0;
			m_KeyCode = "";
			m_MachineCode = "";
			m_Active = true;
			m_Version = "";
			// Set from the local clock when the object is built; Get replaces it with the stored
			// date.
			m_DateActive = System.DateTime.Now; 
			m_ReActive = 0;
		}
		/// <summary>
		/// Stores every argument as given with no null or range checks, so a null string passed
		/// here stays null, unlike the "" defaults above.
		/// </summary>
		public LICENSE(int Id_License, int Id_Soft, string KeyCode, string MachineCode, bool Active, string Version, System.DateTime DateActive, int ReActive)
		{
			m_Id_License = Id_License;
			m_Id_Soft = Id_Soft;
			m_KeyCode = KeyCode;
			m_MachineCode = MachineCode;
			m_Active = Active;
			m_Version = Version;
			m_DateActive = DateActive;
			m_ReActive = ReActive;
		}
		//--------------------
		// KHAI BAO CAC PROPETTY
		//--------------------
		
		public int Id_License
		{
			get { return m_Id_License; } 
			set { m_Id_License = value; }
		}
		
		public int Id_Soft
		{
			get { return m_Id_Soft; } 
			set { m_Id_Soft = value; }
		}
		
		public string KeyCode
		{
			get { return m_KeyCode; } 
			set { m_KeyCode = value; }
		}
		
		public string MachineCode
		{
			get { return m_MachineCode; } 
			set { m_MachineCode = value; }
		}
		
		public bool Active
		{
			get { return m_Active; } 
			set { m_Active = value; }
		}
		
		public string Version
		{
			get { return m_Version;} 
			set { m_Version = value; }
		}
		
		public System.DateTime DateActive
		{
			get { return m_DateActive; }
			set { m_DateActive = value; }
		}
		
		public int ReActive
		{
			get { return m_ReActive; } 
			set { m_ReActive = value; }
		}
		public string ProductName
		{
			get{return "Class LICENSE";}
		}
		public string ProductVersion
		{
			get{return "1.0.0.0";}
		}
		//--------------------
		// KHAI BAO CAC SUB & FUNR
		//--------------------
		
		//======================================
		public string Get(string KeyCode, string MachineCode)
		{
			string iRes = "";
			// Parameter names pair with the values array by index, so both arrays must keep the
			// same order and length.
			string[] key = {"@KeyCode", "@MachineCode"};
			object[] value = {KeyCode, MachineCode};

            SqlHelper sqlHelper = new SqlHelper("<ENCRYPTED_CONNECTION_STRING>", "<DB_KEY>", true);
 
			System.Data.SqlClient.SqlDataReader oReader = sqlHelper.ExecuteReader("LICENSE_GetMachKeyCode", key, value);
			if (oReader != null)
			{
				// Each row overwrites the fields, so with several rows the last one wins. With no
				// rows, iRes stays "" and the fields keep their earlier values; Id_Soft is never
				// read here in any case.
				while (oReader.Read())
				{
				 	m_Id_License = System.Convert.ToInt32(oReader["Id_License"]);
				 	m_KeyCode = System.Convert.ToString(oReader["KeyCode"]);
				 	m_MachineCode = System.Convert.ToString(oReader["MachineCode"]);
				 	// Convert.ToBoolean, ToInt32 and ToDateTime throw InvalidCastException on a
				 	// DBNull column, while Convert.ToString turns DBNull into an empty string.
				 	m_Active = System.Convert.ToBoolean(oReader["Active"]);
				 	m_Version = System.Convert.ToString(oReader["Version"]);
				 	m_DateActive = System.Convert.ToDateTime(oReader["DateActive"]);
				 	m_ReActive = System.Convert.ToInt32(oReader["ReActive"]);
				 	iRes = "OK";
				}
				oReader.Close();
			    oReader.Dispose(); 
				sqlHelper.Close();
			}
			return iRes;
		}
		//======================================
		public string Insert(string NameSoft, string KeyCode, string MachineCode, bool Active, string Version)
		{
			string[] key = {"@NameSoft", "@KeyCode", "@MachineCode", "@Active", "@Version"};
			object[] value = {NameSoft, KeyCode, MachineCode, Active, Version};

            SqlHelper sqlHelper = new SqlHelper("<ENCRYPTED_CONNECTION_STRING>", "<DB_KEY>", true); 

            return sqlHelper.ExecuteNonQuery("LICENSE_InsertName", key, value); 
		}
		//======================================
		public string Update(string KeyCode, string MachineCode)
		{
			// Only the key and machine code are sent, so m_ReActive on this object keeps its old
			// value until Get runs again.
			string[] key = {"@KeyCode", "@MachineCode"};
			object[] value = {KeyCode, MachineCode};
            SqlHelper sqlHelper = new SqlHelper("<ENCRYPTED_CONNECTION_STRING>", "<DB_KEY>", true); 

            return sqlHelper.ExecuteNonQuery("LICENSE_UpdateReActive", key, value); 
 		}
	}
}
