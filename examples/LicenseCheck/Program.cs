using System;
using Perfect.ERP;

namespace LicenseCheck
{
    // Kiểm tra bản quyền khi khởi động, như chương trình của hãng làm.
    class Program
    {
        static void Main()
        {
            CODE code = new CODE();
            bool licensed = code.CheckLicense();
            Console.WriteLine("CheckLicense: " + licensed);
            Console.WriteLine("SoftInfo: " + CODE.SoftInfo);
            Console.WriteLine("DayEnd: " + CODE.DayEnd);
            Console.WriteLine("ComputerCode: " + CODE.ComputerCode);
            Console.WriteLine("Message: " + CODE.Message);
        }
    }
}
