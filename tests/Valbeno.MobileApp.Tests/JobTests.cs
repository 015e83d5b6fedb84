/*
 * End-to-end tests that start the real app through Phone against the in-process web service and
 * drive it with text commands ("type", "tap", "select", "pick", "date", "refresh"). Each test
 * asserts on the rendered screen text, on the shared Server.Log (SMS list and request list), and
 * on the static StateProvider and Settings. Server.Log, Settings, StateProvider and the
 * environment variables are process-wide. Tests therefore read SMS counts as deltas and read the
 * newest log entry right after the action that made it. Every new Phone restores the service URL
 * that an earlier LoseService cut off.
 */
using System;
using System.Linq;
using Valbeno.MobileApp.Helpers;
using Valbeno.MobileApp.Lib;
using Xunit;
using static Valbeno.MobileApp.Tests.Phone;

namespace Valbeno.MobileApp.Tests
{
    /// <summary>
    /// One test a job (../shared/JOBS.md), then the error paths they rest on. Kadıköy (demo account's first
    /// branch) has today 1,235 paid by Nakit 615, Kredi Kartı 188, Yemek Kartı 432 and 200 ödenmez;
    /// yesterday 2,305 paid. Beşiktaş has 1,980 today and nothing ödenmez; Üsküdar is offline.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// A non-demo account: it gets a real SMS code, which LogIn reads back from Server.Log
        /// instead of using 0000.
        /// </summary>
        const string Ahmet = "ahmet", AhmetPassword = "Sefim123";

        [Fact]
        public void StartShowsLoginWithVersionAndASavedLoginGoesToTheMainScreen()
        {
            var phone = new Phone();
            Assert.Contains("lblVersionNumber: v1.0.0", phone.Screen);
            Assert.Contains("(btnGiris: GİRİŞ)", phone.Screen);

            phone.LogIn();
            // The second Phone reuses the first one's settings file and talks to a freshly started
            // server instance. Reaching the branch list without typing anything therefore shows
            // that the saved login survives a restart of both the app and the service.
            var again = new Phone(phone.SettingsFile, Server.Start());
            Assert.Contains("== ŞUBELER ==", again.Screen);
            Assert.Contains(Tl(1235), again.Screen);
            Assert.DoesNotContain("btnGiris", again.Screen);
        }

        [Fact]
        public void LogInGetsATokenAndAnSmsCode()
        {
            // Server.Log is shared by every test, so the count is taken first and the assert
            // checks for exactly one new SMS.
            var sent = Server.Log.SmsList.Count;
            var screen = new Phone().EnterPassword(Ahmet, AhmetPassword);

            Assert.Contains("lblHata: Kalan hak: 3", screen);
            Assert.Contains("(btnDogrula: DOĞRULA)", screen);
            Assert.DoesNotContain("btnGiris", screen);
            Assert.Equal(sent + 1, Server.Log.SmsList.Count);
            Assert.Equal("+90 555 111 22 33", Server.Log.SmsList.Last().Telefon);
            Assert.Matches("^[0-9]{4}$", Server.Log.SmsList.Last().Mesaj);
        }

        [Fact]
        public void DemoAccountGetsCode0000WithoutAnSms()
        {
            var sent = Server.Log.SmsList.Count;
            var phone = new Phone();
            // The demo login still shows the remaining-tries label, but the SMS count stays
            // unchanged, and the fixed code 0000 is accepted.
            Assert.Contains("Kalan hak: 3", phone.EnterPassword(Demo, "demo"));
            Assert.Equal(sent, Server.Log.SmsList.Count);
            Assert.Contains("== ŞUBELER ==", phone.Do("type SmsCode 0000", "tap btnDogrula"));
        }

        [Fact]
        public void LogInRefusesAnEmptyFieldAndAWrongPassword()
        {
            var phone = new Phone();
            // Only Email is typed, so Password is empty when btnGiris is tapped.
            Assert.Contains("lblHata: Kullanıcı adı ve/veya şifre boş geçilemez!", phone.Do($"type Email {Ahmet}", "tap btnGiris"));
            Assert.Contains("lblHata: Hatalı Kullanıcı Adı/Şifre!", phone.EnterPassword(Ahmet, "yanlis"));
            Assert.Contains("(btnGiris: GİRİŞ)", phone.Screen);
            // A sign-in answer with an empty body
            Assert.Contains("lblHata: Giriş Başarısız!", new Phone(serverUrl: Server.Url + "/yok").EnterPassword(Ahmet, AhmetPassword));
        }

