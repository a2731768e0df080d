/*
 * Holds one customer's contact and registration details and can load them from the database by id.
 * Get runs a stored procedure through a SqlHelper it builds itself and copies each returned column
 * into the matching field. It returns "OK" when at least one row was read, or "" otherwise. The
 * properties only read and write the fields, so values set through them stay in memory, and
 * nothing in this class writes them back.
 */
using System;

using Perfect.Data.Helper;

namespace Perfect.Service.Class
{
	//Class definition	
public class CUSTOMER
	{
		private int m_Id_Customer;
		private string m_NameCompany;
		private string m_Address;
		private string m_Tell;
		private string m_Mobile;
		private string m_Fax;
		private string m_Website;
		private string m_Email;
		private string m_TaxID;
		private string m_BusinessLicense;
		private string m_ContactMan;
		private string m_Contents;

		//Constructors 
		public CUSTOMER()
		{
			// Every string starts as "", so any property of a new object can be read without a
			// null check. Id_Customer stays 0 until Get or a setter changes it.
			m_Id_Customer = 0;
			m_NameCompany = "";
			m_Address = "";
			m_Tell = "";
			m_Mobile = "";
			m_Fax = "";
			m_Website = "";
			m_Email = "";
			m_TaxID = "";
			m_BusinessLicense = "";
			m_ContactMan = "";
			m_Contents = "";
		}
		/// <summary>
		/// Stores each argument as given, so a null passed here stays null, unlike the defaults of
		/// the parameterless constructor.
		/// </summary>
		public CUSTOMER(int Id_Customer, string NameCompany, string Address, string Tell, string Mobile, string Fax, string Website
			, string Email, string TaxID, string BusinessLicense, string ContactMan, string Contents)
		{
			m_Id_Customer = Id_Customer;
			m_NameCompany = NameCompany;
			m_Address = Address;
			m_Tell = Tell;
			m_Mobile = Mobile;
			m_Fax = Fax;
			m_Website = Website;
			m_Email = Email;
			m_TaxID = TaxID;
			m_BusinessLicense = BusinessLicense;
			m_ContactMan = ContactMan;
			m_Contents = Contents;
		}
		//--------------------
		// KHAI BAO CAC PROPETTY
		//--------------------
		
		public int Id_Customer
		{
			get { return m_Id_Customer; } 
			set { m_Id_Customer = value; }
		}
		
		public string NameCompany
		{
			get { return m_NameCompany; } 
			set { m_NameCompany = value; }
		}
		
		public string Address
		{
			get { return m_Address; } 
			set { m_Address = value; }
		}
		
		public string Tell
		{
			get { return m_Tell; } 
			set { m_Tell = value; }
		}
		
		public string Mobile
		{
			get { return m_Mobile; } 
			set { m_Mobile = value; }
		}
		
		public string Fax
		{
			get { return m_Fax; } 
			set { m_Fax = value; }
		}
		
		public string Website
		{
			get { return m_Website; } 
			set { m_Website = value; }
		}
		
		public string Email
		{
			get { return m_Email; } 
			set { m_Email = value; }
		}
		
		public string TaxID
		{
			get { return m_TaxID; } 
			set { m_TaxID = value; }
		}
		
		public string BusinessLicense
		{
			get { return m_BusinessLicense; }
			set { m_BusinessLicense = value; }
		}
		
		public string ContactMan
		{
			get { return m_ContactMan; } 
			set { m_ContactMan = value; }
		}
		
		public string Contents
		{
			get { return m_Contents; } 
			set { m_Contents = value; }
		}
		public string ProductName
		{
			get{return "Class CUSTOMER";}
		}
		public string ProductVersion
		{
			get{return "1.0.0.0";}
		}
		//--------------------
		// KHAI BAO CAC SUB & FUNR
		//--------------------
		
		//======================================
        public string Get(int Id_Customer)
		{
			string iRes = "";
			// Name and value arrays pair by index, so a parameter added to one must go at the same
			// position in the other.
			string[] key = {"@Id_Customer"};
			object[] value = {Id_Customer};
            SqlHelper sqlHelper = new SqlHelper("<ENCRYPTED_CONNECTION_STRING>", "<DB_KEY>", true); 

			System.Data.SqlClient.SqlDataReader oReader = sqlHelper.ExecuteReader("CUSTOMER_GetById", key, value);
			if (oReader != null)
			{
				// If the procedure returns more than one row, each overwrites the fields, so they
				// end up holding the final row. With no rows, the fields keep their previous
				// values and the result stays "".
				while (oReader.Read())
				{
				 	// Convert.ToInt32 throws InvalidCastException if Id_Customer comes back as
				 	// DBNull, whereas the Convert.ToString calls below turn DBNull into an empty
				 	// string.
				 	m_Id_Customer = System.Convert.ToInt32(oReader["Id_Customer"]);
				 	m_NameCompany = System.Convert.ToString(oReader["NameCompany"]);
				 	m_Address = System.Convert.ToString(oReader["Address"]);
				 	m_Tell = System.Convert.ToString(oReader["Tell"]);
				 	m_Mobile = System.Convert.ToString(oReader["Mobile"]);
				 	m_Fax = System.Convert.ToString(oReader["Fax"]);
				 	m_Website = System.Convert.ToString(oReader["Website"]);
				 	m_Email = System.Convert.ToString(oReader["Email"]);
				 	m_TaxID = System.Convert.ToString(oReader["TaxID"]);
				 	m_BusinessLicense = System.Convert.ToString(oReader["BusinessLicense"]);
				 	m_ContactMan = System.Convert.ToString(oReader["ContactMan"]);
				 	m_Contents = System.Convert.ToString(oReader["Contents"]);
				 	iRes = "OK";
				}
				oReader.Close();
 				sqlHelper.Close();
				oReader = null;
			}
			// For example, Get(5) with a matching row returns "OK" with every field taken from
			// that row. If no row comes back, it returns "" and leaves the object as it was.
			return iRes;
		}
		//======================================
	}
}
