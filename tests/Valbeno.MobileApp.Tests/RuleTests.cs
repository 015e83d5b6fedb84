/*
 * Checks user-state expiry, settings side effects and percent and total texts of report models.
 * Parallel runs are off for the assembly because tests share static state and a process-wide
 * environment variable.
 */
using System;
using System.IO;
using Valbeno.MobileApp.Helpers;
using Valbeno.MobileApp.Lib;
using Valbeno.MobileApp.Views;
using Valbeno.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valbeno.MobileApp.Tests
{
    public class RuleTests
    {
        public RuleTests()
        {
            // xUnit builds a new instance per test, so each test points settings at its own fresh
            // temp file.
            Environment.SetEnvironmentVariable("VALBENO_SETTINGS", Path.Combine(Path.GetTempPath(), $"valbeno-{Guid.NewGuid()}.json"));
        }

        [Fact]
        public void LockFallsBackToLoggedOutOnlyAfterItsTime()
        {
            StateProvider.UserState = UserStates.Locked;
            Assert.Equal(UserStates.Locked, StateProvider.UserState);

            // One second past expiry is enough for the next read to yield LoggedOut.
            Settings.LockedUntil = DateTime.Now.ToUniversalTime().AddSeconds(-1);
            Assert.Equal(UserStates.LoggedOut, StateProvider.UserState);
        }

        [Theory]
        [InlineData(UserStates.SmsCodeSent)]
        [InlineData(UserStates.SmsCodeResent)]
        public void SmsCodeWindowFallsBackToLoggedOutOnlyAfterItsTime(UserStates state)
        {
            Settings.AccessToken = "token";
            StateProvider.UserState = state;
            Assert.Equal(state, StateProvider.UserState);

            Settings.SMSCodeAvailableUntil = DateTime.Now.ToUniversalTime().AddSeconds(-1);
            Assert.Equal(UserStates.LoggedOut, StateProvider.UserState);
            Assert.Equal("", Settings.AccessToken);
        }

        [Fact]
        public void GroupSharesRoundHalfToEven()
        {
            // 250/1000 gives 25; 12.5 rounds to 12 and 13.5 to 14, half to even; 25/80, 31.25,
            // gives 31.
            Assert.Equal(25, new PersonelOdenmezGroup("Ayşe", 250, 1000).YuzdePay);
            Assert.Equal("Ayşe (%12)", new PersonelOdenmezGroup("Ayşe", 12.5m, 100).Baslik);
            Assert.Equal("ÇORBA (%31)", new UrunTipiOdenmezGroup("ÇORBA", 3, 25, 80).Baslik);
            Assert.Equal(14, new UrunTipiOdenmezGroup("TATLI", 1, 13.5m, 100).YuzdePay);
        }

        [Fact]
        public void IZIModelComputesItsTotalAndReturnWasteComplimentaryTexts()
        {
            // TOPLAM_ADET reads back 3, the sum 2+0+1, not the 99 set; 10.005 shows as 10.01.
            var model = new SubeIZIModel { IADE_ADET = 2, ZAYI_ADET = 0, IKRAM_ADET = 1, TOPLAM_ADET = 99, IADE_TUTAR = 10.005m, ZAYI_TUTAR = 0, IKRAM_TUTAR = 2.5m };

            Assert.Equal(3, model.TOPLAM_ADET);
            Assert.Equal("(2/0/1)", model.ADET_DETAY);
            // Swapping commas makes the check hold under decimal-comma cultures.
            Assert.Equal("(10.01/0/2.5)", model.TUTAR_DETAY.Replace(',', '.'));
        }
    }
}