        [Fact]
        public void RightSmsCodeOpensTheMainScreen()
        {
            var phone = new Phone();
            phone.EnterPassword(Ahmet, AhmetPassword);
            // LastSmsCode is the message of the newest SMS in the shared log, which is the one
            // just sent for this login.
            var screen = phone.Do($"type SmsCode {phone.LastSmsCode}", "tap btnDogrula");

            Assert.Contains("[0] FİRMALAR", screen);
            Assert.Contains("[1] ŞUBELER", screen);
            Assert.Contains("[2] ÇIKIŞ", screen);
            Assert.Contains("== ŞUBELER ==", screen);
            // UserState is read straight from the static StateProvider, not from the screen.
            Assert.Equal(UserStates.LoggedIn, StateProvider.UserState);
        }

        [Fact]
        public void EmptyAndWrongSmsCodesCountDownThenLockAndWarnBySms()
        {
            var phone = new Phone();
            phone.EnterPassword(Ahmet, AhmetPassword);
            // An empty code only shows a prompt and does not use up a try. The three wrong codes
            // that follow count 3 → 2 → 1 → locked.
            Assert.Contains("Lütfen gönderilen SMS kodunu giriniz!", phone.Do("tap btnDogrula"));
            Assert.Contains("Kalan hak: 2", phone.Do("type SmsCode 99999", "tap btnDogrula"));
            Assert.Contains("Kalan hak: 1", phone.Do("type SmsCode 99999", "tap btnDogrula"));

            var screen = phone.Do("type SmsCode 99999", "tap btnDogrula");
            Assert.Contains("e kadar hesap girişe kapatılmıştır!", screen);
            Assert.DoesNotContain("btnDogrula", screen);
            Assert.Equal(UserStates.Locked, StateProvider.UserState);
            // The lock is expected to end between four and five minutes from now, which leaves
            // slack for the time since the third wrong code.
            Assert.InRange(Settings.LockedUntil, DateTime.UtcNow.AddMinutes(4), DateTime.UtcNow.AddMinutes(5));
            Assert.Contains("yetkisiz giriş denemesi", Server.Log.SmsList.Last().Mesaj);
        }

        [Fact]
        public void ResendSendsANewCodeAndHidesItsButton()
        {
            var phone = new Phone();
            phone.EnterPassword(Ahmet, AhmetPassword);
            var sent = Server.Log.SmsList.Count;
            // Resending adds one SMS, hides BtnTekrarGonder and moves the state to SmsCodeResent.
            // The new code (the newest SMS) is then accepted.
            var screen = phone.Do("tap BtnTekrarGonder");

            Assert.Equal(sent + 1, Server.Log.SmsList.Count);
            Assert.DoesNotContain("BtnTekrarGonder", screen);
            Assert.Equal(UserStates.SmsCodeResent, StateProvider.UserState);
            Assert.Contains("== ŞUBELER ==", phone.Do($"type SmsCode {phone.LastSmsCode}", "tap btnDogrula"));
        }

        [Fact]
        public void FirmsListsTheUsersFirmsAndChoosingOneReopensTheMainScreenOnIt()
        {
            var phone = new Phone();
            phone.LogIn(Ahmet, AhmetPassword);
            // Menu row 0 is FİRMALAR, as the main screen lists it.
            var screen = phone.Do("select MenuItemsListView 0");
            Assert.Contains("[0] Lezzet Dünyası | Şube Sayısı: 3", screen);
            Assert.Contains("[1] Deniz Mutfağı | Şube Sayısı: 1", screen);

            screen = phone.Do("select lstFirmalar 1");
            // Picking list row 1 stores that firm's id, 2, in Settings and reopens the main screen
            // on it. Its single branch totals 1,510.
            Assert.Equal(2, Settings.FirmaId);
            Assert.Contains($"FirmaAdi: {"Deniz Mutfağı".ToUpper()}", screen);
            Assert.Contains($"1 Şube - {Tl(1510)}", screen);

            // After a refresh, the chosen firm's row carries an extra trailing field after its
            // branch count.
            Assert.Contains("[1] Deniz Mutfağı | Şube Sayısı: 1 | \uf00c", phone.Do("select MenuItemsListView 0", "refresh lstFirmalar"));
            LoseService();
            // With the service lost, a refreshed firm list shows only its heading, with no rows
            // and no alert.
            screen = phone.Do("select MenuItemsListView 0", "refresh lstFirmalar");
            Assert.Contains("== FİRMALAR ==", screen);
            Assert.DoesNotContain("Lezzet Dünyası", screen);
        }

