/*
 * Checks key generation, key validation, activation codes, machine codes and edition names on
 * CODE. CODE keeps its state in statics such as ComputerCode and TypeSoft, which tests here
 * overwrite, so the assembly attribute below turns off parallel runs for every test class.
 */
using System.Text.RegularExpressions;
using Perfect.ERP;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    public class CodeTests
    {
        [Fact]
        public void GenKey_MakesAKeyThatCodeMacthAccepts()
        {
            string key = CODE.GenKey(2, 5, "PRO", 7, 1);

            Assert.Equal(34, key.Length);
            Assert.True(new CODE().CodeMacth(key));
        }

        [Fact]
        public void CodeMacth_RejectsBrokenKeysAndAcceptsTheTrialCode()
        {
            CODE code = new CODE();
            string key = CODE.GenKey(2, 5, "STA", 12, 3);
            // Any letter different from the one at index 32; the broken key built from it keeps
            // the length of 34.
            char wrongCheck = key[32] == 'A' ? 'B' : 'A';

            Assert.False(code.CodeMacth(key.Substring(0, 32) + wrongCheck + "T"));
            Assert.False(code.CodeMacth(key.Substring(0, 8) + (key[8] == 'A' ? 'B' : 'A') + key.Substring(9)));
            Assert.False(code.CodeMacth(key + "T"));
            Assert.True(code.CodeMacth("0000-0000-0000-0000-0000-0000-0000"));
        }

        [Fact]
        public void ActiveCode_IsBoundToKeyAndMachine()
        {
            CODE code = new CODE();
            code.Code = CODE.GenKey(1, 1, "ENT", 1, 2);
            CODE.GetComputerCode();
            string active = code.ActiveCode();

            Assert.Matches(@"^\w{4}-P\w{3}-E\w{3}-R\w{3}-\w{4}-F\w{3}-E\w{3}-C\w{3}-T\w{3}-\w{4}$", active);
            // A second call gives the same text, so the code depends only on the key and the
            // machine, and setting ComputerCode by hand must then change it. ComputerCode stays
            // changed after this test.
            Assert.Equal(active, code.ActiveCode());
            // License takes the value of the last GenKey argument, 2.
            Assert.Equal(2, code.License);
            CODE.ComputerCode = "00000000-0000-0000-0000-000000000000";
            Assert.NotEqual(active, code.ActiveCode());
        }

        [Fact]
        public void ActiveLicense_RefusesMalformedKeyAndCodeOfAnotherMachine()
        {
            CODE code = new CODE();
            code.Code = "1P2A-3";
            Assert.False(code.ActiveLicense());

            code.Code = CODE.GenKey(1, 1, "PRO", 1, 1);
            CODE.ComputerCode = "00000000-0000-0000-0000-000000000000";
            code.Active = code.ActiveCode();
            // Restores the real machine code, so the code made for the all-zero machine no longer
            // matches.
            CODE.GetComputerCode();
            Assert.False(code.ActiveLicense());
        }

        [Fact]
        public void GetComputerCode_IsStableOnOneMachine()
        {
            string first = CODE.GetComputerCode();

            Assert.Matches(new Regex("^[0-9A-F]{8}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{8}$"), first);
            Assert.Equal(first, CODE.GetComputerCode());
        }

        [Fact]
        public void SoftInfo_NamesEachEditionRange()
        {
            // Sample values from each edition range, plus 150 and 700, which fall in none.
            int[] types = { 0, 1, 250, 301, 400, 501, 650, 150, 700 };
            string[] names = { "Trial Edition", "Free Edition", "Standard Edition", "Professional Edition", "Enterprise Edition",
                "Express Edition", "Extanded(Packaged) Edition", "Unknown Edition", "Unknown Edition" };
            for (int i = 0; i < types.Length; i++)
            {
                CODE.TypeSoft = types[i];
                Assert.Equal(names[i], CODE.SoftInfo);
            }
        }

        [Fact]
        public void Execute_LeavesTheEditionWhenTheDatabaseRefuses()
        {
            CODE.TypeSoft = 300;

            // SqlHelper.Check always gives false, so Execute gets no database answer and must
            // leave TypeSoft as it is.
            new CODE().Execute();

            Assert.Equal("Professional Edition", CODE.SoftInfo);
        }
    }
}
