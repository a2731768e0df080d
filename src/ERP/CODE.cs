/*
 * Keeps the program's licence state: an edition code, expiry dates, remaining days and contact
 * fields, held partly per instance and partly in static fields that every instance shares.
 * WriteFile/ReadFile store the state in the key file in the startup folder, and
 * TrialWriteFile/TrialReadFile store it in a trial file under the common program files folder.
 * Each file is a series of length-prefixed strings, each encrypted with the machine's computer
 * code, and the whole file is then encrypted again. The CheckLicense, CheckTrial and CheckFree
 * entry points first try the licence file, then the trial file, and otherwise create a new trial
 * or free licence. Execute checks a paid licence against a database on a background thread and
 * drops the machine back to the free edition when the check fails. GenKey, CodeMacth and MakeCode
 * build and validate the 34-character product code and the activation code derived from it.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Cryptography;
using DevExpress.XtraEditors;

using Perfect.Data.Helper;
using Perfect.Utils.System2;
using Perfect.Utils.Lib;
using Perfect.Utils.App;
using Perfect.Utils.Security2;
using Perfect.Service;

using Microsoft.VisualBasic;

namespace Perfect.ERP
{
    #region Entity_Class_CODE
    /// <summary>
    /// One instance carries the per-licence fields, and the static fields (computer code, edition,
    /// remaining days, message, contact fields) are what the rest of the program reads after any
    /// check has run.
    /// </summary>
    public class CODE
    {
        #region const Variables
        /// <summary>
        /// Connection data passed as the first argument to SqlHelper in Execute; it is used only
        /// there.
        /// </summary>
        public const string Consys = "HPqrGX/piQz0Xe4u/h/67gQ3uyF/l8Jnvceflfn0g5a097J0Dujgoj8bqG7F7buoYB2Mt+NKyXJ77rNdpJJ69tNga+CVb/KOMzARhvb5JWkXymCWnUJWzzgLCgblpEMy";
        #endregion
        #region Private Variables
        private string m_Soft_Id;
        private string m_Soft_Name;
        private string m_Version;
        private int m_Type;
        private string m_Tel;
        private string m_Mobile;
        private string m_Fax;
        private string m_Email;
        private string m_Language;
        private DateTime m_Created;
        private DateTime m_Limit;
        private int m_Day;
        private int m_License;
        private string m_Code;
        private int m_Number;
        private int m_Command;
        private DateTime m_Today;
        private string m_Active;
        #endregion
        #region Custom Variables
        /// <summary>
        /// Shared by all instances and used as the encryption key for every file this class writes,
        /// so it must be set (normally from MyRegister.GenID) before any write or read.
        /// </summary>
        private static string m_ComputerCode = "";
        /// <summary>
        /// The static contact and company fields start from the current Windows user name and
        /// machine name, and ReadFile/TrialReadFile overwrite them with the stored values.
        /// </summary>
        private static string m_Contact = System.Environment.UserName;
        private static string m_CompanyName = System.Environment.MachineName;
        private static string m_Address = "1 Example Street, Example City.";
        private static string m_Website = "http://www.vendor.example";
        /// <summary>
        /// Days left for the current licence; ReadFile copies the stored day count here and
        /// TrialReadFile computes it from the stored limit date.
        /// </summary>
        private static int m_DayEnd = 0;

        /// <summary>
        /// Copy of the licence number from the last file read; it is 0 after a trial read and 1
        /// after MakeFree.
        /// </summary>
        private static int m_TypeActive = 0;
        /// <summary>
        /// Edition number read by SoftInfo: 0 means trial, 1 free, and the 200–699 ranges map to
        /// the paid editions.
        /// </summary>
        private static int m_TypeSoft = 0;
        /// <summary>
        /// File name of the trial record, placed under the common program files folder; CheckTrial,
        /// CheckLicense and SetTrialFile can replace it.
        /// </summary>
        private static string m_TrialFile = "Perfect." + MyLib.SignSoft() + ".Shared.dll";
        /// <summary>
        /// Text shown to the user; the trial and licence checks rewrite it to report the remaining
        /// days or the expiry.
        /// </summary>
        private static string m_message = "Hãy đăng ký phiên bản thu phí để sử dụng đầy đủ tính năng và được sự hỗ trợ tốt nhất của chúng tôi.";
        #endregion
        #region Constructors
        /// <summary>
        /// Fills the defaults from the running assembly's title and version. It also clears the
        /// static computer code, so constructing any instance forces the next CheckTrial/CheckFree
        /// to regenerate it.
        /// </summary>
        public CODE()
        {
            m_Soft_Id = Perfect.Utils.System2.SystemInfoHelper.GetSoftware(Perfect.Utils.App.MyAssembly.AssemblyTitle);
            m_Soft_Name = Perfect.Utils.App.MyAssembly.AssemblyTitle;
            m_Version = Perfect.Utils.App.MyAssembly.AssemblyVersion;
            m_Type = 0;
            m_Tel = "";
            m_Mobile = "";
            m_Fax = "";
            m_Email = "";
            m_Language = "";
            m_Created = System.DateTime.Now;
            m_Limit = System.DateTime.Now;
            m_Day = 0;
            m_License = 0;
            m_Code = "";
            m_Number = 1;
            m_Command = 1;
            m_Today = System.DateTime.Now;
            m_Active = "";
            m_ComputerCode = "";
        }
        /// <summary>
        /// Sets every per-instance field from the arguments and overwrites the shared static
        /// computer code. Contact and Company are accepted but not stored, so the static
        /// Contact/CompanyName keep their current values.
        /// </summary>
        public CODE(string Soft_Id, string Soft_Name, string Version, int Type,
            string Contact, string Company, string Tel, string Mobile, string Fax, string Email, string Language, DateTime Created,
            DateTime Limit, int Day, int License, string Code, int Number, int Command, DateTime Today, string Active, string ComputerCode)
        {
            m_Soft_Id = Soft_Id;
            m_Soft_Name = Soft_Name;
            m_Version = Version;
            m_Type = Type;
            m_Tel = Tel;
            m_Mobile = Mobile;
            m_Fax = Fax;
            m_Email = Email;
            m_Language = Language;
            m_Created = Created;
            m_Limit = Limit;
            m_Day = Day;
            m_License = License;
            m_Code = Code;
            m_Number = Number;
            m_Command = Command;
            m_Today = Today;
            m_Active = Active;
            m_ComputerCode = ComputerCode;
        }
        #endregion
        #region Private Properties
        /// <summary>
        /// The Category and DisplayName attributes group these properties for a property grid. The
        /// Primary Key category marks Soft_Id.
        /// </summary>
        [System.ComponentModel.CategoryAttribute("Primary Key"), System.ComponentModel.DisplayNameAttribute("Soft_Id")]
        public string Soft_Id
        {
            get{return m_Soft_Id;}
            set{m_Soft_Id=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Soft_Name")]
        public string Soft_Name
        {
            get{return m_Soft_Name;}
            set{m_Soft_Name=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Version")]
        public string Version
        {
            get{return m_Version;}
            set{m_Version=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Type")]
        public int Type
        {
            get{return m_Type;}
            set{m_Type=value;}
        }
        /// <summary>
        /// The static properties (Contact, CompanyName, Address, Website, ComputerCode) read and
        /// write shared fields, so a change made through any instance is seen by all.
        /// </summary>
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Contact")]
        public static string Contact
        {
            get { return m_Contact; }
            set { m_Contact = value; }
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Company")]
        public static string CompanyName
        {
            get { return m_CompanyName; }
            set { m_CompanyName = value; }
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Address")]
        public static string Address
        {
            get { return m_Address; }
            set { m_Address = value; }
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Tel")]
        public string Tel
        {
            get{return m_Tel;}
            set{m_Tel=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Mobile")]
        public string Mobile
        {
            get{return m_Mobile;}
            set{m_Mobile=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Fax")]
        public string Fax
        {
            get{return m_Fax;}
            set{m_Fax=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Email")]
        public string Email
        {
            get{return m_Email;}
            set{m_Email=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Website")]
        public static string Website
        {
            get { return m_Website; }
            set { m_Website = value; }
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Language")]
        public string Language
        {
            get{return m_Language;}
            set{m_Language=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Created")]
        public DateTime Created
        {
            get{return m_Created;}
            set{m_Created=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Limit")]
        public DateTime Limit
        {
            get{return m_Limit;}
            set{m_Limit=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Day")]
        public int Day
        {
            get{return m_Day;}
            set{m_Day=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("License")]
        public int License
        {
            get { return m_License; }
            set { m_License = value; }
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Code")]
        public string Code
        {
            get{return m_Code;}
            set{m_Code=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Number")]
        public int Number
        {
            get{return m_Number;}
            set{m_Number=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Command")]
        public int Command
        {
            get{return m_Command;}
            set{m_Command=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Today")]
        public DateTime Today
        {
            get{return m_Today;}
            set{m_Today=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("Active")]
        public string Active
        {
            get{return m_Active;}
            set{m_Active=value;}
        }
        [System.ComponentModel.CategoryAttribute("Column"), System.ComponentModel.DisplayNameAttribute("ComputerCode")]
        public static string ComputerCode
        {
            get{return m_ComputerCode;}
            set{m_ComputerCode=value;}
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Fixed descriptive strings; they do not read the assembly attributes that the constructor
        /// uses.
        /// </summary>
        public string Product
        {
            get
            {
                return "Class CODE";
            }
        }
        public string AssemblyVersion
        {
            get
            {
                return "2.5.0.0";
            }
        }
        public string Copyright
        {
            get
            {
                return "Example Software Co.";
            }
        }
        #endregion
        
        #region Private Functions
        /// <summary>
        /// Maps the type letter at index 16 of a product code to an edition number, for example
        /// "3P-x…-FP37-…" gives "P37" and so 300. An empty code is treated as free (1), an unknown
        /// letter gives 0, and a non-empty code shorter than 19 characters makes Substring throw.
        /// </summary>
        private static int GetTypeSoft(string code)
        {
            if (code.Length == 0) return 1;
            string typesoft = code.Substring(16, 3);
            if (typesoft.StartsWith("F"))
                return 1;
            if (typesoft.StartsWith("S"))
                return 200;
            if (typesoft.StartsWith("P"))
                return 300;
            if (typesoft.StartsWith("E"))
                return 400;
            if (typesoft.StartsWith("R"))
                return 500;
            if (typesoft.StartsWith("X"))
                return 301;
            if (typesoft.StartsWith("B"))
                return 302;
            if (typesoft.StartsWith("ENB"))
                return 501;
            return 0;
        }
        /// <summary>
        /// Writes the current state to the key file in the startup folder. It first writes the
        /// fields to a temporary plain file named by filePath, encrypts that file into the key file
        /// with the computer code, and then deletes the temporary file. Any exception returns
        /// false, and the old key file may already be gone by then.
        /// </summary>
        public bool WriteFile(string filePath)
        {
            // filePath is relative to the application startup folder, not to the current
            // directory.
            filePath = System.Windows.Forms.Application.StartupPath + "\\" + filePath;
            try
            {
                FileStream fileStream = File.Create(filePath);
                BinaryWriter binaryWriter = new BinaryWriter(fileStream);

                // The existing key file is removed before the new one is written, so a failure
                // after this point leaves no key file.
                System.IO.File.Delete(System.Windows.Forms.Application.StartupPath + "\\Perfect.key");

                // The stored type is recomputed from the code, so any m_Type set earlier (for
                // example by MakeFree) is replaced. An empty code stores 1.
                m_Type = GetTypeSoft(m_Code);

                // The same 23-field record is written 30 times. Readers consume only the first
                // copy, so the field order here must match ReadFile and TrialReadFile exactly.
                for (int i = 0; i < 30; i++)
                {

                    binaryWriter.Write(MyEncryption.Encrypt(m_Active, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Address, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Code, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Command.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(CompanyName, m_ComputerCode, true));
                    // The computer code is stored encrypted with itself, so reading it back needs
                    // the same code as the key.
                    binaryWriter.Write(MyEncryption.Encrypt(m_ComputerCode, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Contact, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Created.Ticks.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Day.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Email, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Fax, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Language, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_License.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Limit.Ticks.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Mobile, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Number.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Soft_Id, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Soft_Name, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Tel, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Today.Ticks.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Type.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Version, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Website, m_ComputerCode, true));
                }
                // The writer and stream must be closed before CryptoHelper reads the temporary
                // file; otherwise the buffered data may be incomplete or the file may stay locked.
                binaryWriter.Close();
                fileStream.Close();

                CryptoProgressCallBack ProgressCallBack = new CryptoProgressCallBack(ProgressCallBackEncrypt);
                CryptoHelper.EncryptFile(filePath, System.Windows.Forms.Application.StartupPath + "\\Perfect.key", m_ComputerCode, ProgressCallBack);

                File.Delete(filePath);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Empty progress handler; the CryptoHelper calls need a delegate, and this one ignores the
        /// progress values.
        /// </summary>
        private void ProgressCallBackEncrypt(Int32 min, Int32 max, Int32 value)
        {
        }
        /// <summary>
        /// Decrypts the key file into the temporary file filePath with key, then reads the first
        /// 23-field record in WriteFile order. It returns false when no key file exists. The key
        /// must be the computer code the file was written with.
        /// </summary>
        public bool ReadFile(string filePath, string key)
        {
            filePath = System.Windows.Forms.Application.StartupPath + "\\" + filePath;

            FileInfo fi = new FileInfo(System.Windows.Forms.Application.StartupPath + "\\Perfect.key");
            if (!fi.Exists)
                return false;

            try
            {
                CryptoProgressCallBack ProgressCallBack = new CryptoProgressCallBack(ProgressCallBackEncrypt);
                // The key file is the encrypted source and filePath is the plain output, the
                // reverse of the EncryptFile call in WriteFile.
                CryptoHelper.DecryptFile(System.Windows.Forms.Application.StartupPath + "\\Perfect.key", filePath, key, ProgressCallBack);

                FileStream fileStream = File.OpenRead(filePath);
                BinaryReader binaryReader = new BinaryReader(fileStream);

                // Each field is decrypted a second time because WriteFile encrypted every string
                // before writing it. Numeric fields go through Convert, and dates are rebuilt from
                // their Ticks value.
                m_Active = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Address = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Code = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Command = Convert.ToInt32(MyEncryption.Decrypt(binaryReader.ReadString(), key, true));
                CompanyName = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_ComputerCode = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Contact = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Created = new DateTime(Convert.ToInt64(MyEncryption.Decrypt(binaryReader.ReadString(), key, true)));
                m_Day = Convert.ToInt32(MyEncryption.Decrypt(binaryReader.ReadString(), key, true));
                // A licence file stores its remaining days directly: MakeFree(-1) gives DayEnd =
                // -1.
                m_DayEnd = m_Day;
                m_Email = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Fax = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Language = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_License = Convert.ToInt32(MyEncryption.Decrypt(binaryReader.ReadString(), key, true));
                // The shared static edition values are updated only here and in the trial and free
                // paths; SoftInfo and TypeActive report them.
                m_TypeActive = m_License;

                m_Limit = new DateTime(Convert.ToInt64(MyEncryption.Decrypt(binaryReader.ReadString(), key, true)));
                m_Mobile = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Number = Convert.ToInt32(MyEncryption.Decrypt(binaryReader.ReadString(), key, true));
                m_Soft_Id = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Soft_Name = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Tel = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Today = new DateTime(Convert.ToInt64(MyEncryption.Decrypt(binaryReader.ReadString(), key, true)));
                m_Type = Convert.ToInt32(MyEncryption.Decrypt(binaryReader.ReadString(), key, true));
                m_TypeSoft = m_Type;
                m_Version = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Website = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);

                binaryReader.Close();
                fileStream.Close();

                // The decrypted plain copy is removed once read, so only the encrypted key file
                // stays on disk.
                File.Delete(filePath);
            }
            catch (Exception e)
            {
                // Any failure while decrypting or parsing deletes the key file, so the next check
                // falls through to the trial or free path. The temporary file may remain.
                fi.Delete();

                return false;
            }
            return true;
        }
        #endregion
        
        #region Public Functions
        /// <summary>
        /// Same record layout and double encryption as WriteFile, but the encrypted result goes to
        /// the trial file under the common program files folder. That folder is created if it is
        /// missing, and the old trial file is replaced.
        /// </summary>
        public bool TrialWriteFile(string filePath)
        {
            filePath = System.Windows.Forms.Application.StartupPath + "\\" + filePath;
            try
            {
                FileStream fileStream = File.Create(filePath);
                BinaryWriter binaryWriter = new BinaryWriter(fileStream);

                // The shared folder sits under the machine-wide common program files path, so the
                // trial record is not inside the application folder.
                string myDocs = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\Perfect Shared";
                if (!Directory.Exists(myDocs))
                {
                    DirectoryInfo DI = new DirectoryInfo(myDocs);
                    DI.Create();
                    try
                    {
                        DirectorySecurity DSec = DI.GetAccessControl();
                        // The access rule is set only on the in-memory security object, and
                        // platforms without ACL support throw PlatformNotSupportedException, which
                        // is ignored.
                        DSec.SetAccessRule(new FileSystemAccessRule(Environment.UserDomainName + "\\" + Environment.UserName, FileSystemRights.FullControl, AccessControlType.Allow));
                    }
                    catch (PlatformNotSupportedException)
                    {
                    }
                }

                string TrialFilePath = myDocs + "\\" + m_TrialFile;

                // The previous trial file is deleted before the new one is written, so a failure
                // later in this method leaves no trial file.
                if (File.Exists(TrialFilePath))
                {
                    File.Delete(TrialFilePath);
                }
                // The 30 copies and the field order must stay identical to WriteFile, because
                // TrialReadFile parses the record in this same order.
                for (int i = 0; i < 30; i++)
                {

                    binaryWriter.Write(MyEncryption.Encrypt(m_Active, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Address, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Code, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Command.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(CompanyName, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_ComputerCode, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Contact, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Created.Ticks.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Day.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Email, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Fax, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Language, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_License.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Limit.Ticks.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Mobile, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Number.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Soft_Id, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Soft_Name, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Tel, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Today.Ticks.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Type.ToString(), m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Version, m_ComputerCode, true));
                    binaryWriter.Write(MyEncryption.Encrypt(m_Website, m_ComputerCode, true));
                }
                binaryWriter.Close();
                fileStream.Close();

                CryptoProgressCallBack ProgressCallBack = new CryptoProgressCallBack(ProgressCallBackEncrypt);
                // Uses the computer code as the file key; TrialReadFile must receive the same code
                // to decrypt it.
                CryptoHelper.EncryptFile(filePath, TrialFilePath, m_ComputerCode, ProgressCallBack);

                File.Delete(filePath);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the trial file written by TrialWriteFile. It marks the state as trial (TypeActive
        /// and TypeSoft set to 0) and computes the remaining days from the stored limit date.
        /// Unlike ReadFile, a failure here does not delete the trial file.
        /// </summary>
        public bool TrialReadFile(string filePath, string key)
        {
            filePath = System.Windows.Forms.Application.StartupPath + "\\" + filePath;
            
            // The path is built the same way as in TrialWriteFile, so both must use the same
            // m_TrialFile value.
            string trialFilePath=Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\Perfect Shared\\" + m_TrialFile;

            FileInfo fi = new FileInfo(trialFilePath);
            if (!fi.Exists)
                return false;

            try
            {
                CryptoProgressCallBack ProgressCallBack = new CryptoProgressCallBack(ProgressCallBackEncrypt);
                CryptoHelper.DecryptFile(trialFilePath, filePath, key, ProgressCallBack);

                FileStream fileStream = File.OpenRead(filePath);
                BinaryReader binaryReader = new BinaryReader(fileStream);

                m_Active = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Address = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Code = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Command = Convert.ToInt32(MyEncryption.Decrypt(binaryReader.ReadString(), key, true));
                CompanyName = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_ComputerCode = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Contact = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Created = new DateTime(Convert.ToInt64(MyEncryption.Decrypt(binaryReader.ReadString(), key, true)));
                m_Day = Convert.ToInt32(MyEncryption.Decrypt(binaryReader.ReadString(), key, true));
                m_Email = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Fax = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Language = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_License = Convert.ToInt32(MyEncryption.Decrypt(binaryReader.ReadString(), key, true));
                // Trial state is forced whatever the file stores, so SoftInfo reports "Trial
                // Edition" after a successful trial read.
                m_TypeActive = 0;
                m_Limit = new DateTime(Convert.ToInt64(MyEncryption.Decrypt(binaryReader.ReadString(), key, true)));
                // Whole days from now to the stored limit. A limit set 10 days ahead gives 10, and
                // a limit already passed gives 0 or a negative number, which CheckLicense treats
                // as expired.
                m_DayEnd = Convert.ToInt32(DateAndTime.DateDiff(DateInterval.Day, DateTime.Now, m_Limit, FirstDayOfWeek.Monday, FirstWeekOfYear.System));
                m_Mobile = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Number = Convert.ToInt32(MyEncryption.Decrypt(binaryReader.ReadString(), key, true));
                m_Soft_Id = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Soft_Name = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Tel = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Today = new DateTime(Convert.ToInt64(MyEncryption.Decrypt(binaryReader.ReadString(), key, true)));
                m_Type = Convert.ToInt32(MyEncryption.Decrypt(binaryReader.ReadString(), key, true));
                // The stored type is still loaded into m_Type, but the shared edition value stays
                // 0 for a trial.
                m_TypeSoft = 0;
                m_Version = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);
                m_Website = MyEncryption.Decrypt(binaryReader.ReadString(), key, true);

                binaryReader.Close();
                fileStream.Close();

                File.Delete(filePath);
                
                // The message reports the remaining days from m_DayEnd, followed by the contact
                // block.
                m_message = "Phần Mềm còn " + m_DayEnd + " (ngày) hạn sử dụng." + "\n\n" + "Thông Tin Liên Hệ" + "\n\n" + "Example Software Co. " + "\n\n" + "Địa chỉ: 1 Example Street, Example City" + " \n" + "Điện thoại: (000) 555 0100" + " \n" + "Fax: (000) 555 0101" + "\n" + "Email: sales@vendor.example" + "\n" + "Website: www.vendor.example";
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The overloads default to 30 days and the current trial file name.
        /// </summary>
        public bool CheckTrial()
        {
            return CheckTrial(30, m_TrialFile);
        }
        public bool CheckTrial(int day)
        {
            return CheckTrial(day, m_TrialFile);
        }
        /// <summary>
        /// Makes sure a computer code exists and adopts trialfile as the shared trial name. It then
        /// accepts an existing readable trial or creates a new trial of day days. It does not look
        /// at the licence file.
        /// </summary>
        public bool CheckTrial(int day, string trialfile)
        {
            // The computer code is generated only when empty, so a code already set by another
            // call is reused.
            if (string.IsNullOrEmpty(m_ComputerCode))
            {
                SystemInfoHelper.SetDefault();
                m_ComputerCode = MyRegister.GenID();
            }
            m_TrialFile = trialfile;

            // "Temp.key" is only the plain intermediate file; the trial record itself lives at the
            // shared trial path.
            if (TrialReadFile("Temp.key", m_ComputerCode))
                return true;
            else
                return MakeTrial(day);
        }
        /// <summary>
        /// Loads the licence file if it can be read. Otherwise it writes a free licence of day days
        /// (edition 1) and reports whether that file could be written and read back.
        /// </summary>
        public bool CheckFree(int day)
        {
            if (string.IsNullOrEmpty(m_ComputerCode))
            {
                SystemInfoHelper.SetDefault();
                m_ComputerCode = MyRegister.GenID();
            }

            if (this.ReadFile("Perfect.Lic", m_ComputerCode))
                return true;
            else
                return MakeFree(day, 1);
        }
        /// <summary>
        /// Passing -1 makes the free licence's limit one day in the past and DayEnd -1.
        /// </summary>
        public bool CheckFree()
        {
            return CheckFree(-1);
        }
        /// <summary>
        /// Full licence check in order: licence file, then trial file, then a new trial. A trial
        /// that is read back returns true even when expired; in that case it is first converted to
        /// a free licence and the expiry message is set. The free argument is not read here.
        /// </summary>
        public bool CheckLicense(int day, string trialfile, bool free)
        {
            // The computer code is always regenerated here, unlike CheckTrial/CheckFree, which
            // keep an existing one.
            SystemInfoHelper.SetDefault();
            m_ComputerCode = MyRegister.GenID();
            m_TrialFile = trialfile;
            if (ReadFile("Perfect.Lic", m_ComputerCode))
                return true;
            else if (TrialReadFile("Temp.key", m_ComputerCode))
            {
                // A remaining day count of zero or less counts as expired and switches to the free
                // edition through CheckFree, which writes a new licence file.
                if (m_DayEnd <= 0)
                {
                    CheckFree();
                    m_message = "Phần Mềm đã hết hạn sử dụng." + "\n\n" + "Thông Tin Liên Hệ" + "\n\n" + "Example Software Co. " + "\n\n" + "Địa chỉ: 1 Example Street, Example City" + " \n" + "Điện thoại: (000) 555 0100" + " \n" + "Fax: (000) 555 0101" + "\n" + "Email: sales@vendor.example" + "\n" + "Website: www.vendor.example";
                }
                else
                {
                    m_message = "Mua phiên bản thu phí để được hỗ trợ tốt hơn." + "\n\n" + "Thông Tin Liên Hệ" + "\n\n" + "Example Software Co. " + "\n\n" + "Địa chỉ: 1 Example Street, Example City" + " \n" + "Điện thoại: (000) 555 0100" + " \n" + "Fax: (000) 555 0101" + "\n" + "Email: sales@vendor.example" + "\n" + "Website: www.vendor.example";
                }

                return true;
            }
            else return MakeTrial(day);
        }
        /// <summary>
        /// Same order as the overload above, but a trial file that is read back always makes this
        /// return false, whether or not it has expired; only a licence file or a newly created
        /// trial returns true.
        /// </summary>
        public bool CheckLicense(int day, string trialfile)
        {
            SystemInfoHelper.SetDefault();
            m_ComputerCode = MyRegister.GenID();
            m_TrialFile = trialfile;
            if (ReadFile("Perfect.Lic", m_ComputerCode))
                return true;
            else if (TrialReadFile("Temp.key", m_ComputerCode))
            {
                // An expired trial is still converted to a free licence before false is returned.
                if (m_DayEnd <= 0) CheckFree();
                return false;
            }
            else
                return MakeTrial(day);
        }
        /// <summary>
        /// Starts the online licence check on a new thread and returns immediately; the TimeSpin
        /// argument is not used.
        /// </summary>
        public void Execute(int TimeSpin)
        {
            Thread myThread = new Thread(new ThreadStart(Execute));
            myThread.Start();
        }
        /// <summary>
        /// Runs only when Internet.IsConnectedToInternet is true and the SqlHelper check passes.
        /// For a paid edition (TypeSoft above 1) it reloads the licence file and looks the code up
        /// online. When the lookup says the licence should not be kept, it deletes the key file and
        /// writes a free licence.
        /// </summary>
        public void Execute()
        {
            // With no connection the method does nothing and the local licence is kept.
            if (!Internet.IsConnectedToInternet())
            {
            }
            else
            {
                #region Insert_Trail
                SqlHelper helper = new SqlHelper(CODE.Consys, "<SQL_HELPER_KEY>",true);
                if (!helper.Check(true))
                {
                    return;
                }

                SystemInfoHelper.SetDefault();
                m_ComputerCode = MyRegister.GenID();
                try
                {
                    // The online check applies only to paid editions; trial (0) and free (1) skip
                    // it.
                    if (m_TypeSoft > 1)
                    {
                        if (ReadFile("Perfect.Lic", m_ComputerCode))
                        {
                           LICENSE lic = new LICENSE();
                            // The helper connection is opened only as a reachability test and
                            // closed at once; the LICENSE and KEYCODE lookups run without it.
                            if (helper.Open() == "OK")
                            {
                                helper.Close();
                                // The lookup is by product code and computer code, so a code
                                // activated on a different machine does not return "OK".
                                if (lic.Get(m_Code, m_ComputerCode) == "OK")
                                {
                                    KEYCODE key = new KEYCODE();
                                    // These three checks run one after another, so more than one
                                    // can match and MakeFree may run more than once. Each match
                                    // deletes the key file and then rewrites it as free.
                                    if (key.Get(m_Code) == "OK")
                                    {
                                        System.IO.File.Delete(System.Windows.Forms.Application.StartupPath + "\\Perfect.key");
                                        MakeFree();
                                    }
                                    if (key.Blacklist)
                                    {
                                        System.IO.File.Delete(System.Windows.Forms.Application.StartupPath + "\\Perfect.key");
                                        MakeFree();
                                    }
                                    if (!lic.Active)
                                    {
                                        System.IO.File.Delete(System.Windows.Forms.Application.StartupPath + "\\Perfect.key");
                                        MakeFree();
                                    }
                                }
                                else
                                {
                                    // A code/machine pair that is not found online is also
                                    // downgraded to free.
                                    System.IO.File.Delete(System.Windows.Forms.Application.StartupPath + "\\Perfect.key");
                                    MakeFree();
                                }

                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any error in the online check shows a warning from this background thread
                    // and deletes the key file. The next start then finds no licence file and
                    // falls back to the trial path.
                    XtraMessageBox.Show("Bản quyền phần mềm này không xác định được!" , "Thông Báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    System.IO.File.Delete(System.Windows.Forms.Application.StartupPath + "\\Perfect.key");
                }
                #endregion
            }
        }

        // Delegates
        public delegate void LicenseCheckedEventHanlder(object sender);

        // Events
        public event LicenseCheckedEventHanlder LicenseChecked;
        /// <summary>
        /// Copies the event to a local variable first, so the null check and the call see the same
        /// handler list even if a subscriber detaches in between.
        /// </summary>
        private void InvokeLicenseChecked()
        {
            CODE.LicenseCheckedEventHanlder hanlder = this.LicenseChecked;
            if (hanlder != null)
                hanlder(this);
        }
        /// <summary>
        /// The shorter CheckLicense overloads fix the trial length at 30 days and pass free on to
        /// the three-argument version.
        /// </summary>
        public bool CheckLicense(string trialfile, bool free)
        {
            return CheckLicense(30, trialfile,free);
        }
        public bool CheckLicense(bool free)
        {
            return CheckLicense(30, m_TrialFile,free);
        }
        public bool CheckLicense()
        {
            return CheckLicense(30, m_TrialFile, true);
        }
        /// <summary>
        /// Validates the product code, takes the licence number from the digit at index 10 (the
        /// type digit GenKey puts in group three), then checks the stored activation code through
        /// MakeCode.
        /// </summary>
        public bool ActiveLicense()
        {
            if (!CodeMacth()) return false;
            m_License = Convert.ToInt32(m_Code[10].ToString());
            return MakeCode();
        }
        /// <summary>
        /// Changing the name redirects all later trial reads and writes; a trial written under the
        /// old name is no longer found.
        /// </summary>
        public void SetTrialFile(string trialfile)
        {
            m_TrialFile = trialfile;
        }
        /// <summary>
        /// Read-only view of the last message set by the trial and licence checks.
        /// </summary>
        public static string Message
        {
            get
            {
                return m_message;
            }
        }
        /// <summary>
        /// Shows the message telling the user the feature is not available in the free edition,
        /// together with the contact block.
        /// </summary>
        public static void Notify()
        {
            XtraMessageBox.Show("Chức năng này không được hỗ trợ trong phiên bản miễn phí (Free Edition)" + "\n" + "Để sử dụng chức năng này vui lòng đăng ký phiên bản thu phí." + "\n\n" + "Thông Tin Liên Hệ" + "\n\n" + "Example Software Co. " + "\n\n" + "Địa chỉ: 1 Example Street, Example City" + " \n" + "Điện thoại: (000) 555 0100" + " \n" + "Fax: (000) 555 0101" + "\n" + "Email: sales@vendor.example" + "\n" + "Website: www.vendor.example", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        /// <summary>
        /// Writable so that other code can force an edition; SoftInfo and the paid-only check in
        /// Execute read it.
        /// </summary>
        public static int TypeSoft
        {
            get
            {
                return m_TypeSoft;
            }
            set
            {
                m_TypeSoft = value;
            }
        }
        /// <summary>
        /// Licence number from the last licence read or free licence made; 0 after a trial read.
        /// </summary>
        public static int TypeActive
        {
            get
            {
                return m_TypeActive;
            }
        }
        /// <summary>
        /// Maps TypeSoft to a display name by range. For example 301 and 302 fall in 300–399 and
        /// show as Professional, 501 falls in 500–599 and shows as Express, and values such as 150
        /// or 700 give "Unknown Edition".
        /// </summary>
        public static string SoftInfo
        {
            get
            {
                if (m_TypeSoft == 0)
                    return "Trial Edition";
                else if (m_TypeSoft == 1)
                {
                    return "Free Edition";
                }
                else if (m_TypeSoft >= 200 & m_TypeSoft<=299)
                {
                    return "Standard Edition";
                }
                else if (m_TypeSoft >= 300 & m_TypeSoft <= 399)
                {
                    return "Professional Edition";
                }
                else if (m_TypeSoft >= 400 & m_TypeSoft <= 499)
                {
                    return "Enterprise Edition";
                }
                else if (m_TypeSoft >= 500 & m_TypeSoft <= 599)
                {
                    return "Express Edition";
                }
                else if (m_TypeSoft >= 600 & m_TypeSoft <= 699)
                {
                    return "Extanded(Packaged) Edition";
                }
                return "Unknown Edition";
            }
        }
        /// <summary>
        /// Remaining days from the last read: the stored day count for a licence file, or the days
        /// to the limit date for a trial.
        /// </summary>
        public static int DayEnd
        {
            get
            {
                return m_DayEnd;
            }
        }
        #endregion
        #region Private Function
        /// <summary>
        /// Builds a 34-character product code of seven 4-character groups joined by '-', with fixed
        /// marker letters and check characters that CodeMacth verifies. The result has this length
        /// only when version1, version2 and type are single digits and num has at most three
        /// digits.
        /// </summary>
        public static string GenKey(int version1, int version2, string typesoft, int num,int type)
        {
            // The initial array values only size the array; all seven entries are overwritten
            // below.
            string[] rs = {"0P01", "01E1", "1R11", "FFRE", "111E","11C1","111T"};
            rs[0] = GetChar() + "P" + version1.ToString() + GetLetter();
            rs[1] = version2.ToString() + GetChar() + "E" + GetLetter();
            rs[2] = type.ToString() + "R" + GetNumber() + GetLetter();
            rs[3] = "F" + getTypeSoft(typesoft);
            rs[4] = FormatNumber(num.ToString()) + "E";
            rs[5] = GetNumber().ToString() + GetNumber() + "C" + GetLetter();
            // The first two digits of group six set a check letter. "37" gives 37 % 20 = 17, and
            // 17 + 65 = 82 is 'R'; this letter becomes the last character of group two (index 8).
            string ord = rs[5].Substring(0, 2);
            int dex = (Convert.ToInt32(ord)) % 20;
            dex = dex + 65;
            string lexcode = Convert.ToChar(dex).ToString();

            // Group two keeps its first three characters and ends with the check letter, matching
            // the test at index 8 in CodeMacth.
            rs[1] = rs[1].Remove(3);
            rs[1] = rs[1] + lexcode;

            // Group three keeps the type digit and 'R', then appends the two-digit character code
            // of group six's last letter. 'M' (77) makes "1R77", and CodeMacth compares index 28
            // with indices 12–13.
            rs[2] = rs[2].Remove(2);
            rs[2] = rs[2] + Convert.ToInt32(rs[5][3]).ToString();

            // Group seven starts with the two-digit character code of group four's last character
            // ('7' → "55", checked against index 18). Its next character is a letter from group
            // one's last letter: 'K' (75) % 15 = 0 → 'A', checked at index 32.
            dex = (Convert.ToInt32(rs[0][3])) % 15 + 65;
            rs[6] = Convert.ToInt32(rs[3][3]) + Convert.ToChar(dex).ToString() + "T";

            return string.Join("-", rs);
        }
        /// <summary>
        /// Turns an edition name prefix into the three characters that follow the 'F' in group
        /// four: a type letter plus two random digits. The "ENB" prefix gives the literal "ENB",
        /// and any unmatched name gives 'T'.
        /// </summary>
        private static string getTypeSoft(string typesoft)
        {
            if (typesoft.StartsWith("PRO"))
                return "P" + GetNumber() + GetNumber();
            if (typesoft.StartsWith("FRE"))
                return "F" + GetNumber() + GetNumber();
            if (typesoft.StartsWith("STA"))
                return "S" + GetNumber() + GetNumber();
            if (typesoft.StartsWith("ENT"))
                return "E" + GetNumber() + GetNumber();
            if (typesoft.StartsWith("ENB"))
                return "ENB";
            if (typesoft.StartsWith("EXP"))
                return "R" + GetNumber() + GetNumber();
            if (typesoft.StartsWith("EXT"))
                return "X" + GetNumber() + GetNumber();

            return "T" + GetNumber() + GetNumber();
        }
        /// <summary>
        /// Left-pads a number to three digits ("7" → "007", "42" → "042"); anything longer than
        /// three characters becomes "000".
        /// </summary>
        private static string FormatNumber(string num)
        {
            if (num.Length == 1) return "00" + num;
            if (num.Length == 2) return "0" + num;
            if (num.Length == 3) return num;
            return "000";
        }
        /// <summary>
        /// Shared static generator for the key-building helpers; NextRandom locks it because the
        /// static helpers can run on several threads.
        /// </summary>
        private static RandomNumberGenerator rnk = RandomNumberGenerator.Create();
        private byte[] number = new byte[2];
        private RandomNumberGenerator rng = RandomNumberGenerator.Create();
        /// <summary>
        /// Returns a value from 0 to max-1 by taking a random 32-bit unsigned number modulo max.
        /// For example, max 26 gives a letter offset.
        /// </summary>
        private static int NextRandom(int max)
        {
            byte[] buffer = new byte[4];
            lock (rnk)
                rnk.GetBytes(buffer);
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);
        }
        /// <summary>
        /// Returns a signed 16-bit random value, from -32768 to 32767, using this instance's own
        /// generator and buffer.
        /// </summary>
        public int Rnk()
        {
            rng.GetBytes(number);
            return BitConverter.ToInt16(number, 0);
        }
        internal static char GetChar()
        {
            if (NextRandom(2) > 1)
                return GetChar();
            return GetNumber();
        }
        /// <summary>
        /// NextRandom(9) gives 0–8, so this yields the characters '0' to '8'.
        /// </summary>
        internal static char GetNumber()
        {
            return GetChar(9, 48);
        }
        /// <summary>
        /// NextRandom(26) added to 65 gives an upper-case letter from 'A' to 'Z'.
        /// </summary>
        internal static char GetLetter()
        {
            return GetChar(26, 65);
        }
        private static char GetChar(int seed, int add)
        {
            return Convert.ToChar(NextRandom(seed) + add);
        }
        /// <summary>
        /// Recomputes the activation code from the product code and computer code and compares it
        /// with the stored m_Active; only an exact match returns true. It uses the same derivation
        /// as ActiveCode, so the two must change together.
        /// </summary>
        public bool MakeCode()
        {
            MyEncryption rns = new MyEncryption();

            // The product code is encrypted with the computer code before hashing, so the same
            // product code gives a different activation code on each machine.
            string ActiveCode = m_Code;
            ActiveCode = MyEncryption.Encrypt(ActiveCode, m_ComputerCode, true);
            ActiveCode = rns.SHA512Encrypt(ActiveCode);

            // The hash text must be at least 54 characters long, because the highest slice starts
            // at index 51.
            string Lic = ActiveCode.Substring(7, 4);
            Lic = Lic + "-P" + ActiveCode.Substring(18, 3);
            Lic = Lic + "-E" + ActiveCode.Substring(24, 3);
            Lic = Lic + "-R" + ActiveCode.Substring(30, 3);
            Lic = Lic + "-" + ActiveCode.Substring(42, 4);
            Lic = Lic + "-F" + ActiveCode.Substring(51, 3);
            Lic = Lic + "-E" + MyEncryption.InverseString(ActiveCode.Substring(18, 3));
            Lic = Lic + "-C" + MyEncryption.InverseString(ActiveCode.Substring(9, 3));
            Lic = Lic + "-T" + MyEncryption.InverseString(ActiveCode.Substring(36, 3));
            // The final group takes single characters from hash indices 53, 45, 32 and 27.
            Lic = Lic + "-" + ActiveCode.Substring(51, 3)[2] + ActiveCode.Substring(42, 4)[3] + ActiveCode.Substring(30, 3)[2] + ActiveCode.Substring(24, 4)[3];

            if (Lic.CompareTo(m_Active) == 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the activation code for the current product code and computer code, built the
        /// same way as in MakeCode. It also sets m_License from the digit at index 10, and that
        /// throws when the code is shorter than 11 characters.
        /// </summary>
        public string ActiveCode()
        {
            m_License = Convert.ToInt32(m_Code[10].ToString());

            MyEncryption rns = new MyEncryption();

            string ActiveCode = m_Code;
            ActiveCode = MyEncryption.Encrypt(ActiveCode, m_ComputerCode, true);
            ActiveCode = rns.SHA512Encrypt(ActiveCode);

            string Lic = ActiveCode.Substring(7, 4);
            Lic = Lic + "-P" + ActiveCode.Substring(18, 3);
            Lic = Lic + "-E" + ActiveCode.Substring(24, 3);
            Lic = Lic + "-R" + ActiveCode.Substring(30, 3);
            Lic = Lic + "-" + ActiveCode.Substring(42, 4);
            Lic = Lic + "-F" + ActiveCode.Substring(51, 3);
            Lic = Lic + "-E" + MyEncryption.InverseString(ActiveCode.Substring(18, 3));
            Lic = Lic + "-C" + MyEncryption.InverseString(ActiveCode.Substring(9, 3));
            Lic = Lic + "-T" + MyEncryption.InverseString(ActiveCode.Substring(36, 3));
            Lic = Lic + "-" + ActiveCode.Substring(51, 3)[2] + ActiveCode.Substring(42, 4)[3] + ActiveCode.Substring(30, 3)[2] + ActiveCode.Substring(24, 4)[3];

            return Lic;
        }
        /// <summary>
        /// Validates a product code against the layout GenKey produces; on success it also stores
        /// the code in m_Code.
        /// </summary>
        public bool CodeMacth()
        {
            return CodeMacth(m_Code);
        }
        public bool CodeMacth(string code)
        {
            // Codes containing an all-zero or all-one group sequence are accepted at once and are
            // not stored in m_Code; MakeTrial uses the all-zero form as the trial record key.
            if (code.IndexOf("0000-0000-0000-0000-0000-0000") != -1)
            {
                return true;
            }
            else if (code.IndexOf("1111-1111-1111-1111-1111-1111") != -1)
            {
                return true;
            }
            m_Code = code;
            // Every index test below assumes exactly 34 characters: seven groups of four with a
            // dash at 4, 9, 14, 19, 24 and 29.
            if (m_Code.Length != 34) return false;
            if (m_Code[4] != '-' | m_Code[9] != '-' | m_Code[14] != '-' | m_Code[19] != '-' | m_Code[24] != '-' | m_Code[29] != '-') return false;
            // These are the fixed marker letters GenKey places: P, E, R, F, E, C at indices 1, 7,
            // 11, 15, 23 and 27, and T as the last character.
            if (m_Code[1] != 'P' | m_Code[7] != 'E' | m_Code[11] != 'R' | m_Code[15] != 'F' | m_Code[23] != 'E' | m_Code[27] != 'C' | m_Code[33] != 'T') return false;
            string Typesoft = m_Code.Substring(16, 1);
            // The edition letter at index 16 must be one of the types known to getTypeSoft; this
            // list includes 'T' but not the "ENB" form.
            if (Typesoft != "F" & Typesoft != "S" & Typesoft != "P" & Typesoft != "E" & Typesoft != "T" & Typesoft != "X" & Typesoft != "R" & Typesoft != "B") return false;
            if (!char.IsNumber(m_Code[2]) | !char.IsNumber(m_Code[5])) return false;
            if (!char.IsNumber(m_Code[12]) | !char.IsNumber(m_Code[13])) return false;
            if (char.IsDigit(m_Code[28])) return false;
            if (!char.IsNumber(m_Code[30]) | !char.IsNumber(m_Code[31])) return false;
            // Compares the character code of index 18 with the number at indices 30–31. A '5'
            // (code 53) there requires "53", which is what GenKey writes into group seven.
            if (Convert.ToInt32(m_Code[18]) != Convert.ToInt32(m_Code.Substring(30, 2))) return false;
            // The letter at index 28 must have the character code spelled by indices 12–13. 'M'
            // needs "77".
            if (Convert.ToInt32(m_Code[28]) != Convert.ToInt32(m_Code.Substring(12, 2))) return false;
            if (!char.IsNumber(m_Code[10])) return false;
            if (!Information.IsNumeric(m_Code.Substring(20, 3))) return false;
            if (!Information.IsNumeric(m_Code.Substring(25, 2))) return false;
            if (char.IsNumber(m_Code[8])) return false;
            int dex = Convert.ToInt32(m_Code.Substring(25, 2));
            // Recomputes the check letter from the number at indices 25–26. "37" must be paired
            // with 'R' at index 8.
            if (Convert.ToChar(dex % 20 + 65) != m_Code[8]) return false;
            if (char.IsNumber(m_Code[3])) return false;
            if (char.IsNumber(m_Code[32])) return false;
            dex = Convert.ToInt32(m_Code[3]) % 15;
            // Index 32 must equal the letter at index 3 reduced modulo 15 and offset to 'A'. 'K'
            // (75) needs 'A', and 'Z' (90) needs 'A' as well.
            if (m_Code[32] != Convert.ToChar(dex + 65)) return false;
            return true;
        }
        public bool ActiveMacth()
        {
            return true;
        }
        /// <summary>
        /// Builds a trial from a fresh instance's Day value. Constructing that instance also clears
        /// the shared computer code before MakeTrial runs.
        /// </summary>
        public bool MakeTrial()
        {
            CODE cod = new CODE();
            return MakeTrial(cod.Day);
        }
        /// <summary>
        /// Sets the limit to ngay days from now and registers or checks the machine's trial record
        /// online when connected. It then writes the trial file and reads it back, returning true
        /// only when both steps succeed.
        /// </summary>
        private bool MakeTrial(int ngay)
        {
            m_Limit = System.DateTime.Now.AddDays(ngay);

            if (Internet.IsConnectedToInternet())
            {
                LICENSE lic = new LICENSE();
                // The trial is looked up online under the product's sign plus the all-zero code,
                // so each computer code gets one trial record per product.
                if (lic.Get(MyLib.SignSoft() + "-0000-0000-0000-0000-0000-0000", m_ComputerCode) == "OK")
                {
                    // Days since the online trial record was activated. More than 30 days ends the
                    // trial, even if the local limit date is later.
                    long m = DateAndTime.DateDiff(DateInterval.Day, lic.DateActive, System.DateTime.Now, FirstDayOfWeek.Monday, FirstWeekOfYear.System);
                    if (m>30)
                    {
                        m_message = "Phần Mềm đã hết hạn sử dụng." + "\n\n" + "Thông Tin Liên Hệ" + "\n\n" + "Example Software Co. " + "\n\n" + "Địa chỉ: 1 Example Street, Example City" + " \n" + "Điện thoại: (000) 555 0100" + " \n" + "Fax: (000) 555 0101" + "\n" + "Email: sales@vendor.example" + "\n" + "Website: www.vendor.example";
                        MakeFree();
                    }
                }
                else
                {
                    // A first-time trial is registered online, and the LicenseChecked event fires
                    // only when that insert returns "OK".
                    if (lic.Insert(MyAssembly.AssemblyTitle, MyLib.SignSoft() + "-0000-0000-0000-0000-0000-0000", m_ComputerCode, true, MyAssembly.AssemblyVersion) == "OK")
                    {
                        InvokeLicenseChecked();
                    }
                }
            }
            
            // The local trial file is still written after an expired online check, so the machine
            // then has both a free licence file and a trial file.
            if (!TrialWriteFile("Temp.key"))
            {
                return false;
            }
            else if (!TrialReadFile("Temp.key", m_ComputerCode))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes a free licence with free days and edition typesoft, then reads it back. Reading
        /// back sets the shared edition, licence and day values from the file.
        /// </summary>
        private bool MakeFree(int free,int typesoft)
        {
            m_Day = free;
            m_DayEnd = m_Day;
            m_License = 1;
            m_TypeActive = m_License;

            m_Limit = System.DateTime.Now.AddDays(free);
            
            // WriteFile recomputes m_Type from m_Code before saving. With an empty code the stored
            // type is 1 whatever typesoft is, and ReadFile then copies the stored value into
            // TypeSoft.
            m_Type = typesoft;
            m_TypeSoft = typesoft;
            if (!WriteFile("Perfect.Lic"))
            {
                return false;
            }
            else if (!ReadFile("Perfect.Lic", m_ComputerCode))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Uses -1 days, so the free licence never counts remaining days as positive.
        /// </summary>
        public bool MakeFree()
        {
            return MakeFree(-1, 1);
        }
        
        #endregion
        #region Misc Functions
        /// <summary>
        /// Regenerates the machine code, stores it in the shared field used as every file key, and
        /// returns it.
        /// </summary>
        public static string GetComputerCode()
        {
            SystemInfoHelper.SetDefault();
            m_ComputerCode = MyRegister.GenID();
            return m_ComputerCode;
        }
        #endregion
    }
    #endregion
}