        [Fact]
        public void BranchesShowTheFirmsRevenueAndAnOfflineBranchAlerts()
        {
            var phone = new Phone();
            var screen = phone.LogIn();
            Assert.Contains($"FirmaAdi: {"Lezzet Dünyası".ToUpper()}", screen);
            // The firm total is 3,215 = Kadıköy 1,235 + Beşiktaş 1,980, so offline Üsküdar adds
            // nothing.
            Assert.Contains($"HasilatBilgi: 3 Şube - {Tl(3215)}", screen);
            // The regex allows any clock time after today's date on the branch row.
            Assert.Matches($@"\[0\] Kadıköy \| {DateTime.Today:dd.MM.yyyy} [0-9:]+ \| {Tl(1235)}", screen);
            Assert.Contains($"[1] Beşiktaş | {DateTime.Today:dd.MM.yyyy}", phone.Do("tap YENİLE"));
            var token = Settings.AccessToken;
            // Marking the token as expired now makes the next refresh fetch a new token, so the
            // stored token must change.
            Settings.AccessTokenExpired = DateTime.UtcNow;
            phone.Do("tap YENİLE");
            Assert.NotEqual(token, Settings.AccessToken);

            // Row 2 is offline Üsküdar. Selecting it raises an alert and leaves the branch list on
            // screen.
            screen = phone.Do("select lstSubeler 2");
            Assert.Contains("ALERT ŞUBE KAPALI: Şube kapalı olduğundan gerçek zamanlı rapor sorgulaması yapılamaz! [Tamam]", screen);
            Assert.Contains("== ŞUBELER ==", screen);

            LoseService();
            // Once the service is lost, both reopening the branch list from the menu and tapping
            // YENİLE end in an error alert.
            Assert.Contains("ALERT HATA: ", phone.Do("select MenuItemsListView 1"));
            Assert.Contains("ALERT HATA: ", phone.Do("tap YENİLE"));
        }

        [Fact]
        public void BranchDetailListsTheAllowedReportsOpensTheFirstAndGoesBack()
        {
            var phone = new Phone();
            phone.LogIn();
            var screen = phone.Do("select lstSubeler 0");
            // In branch detail, row 0 goes back to the branch list and rows 1 to 7 are reports.
            // OpenReport uses the same row numbers.
            Assert.Contains("[0] << ŞUBELER", screen);
            Assert.Contains("[7] İade/Zayi/İkram", screen);
            Assert.Contains($"== {"Kadıköy".ToUpper()} ==", screen);
            Assert.Contains($"lblRaporBaslik: {"Hasılat".ToUpper()}", screen);

            Assert.Contains("[2] Üsküdar", phone.Do("select MenuItemsListView 0"));
            LoseService();
            // When the report list cannot be fetched, the branch detail falls back to the branch
            // home (lblHasilat) with no report rows, as for a user with no reports.
            screen = phone.Do("select lstSubeler 0");
            Assert.Contains("lblHasilat: MİKTAR", screen);
            Assert.DoesNotContain("[1] Hasılat", screen);
        }

        [Fact]
        public void BranchDetailWithNoReportsShowsTheBranchHome()
        {
            var phone = new Phone();
            // This account's branch has no allowed reports, so only the back row and the branch
            // total of 1,510 are shown.
            phone.LogIn("mehmet", "Mutfak456");
            var screen = phone.Do("select lstSubeler 0");
            Assert.Contains($"lblHasilat: MİKTAR : {1510:n} ₺", screen);
            Assert.Contains("[0] << ŞUBELER", screen);
            Assert.DoesNotContain("[1]", screen);
        }

