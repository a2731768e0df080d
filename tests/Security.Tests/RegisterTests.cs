/*
 * Checks registration codes and the key-bound data file. Each test works in its own temporary
 * folder, which the constructor makes and Dispose deletes with everything in it.
 */
using System;
using System.IO;
using Perfect.Service;
using Xunit;

namespace Security.Tests
{
    public class RegisterTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "security-register-" + Guid.NewGuid().ToString("N"));

        public RegisterTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void MakeCode_GivesTheSameRegistrationSlotsForOneKey()
        {
            // Slot 0 holds the key itself, and slots 3 to 7 hold five characters each. The whole
            // array must be the same for one key, and slot 3 must change when one digit of the key
            // does.
            string[] code = MyRegister.MakeCode("ABCDE-12345");

            Assert.Equal(16, code.Length);
            Assert.Equal("ABCDE-12345", code[0]);
            for (int i = 3; i <= 7; i++)
                Assert.Equal(5, code[i].Length);
            Assert.Equal(code, MyRegister.MakeCode("ABCDE-12345"));
            Assert.NotEqual(code[3], MyRegister.MakeCode("ABCDE-12346")[3]);
        }

        [Fact]
        public void Register_RefusesAWrongCodeAndWritesNothing()
        {
            string file = Path.Combine(m_Folder, "register.dat");
            string[] data = MyRegister.MakeCode("ABCDE-12345");
            // Spoils one of the five-character slots, so Register must refuse and create no file.
            data[7] = "XXXXX";

            Assert.Equal("Mã số đăng ký sai.", MyRegister.Register(file, "ABCDE-12345", data));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void WriteFile_IsReadBackOnlyUnderItsKey()
        {
            string file = Path.Combine(m_Folder, "data.dat");
            string[] data = MyRegister.MakeCode("KEY-1");
            // Slots 8 to 15 get distinct text, so the comparison after reading shows that every
            // slot came back.
            for (int i = 8; i < 16; i++)
                data[i] = "giá trị " + i;

            FileReadWrite.WriteFile(file, data, "khóa");

            Assert.Equal("OK", FileReadWrite.ReadFile(file, "khóa"));
            Assert.Equal(data, FileReadWrite.Data);
            // Reading under another key throws; a missing file gives an empty string instead.
            Assert.ThrowsAny<Exception>(() => FileReadWrite.ReadFile(file, "khóa khác"));
            Assert.Equal(string.Empty, FileReadWrite.ReadFile(Path.Combine(m_Folder, "missing.dat"), "khóa"));
        }

        [Fact]
        public void ExportFile_WritesTheDataTenTimesInPlain()
        {
            string file = Path.Combine(m_Folder, "export.dat");

            FileReadWrite.ExportFile(file, new[] { "một", "hai" });

            // The export is read back with BinaryReader.ReadString, so each string must be stored
            // length-prefixed: ten rounds of both strings, with no bytes after them.
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
            {
                for (int i = 0; i < 10; i++)
                {
                    Assert.Equal("một", reader.ReadString());
                    Assert.Equal("hai", reader.ReadString());
                }
                Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
            }
        }
    }
}
