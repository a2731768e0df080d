/*
 * Builds and checks registration codes and a machine ID. MakeCode derives five short codes from a
 * key through two Encrypt passes and SHA512Encrypt. Register recomputes them and compares them
 * with the caller's array. On a full match it saves its own array with extra settings through
 * FileReadWrite.WriteFile, keyed by the same key. GenID hashes system information into a
 * dash-grouped ID.
 */
using System;
using Perfect.Utils.System2;
using Perfect.Utils.Security2;
using Perfect.Utils.App;

namespace Perfect.Service
{
    internal static class MyRegister
    {
        public static string[] MakeCode(string Key)
        {
            // Slot 0 carries Key and slots 3 to 7 get the codes; Register fills slots 8 to 15.
            string[] result = new string[16] { Key, "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
            MyEncryption m_Encryption = new MyEncryption();

            // For key "AB" the input is "AB", then InverseString("AB"), then "2".
            string CData = Key + MyEncryption.InverseString(Key);
            CData += Key.Length.ToString();
            CData = MyEncryption.Encrypt(CData, Key, true);
            CData = MyEncryption.Encrypt(CData, Key, true);
            //Mã hóa SHA512
            CData = m_Encryption.SHA512Encrypt(CData);

            // Lấy vị trí chuỗi đăng ký
            result[3] = CData.Substring(6, 5);
            // The hash string needs at least 37 characters; slots 4 and 6 start at 18 and 17, so
            // they share four characters.
            result[4] = CData.Substring(18, 5);
            result[5] = CData.Substring(24, 5);
            result[6] = CData.Substring(17, 5);
            result[7] = CData.Substring(32, 5);

            return result;
        }

        public static string Register(string FileName, string Key, string[] vData)
        {
            string[] vData1 = MakeCode(Key);
            vData1[8] = DateTime.Now.Ticks.ToString();
            vData1[9] = DateTime.Now.Ticks.ToString();
            vData1[10] = "50";
            vData1[11] = "1";
            vData1[12] = MyAssembly.AssemblyTitle;
            vData1[13] = "30";
            vData1[14] = "0";
            vData1[15] = "0";
            string Err = "Mã số đăng ký sai.";
            bool Flag = true;
            // Flag only goes false, so any mismatch in slots 3 to 7 fails and the result is the
            // error text or "OK"; vData needs at least 8 elements.
            if (vData1[3] != vData[3])
            {
                Err = "Mã số đăng ký sai.";
                Flag = false;
            }
            else
                if (vData1[4] != vData[4])
                {
                    Err = "Mã số đăng ký sai.";
                    if (Flag) Flag = false;
                }
            if (vData1[5] != vData[5])
            {
                Err = "Mã số đăng ký sai.";
                if (Flag) Flag = false;
            }
            if (vData1[6] != vData[6])
            {
                Err = "Mã số đăng ký sai.";
                if (Flag) Flag = false;
            }
            if (vData1[7] != vData[7])
            {
                Err = "Mã số đăng ký sai.";
                if (Flag) Flag = false;
            }
            if (Flag)
            {

                Err = "OK";
                FileReadWrite.WriteFile(FileName, vData1, Key);
            }
            return Err;
        }

        public static string GenID()
        {
            string SoftKey = SystemInfoHelper.GetSoftware(MyAssembly.AssemblyTitle);
            string InfoString = SystemInfoHelper.GetSystemInfo(SoftKey);
            string Result = "";
            MyEncryption Encrypt = new MyEncryption();
            InfoString = Encrypt.MD5Encrypt(InfoString);
            // Characters 8, 13, 18 and 23 are replaced by dashes: a 32-character hash gives
            // 8-4-4-4-8 groups, still 32 characters.
            Result += InfoString.Substring(0, 8);
            Result += "-" + InfoString.Substring(9, 4);
            Result += "-" + InfoString.Substring(14, 4);
            Result += "-" + InfoString.Substring(19, 4);
            Result += "-" + InfoString.Substring(24);

            return Result;
        }
    }
}