        [Fact]
        public void HasilatTotalsByPaymentTypeAndTogglesToOdenmez()
        {
            var phone = new Phone();
            var screen = phone.OpenReport(1);
            Assert.Contains($"Nakit | {Tl(615)}", screen);
            // The Hasılat total 1,235 = Nakit 615 + Kredi Kartı 188 + Yemek Kartı 432. The button
            // for the view already shown is disabled.
            Assert.Contains($"lblToplam: {Tl(1235)}", screen);
            Assert.Contains("(btnHasilat: HASILAT, disabled)", screen);

            screen = phone.Do("tap btnOdenmez");
            Assert.Contains("lblHeader: ÖDENMEZ", screen);
            // The ödenmez view totals only the 200 that was not paid. Tapping btnHasilat returns
            // to the paid total.
            Assert.Contains($"lblToplam: {Tl(200)}", screen);
            Assert.Contains($"lblToplam: {Tl(1235)}", phone.Do("tap btnHasilat"));
        }

        [Fact]
        public void HasilatWithNoOdenmezRowsHasNoToggle()
        {
            var phone = new Phone();
            phone.LogIn();
            var screen = phone.Do("select lstSubeler 1");
            Assert.Contains($"lblToplam: {Tl(1980)}", screen);
            // Beşiktaş has no ödenmez rows, so btnOdenmez is not rendered at all.
            Assert.DoesNotContain("btnOdenmez", screen);
        }

        [Fact]
        public void ReportOfADayWithNoSalesIsEmpty()
        {
            var phone = new Phone();
            phone.OpenReport(1);
            var day = DateTime.Today.AddDays(-5).ToString("yyyy-MM-dd");
            // Five days ago has no sales, so the total is 0 and no payment rows are listed.
            var screen = phone.Do($"date dtStart {day}", $"date dtEnd {day}", "tap btnSorgula");
            Assert.Contains($"lblToplam: {Tl(0)}", screen);
            Assert.DoesNotContain("[0] Nakit", screen);
        }

        [Fact]
        public void PersonelHasilatGroupsByStaffWithSharesFiltersAndToggles()
        {
            var phone = new Phone();
            var screen = phone.OpenReport(2);
            // Shares are rounded percentages of 1,235: 1,125 / 1,235 ≈ 91.1% → %91 and 110 / 1,235
            // ≈ 8.9% → %9. The two add up to the total.
            Assert.Contains($"== Ayşe Demir (%91) | {Tl(1125)} ==", screen);
            Assert.Contains($"== Cem Yıldız (%9) | {Tl(110)} ==", screen);
            Assert.Contains($"lblMiktarToplam: {Tl(1235)}", screen);

            // Picker row 1 filters the list down to the second staff member's group.
            screen = phone.Do("tap btnFilter", "pick picker 1");
            Assert.Contains("Cem Yıldız (%9)", screen);
            Assert.DoesNotContain("Ayşe Demir (%91)", screen);

            screen = phone.Do("tap btnOdenmez");
            // All 200 ödenmez falls to one person, so that person's share is %100.
            Assert.Contains($"== Burak Şahin (%100) | {Tl(200)} ==", screen);
            Assert.Contains("(ÖDENMEZ)", screen);
            // Yesterday has no ödenmez rows.
            screen = phone.Do("tap btnDun");
            Assert.Contains($"lblMiktarToplam: {Tl(2305)}", screen);
            Assert.DoesNotContain("ÖDENMEZ", screen);
        }

        [Fact]
        public void SaatlikHasilatKeepsARunningSubtotal()
        {
            var screen = new Phone().OpenReport(3);
            // Hour-range rows contain ":00-". Each row carries a running subtotal, so the last one
            // equals the day total of 1,235.
            var rows = screen.Split('\n').Where(x => x.Contains(":00-")).ToList();
            Assert.True(rows.Count > 1);
            Assert.EndsWith($"{Tl(1235)}", rows.Last().Trim());
            Assert.Contains($"lblToplam: {Tl(1235)}", screen);
        }

