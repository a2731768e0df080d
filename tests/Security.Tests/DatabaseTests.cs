/*
 * Checks that the licence record classes and the internet check behave sensibly when no licence
 * database answers. Get returns an empty string, and Insert and Update return something other than
 * OK. Fields set beforehand are left as they were.
 */
using System;
using Perfect.ERP;
using Perfect.Service;
using Perfect.Service.Class;
using Xunit;

namespace Security.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void Records_KeepTheirFieldsWhenTheDatabaseRefuses()
        {
            LICENSE lic = new LICENSE(7, 3, "KEY", "MACHINE", false, "1.0", new DateTime(2020, 1, 2), 4);
            Assert.Equal("", lic.Get("KEY", "MACHINE"));
            Assert.Equal(7, lic.Id_License);
            Assert.False(lic.Active);
            Assert.Equal(new DateTime(2020, 1, 2), lic.DateActive);
            Assert.NotEqual("OK", lic.Insert("Soft", "KEY", "MACHINE", true, "1.0"));
            Assert.NotEqual("OK", lic.Update("KEY", "MACHINE"));

            KEYCODE key = new KEYCODE();
            Assert.Equal("", key.Get("KEY"));
            // With no record read, a key counts as blacklisted and its KeyCode stays empty.
            Assert.True(key.Blacklist);
            Assert.Equal("", key.KeyCode);

            CUSTOMER customer = new CUSTOMER();
            customer.NameCompany = "Công ty";
            Assert.Equal("", customer.Get(1));
            Assert.Equal("Công ty", customer.NameCompany);
        }

        [Fact]
        public void IsConnectedToInternet_AnswersThroughWininet()
        {
            bool expected = false;
            // Counts the machine as online when any interface other than loopback is in a state
            // other than Down.
            foreach (System.Net.NetworkInformation.NetworkInterface nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                if (nic.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback
                    && nic.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Down)
                    expected = true;

            Assert.Equal(expected, Internet.IsConnectedToInternet());
        }
    }
}