        [Fact]
        public void PerformansShowsCountsRevenueAndRatios()
        {
            var phone = new Phone();
            var screen = phone.OpenReport(4);
            Assert.Contains($"| 6 | {18:n} | {Tl(1235)}", screen);
            // The ratios come from the counts above: 1,235 / 6 = 205.83, 1,235 / 18 = 68.61 and 18
            // / 6 = 3.
            Assert.Contains($"| {Tl(205.83m)} | {Tl(68.61m)} | {3:n}", screen);

            LoseService();
            // A failed reload shows an error alert but keeps the PERFORMANS report on screen.
            screen = phone.Do("select MenuItemsListView 4");
            Assert.Contains("ALERT HATA: ", screen);
            Assert.Contains("lblRaporBaslik: PERFORMANS", screen);
        }

        [Fact]
        public void SalonGroupsOpenChecksAndOpensACheck()
        {
            var phone = new Phone();
            var screen = phone.OpenReport(5);
            Assert.Contains($"(btnMasa: MASA ({Tl(850)}))", screen);
            // The two buttons show the open totals: tables 850 and quick sales 55.
            Assert.Contains($"(btnHizliSatis: HIZLI SATIŞ ({Tl(55)}))", screen);
            Assert.Contains($"[0] Masa 1 | {DateTime.Today:dd.MM.yyyy}", screen);

            screen = phone.Do("tap btnHizliSatis");
            Assert.Contains("lblBaslik: HIZLI SATIŞ", screen);
            screen = phone.Do("tap lstData 0");
            Assert.Contains("== Hızlı 7 ==", screen);
            Assert.Contains($"Ezogelin Çorbası | 1 | {Tl(55)}", screen);
            Assert.Contains($"lblToplamFiyat: {Tl(55)}", screen);
            // Opening a check sends a request whose parameters are that check's key.
            Assert.Equal("K007", Server.Log.Requests.Last().Parameters);

            Assert.Contains("lblRaporBaslik: SALON", phone.Do("tap KAPAT"));
        }

        [Fact]
        public void UrunAdetMiktarGroupsByTypeWithSharesFiltersAndToggles()
        {
            var phone = new Phone();
            var screen = phone.OpenReport(6);
            Assert.Contains($"== {"İçecek".ToUpper()} (%15) | 9 | {Tl(185)} ==", screen);
            Assert.Contains($"lblMiktarToplam: {Tl(1235)}", screen);

            screen = phone.Do("tap btnFilter", "pick picker 1");
            Assert.Contains("[0] Çay", screen);
            Assert.DoesNotContain("Adana Kebap", screen);

            screen = phone.Do("tap btnOdenmez");
            Assert.Contains($"lblMiktarToplam: {Tl(200)}", screen);
            Assert.Contains("(ÖDENMEZ)", screen);
            // Yesterday has no ödenmez rows.
            screen = phone.Do("tap btnDun");
            Assert.Contains($"lblMiktarToplam: {Tl(2305)}", screen);
            Assert.DoesNotContain("ÖDENMEZ", screen);
        }

        [Fact]
        public void IZISummarisesReturnsWasteAndComplimentaryAndOpensACheck()
        {
            var phone = new Phone();
            var screen = phone.OpenReport(7);
            Assert.Contains($"[0] İADE | 3 | {Tl(330)}", screen);
            // Row 1 is not checked. Returns come to 3 items for 330 and complimentary items to 3
            // for 660.
            Assert.Contains($"[2] İKRAM | 3 | {Tl(660)}", screen);

            screen = phone.Do("tap btnAyrinti");
            // A detail row shows the opening and closing times and the item count followed by a
            // breakdown in parentheses.
            Assert.Contains($"[0] Masa 2 | {DateTime.Today:dd.MM.yyyy} 11:25 | {DateTime.Today:dd.MM.yyyy} 12:23 | 3 (3/0/0)", screen);

            screen = phone.Do("tap lstAyrinti 0");
            Assert.Contains("(toolbar: KAPAT)", screen);
            Assert.Contains("Baklava | 3 | ", screen);
            Assert.Contains("Ayşe Demir | ", screen);
            Assert.Contains("Müşteri beğenmedi | İADE", screen);
            // The check detail is fetched as mobile report 10. Tapping KAPAT returns to the detail
            // list.
            Assert.Equal(10, Server.Log.Requests.Last().MobileReportId);
            Assert.Contains("lstAyrinti:", phone.Do("tap KAPAT"));
        }

        [Fact]
        public void DateRangeIsKeptInSettingsAndQueried()
        {
            var phone = new Phone();
            phone.OpenReport(1);
            var yesterday = DateTime.Today.AddDays(-1);
            var screen = phone.Do($"date dtStart {yesterday:yyyy-MM-dd}", $"date dtEnd {yesterday:yyyy-MM-dd}", "tap btnSorgula");
            // The chosen dates are written to Settings, so they outlast the page.
            Assert.Equal(yesterday, Settings.FilterStart.Date);
            Assert.Equal(yesterday, Settings.FilterEnd.Date);
            Assert.Contains($"lblToplam: {Tl(2305)}", screen);
            // A day range is sent as start 00:00:00 and end 23:59:59 joined by "|".
            Assert.Equal($"{yesterday:yyyy-MM-dd} 00:00:00|{yesterday:yyyy-MM-dd} 23:59:59", Server.Log.Requests.Last().Parameters);

            phone.Do($"date dtStart {yesterday.AddDays(-1):yyyy-MM-dd}", "tap btnSorgula");
            // btnBugun resets both ends to today even after only the start date was changed.
            Assert.Contains($"lblToplam: {Tl(1235)}", phone.Do("tap btnBugun"));
            Assert.Equal($"{DateTime.Today:yyyy-MM-dd} 00:00:00|{DateTime.Today:yyyy-MM-dd} 23:59:59", Server.Log.Requests.Last().Parameters);
            phone.Do($"date dtEnd {DateTime.Today.AddDays(1):yyyy-MM-dd}");
            // With the end date set to tomorrow, btnDun still sets both ends to yesterday and
            // queries 2,305.
            screen = phone.Do("tap btnDun");
            Assert.Contains($"dtStart <{yesterday:dd.MM.yyyy}>", screen);
            Assert.Contains($"lblToplam: {Tl(2305)}", screen);
            Assert.Equal($"{yesterday:yyyy-MM-dd} 00:00:00|{yesterday:yyyy-MM-dd} 23:59:59", Server.Log.Requests.Last().Parameters);
        }

        /// <summary>
        /// Only these report rows are checked for switching branches; rows 4 and 5 are left out.
        /// </summary>
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(6)]
        [InlineData(7)]
        public void ReportSwitchesToAnotherOnlineBranch(int menuRow)
        {
            var phone = new Phone();
            phone.OpenReport(menuRow);
            var screen = phone.Do("tap ŞUBELER");
            // Offline Üsküdar is left out of the picker. Carriage returns are removed so the
            // multi-line match also holds with CRLF line endings.
            Assert.Contains("ŞUBELER:\n  [0] Kadıköy\n  [1] Beşiktaş\n== Menu", screen.Replace("\r", ""));

            screen = phone.Do("pick SubePicker 1");
            Assert.Contains($"== {"Beşiktaş".ToUpper()} ==", screen);
            // Picking row 1 queries Beşiktaş, branch id 12.
            Assert.Equal(12, Server.Log.Requests.Last().SubeId);
            // The row 7 report's screen does not show the branch's 1,980 revenue, so that check is
            // skipped for it.
            if (menuRow != 7)
                Assert.Contains(Tl(1980), screen);
        }

        [Fact]
        public void LogoutAsksAndLogsOutOnlyOnEvet()
        {
            var phone = new Phone();
            phone.LogIn();
            // Menu row 2 asks for confirmation. btnGeriDon goes back without changing the login
            // state.
            Assert.Contains("(btnLogout: EVET)", phone.Do("select MenuItemsListView 2"));
            Assert.Contains("== ŞUBELER ==", phone.Do("tap btnGeriDon"));
            Assert.Equal(UserStates.LoggedIn, StateProvider.UserState);

            var screen = phone.Do("select MenuItemsListView 2", "tap btnLogout");
            Assert.Contains("(btnGiris: GİRİŞ)", screen);
            Assert.Equal(UserStates.LoggedOut, StateProvider.UserState);
            // Confirming with btnLogout clears the stored token to an empty string and shows the
            // login screen again.
            Assert.Equal("", Settings.AccessToken);
        }
    }
}
