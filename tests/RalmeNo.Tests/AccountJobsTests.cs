using System;
using System.Net;
using MelnoRo.DataAccess;
using MelnoRo.DataAccess.DataTransferObjects;
using MelnoRo.DataAccess.EnvironmentMgt;
using MelnoRo.Dialogs;
using MelnoRo.Dialogs.Profile;
using MelnoRo.Persistence;
using MelnoRo.SessionManagement;
using Xunit;

namespace RalmeNo.Tests
{
    /// <summary>
    /// J5 to J8 and J15 through the account part against the catalog stand-in; the login dialog
    /// is replaced by what its button does with the view model.
    /// </summary>
    public class AccountJobsTests
    {
        /// <summary>
        /// Test double for the dialog service. ShowLoginDialog fills a LoginViewModel with the
        /// scripted user name and password, calls Login and records in Shown that it ran. The other
        /// dialogs throw NotSupportedException, so a path that opens one surfaces as an exception.
        /// </summary>
        private class LoginDialog : IDialogService
        {
            private readonly string _userName, _password;
            public LoginDialog(string userName, string password) { _userName = userName; _password = password; }
            public bool Shown;

            public void ShowLoginDialog(SessionManager sessionManager)
            {
                Shown = true;
                var vm = new LoginViewModel(sessionManager);
                // LoadUserName runs before the user name is set, so the scripted name, not
                // whatever it loads, is the one Login sends.
                vm.LoadUserName();
                vm.UserName = _userName;
                vm.Login(_password);
            }
            public void ShowEditAccount() { throw new NotSupportedException(); }
            public void ShowRegisterAccount(string recordSourceSystem = "") { throw new NotSupportedException(); }
            public void ShowEnvironmentDialog() { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Registers an account straight through AccountService, bypassing the wizard, and fails
        /// the calling test at once unless the service reports success. Returns the new user name;
        /// lastName is sent as given, null by default.
        /// </summary>
        private static string CreateAccount(string password, string lastName = null)
        {
            string userName = Catalog.NewUserName();
            SessionTO session = new AccountService().SendNewAccountRequest(new AccountTO { UserName = userName, Password = password, LastName = lastName });
            Assert.True(session.Successful);
            return userName;
        }

        /// <summary>
        /// Reads back a value persisted under a registry key, to check what sign-in and sign-out
        /// left stored.
        /// </summary>
        private static string Persisted(string key, string name)
        {
            return PersistenceFactory.GetReader(PersistenceType.Registry, key).GetValue(name);
        }

        [Fact]
        public void SignIn_OpensAValidatedSessionAndPersistsIt()
        {
            Catalog.Reset();
            string userName = CreateAccount("secret");
            var dialog = new LoginDialog(userName, "secret");

            Assert.True(SessionProvider.Login(dialog));

            Assert.True(dialog.Shown);
            Session session = SessionProvider.GetCurrentSession();
            Assert.True(session.HasBeenValidated);
            Assert.Equal(userName, session.UserName);
            Assert.Equal("http://localhost:8080", SessionProvider.UriPrefix);
            // The id is also written under the LocalSession key and matches the one
            // SessionProvider holds.
            Assert.Equal(session.SessionID, Persisted("LocalSession", "SessionID"));
            // A valid session is not asked for again.
            Assert.True(SessionProvider.Login(new LoginDialog("x", "y") ));
        }

        [Fact]
        public void SignIn_FailsOnAWrongPasswordOrAMalformedUserName()
        {
            Catalog.Reset();
            string userName = CreateAccount("secret");
            var manager = new SessionManager();

            // Each path is tried in turn: the full SessionProvider path with a wrong password, the
            // view model with the user name nobody, and SessionManager directly. None of them may
            // leave a validated session behind.
            Assert.False(SessionProvider.Login(new LoginDialog(userName, "wrong")));
            Assert.False(new LoginViewModel(manager) { UserName = "nobody" }.Login("secret"));
            Assert.False(manager.Login(userName, "wrong"));
            Assert.False(SessionProvider.GetCurrentSession().HasBeenValidated);
            Assert.Equal("", Persisted("LocalSession", "SessionID"));
        }

        [Fact]
        public void SignIn_SendsQuotesAndBackslashesInsideTheLoginBody()
        {
            Catalog.Reset();
            // The C# literal is the five characters a, quote, b, backslash, c; both must be
            // escaped in the JSON body, so a successful login shows the password reached the
            // service unchanged.
            string password = "a\"b\\c";
            string userName = CreateAccount(password);

            SessionTO session = new SessionService().Login(userName, password);

            Assert.True(session.Successful);
            Assert.Equal(userName, session.Account.UserName);
        }

        [Fact]
        public void Register_CreatesTheAccountFromTheWizardAndSignsIn()
        {
            Catalog.Reset();
            string userName = Catalog.NewUserName();
            var profile = new UserProfileViewModel();
            AccountInfoViewModel account = profile.GetAccountViewModel();
            Assert.False(account.Validate());
            account.ValidateEmail(userName, userName);
            account.ValidatePassword("pw1", "pw1");
            account.ValidateSecretQuestionAnswer("Mets");
            Assert.True(account.Validate());

            // ToAccount turns the wizard's data into an AccountTO. In
            // AccountSettings_ShowsTheProfileAndSavesTheEdit, where no answer is typed, the string
            // passed here is the stored security answer.
            AccountTO created = new AccountManager().CreateNewAccount(profile.ToAccount("Sweets app for Revit"));

            Assert.True(created.Successful);
            Assert.Equal(userName, created.UserName);
            Assert.Equal("FREE TRIAL", created.Location.City);
            // No Login call is made: creating the account alone leaves a validated session for the
            // new user.
            Session session = SessionProvider.GetCurrentSession();
            Assert.True(session.HasBeenValidated);
            Assert.Equal(userName, session.UserName);
            Assert.True(new SessionManager().Login(userName, "pw1"));
            // The same user name cannot be registered twice.
            Assert.Null(new AccountManager().CreateNewAccount(profile.ToAccount()));
        }

        [Fact]
        public void Register_KeepsTheWizardOnItsStepWhileAFieldIsWrong()
        {
            // Needs no Catalog.Reset, because only the view model is used; Validate reflects the
            // latest result of each field's check.
            var account = new AccountInfoViewModel();
            account.ValidateEmail("a@b.com", "a@c.com");
            account.ValidatePassword("pw", "pw");
            account.ValidateSecretQuestionAnswer("x");
            Assert.False(account.Validate());
            Assert.Equal("The email addresses do not match.", account.EmailErrorString);

            account.ValidateEmail("a@b.com", "a@b.com");
            account.ValidatePassword("pw", "other");
            Assert.False(account.Validate());
            Assert.Equal("The passwords do not match.", account.PasswordErrorString);

            account.ValidatePassword("", "");
            Assert.Equal("Please enter a password.", account.PasswordErrorString);
            account.ValidatePassword("pw", "pw");
            Assert.True(account.Validate());
        }

        [Fact]
        public void AccountSettings_ShowsTheProfileAndSavesTheEdit()
        {
            Catalog.Reset();
            string userName = Catalog.NewUserName();
            var wizard = new UserProfileViewModel();
            wizard.GetAccountViewModel().ValidateEmail(userName, userName);
            wizard.GetAccountViewModel().ValidatePassword("old", "old");
            var manager = new AccountManager();
            // This wizard sets only email and password, no secret answer, and the assert on the
            // saved answer below finds the string passed to ToAccount there.
            manager.CreateNewAccount(wizard.ToAccount("Sweets app for Revit"));

            // Step 11: the stored profile, loaded and checked as ConfigureStep11 does, then shown.
            AccountTO loaded = manager.GetAccount();
            Assert.True(loaded != null && loaded.LastName != null);
            var profile = new UserProfileViewModel(loaded);
            Assert.Equal(userName, profile.UserName);
            Assert.Equal("What is your favorite sports team?", profile.SecretQuestion);
            Assert.Equal("Architect/Design Firm", profile.FirmType);
            Assert.False(profile.IsDirty());

            // Step 13: a new password; step 15 saves it over a fresh copy of the account.
            AccountInfoViewModel account = profile.GetAccountViewModel();
            // SaveState records the fields as the baseline that IsDirty compares against and
            // CancelChanges restores, so it has to come before the edits.
            account.SaveState();
            account.ValidatePassword("new", "new");
            // A blank secret answer still validates on this page, and the stored answer survives
            // the save below unchanged.
            account.ValidateSecretQuestionAnswer("");
            Assert.True(account.Validate());
            Assert.True(profile.IsDirty());
            AccountTO stored = manager.GetAccount();
            // The edits are copied onto a freshly fetched AccountTO, not the loaded one, and that
            // copy is what gets saved.
            account.PopulateAccount(stored);
            AccountTO saved = manager.SaveAccount(stored);

            Assert.True(saved.Successful);
            Assert.Equal("Sweets app for Revit", saved.SecurityChallenges[0].Answer);
            Assert.True(new SessionManager().Login(userName, "new"));
            Assert.False(new SessionManager().Login(userName, "old"));
        }

        [Fact]
        public void AccountSettings_CancelRestoresTheFieldsAndCleansTheForm()
        {
            var account = new AccountInfoViewModel(new AccountTO { UserName = "a@b.com" });
            account.SaveState();
            account.ValidateEmail("c@d.com");
            Assert.True(account.IsDirty());

            account.CancelChanges();

            Assert.Equal("a@b.com", account.UserName);
            Assert.False(account.IsDirty());
        }

        [Fact]
        public void AccountSettings_ProfilePagesStartValidCancelVisiblyAndKeepTheAnswers()
        {
            var personal = new PersonalInfoViewModel();
            // The default firm type and industry role of a new personal page are keys of its own
            // option lists, so the page starts with valid choices.
            Assert.True(personal.FirmTypeList.ContainsKey(personal.FirmType));
            Assert.True(personal.IndustryRoleList.ContainsKey(personal.IndustryRole));

            var professional = new ProfessionalInfoViewModel(new AccountTO { CompanyType = "OTHERS", IndustryRole = "OTHER",
                ProjectPreferences = new[] { "COMMERCIAL" }, LicenseCertifications = new string[0] });
            professional.SaveState();
            Assert.False(professional.IsDirty());
            professional.FirmType = "FINANCE_INSURER";
            professional.ProjectTypes.Commercial = false;
            Assert.True(professional.IsDirty());
            var changed = new System.Collections.Generic.List<string>();
            // The handler is attached only after the edits, so changed collects just the
            // notifications CancelChanges raises.
            professional.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            professional.CancelChanges();

            Assert.Equal("OTHERS", professional.FirmType);
            Assert.True(professional.ProjectTypes.Commercial);
            // CancelChanges announces FirmType and ProjectTypes through PropertyChanged, so
            // anything bound to them shows the restored values.
            Assert.Contains("FirmType", changed);
            Assert.Contains("ProjectTypes", changed);
            // PopulateAccount keeps the account's existing Demographics array, the very same
            // instance, and does not replace the answers.
            var answers = new[] { new DemographicTO { DemographicType = "FIRM_REVENUE", Response = "Under 1 Mil" } };
            var stored = new AccountTO { Demographics = answers };
            professional.PopulateAccount(stored);
            Assert.Same(answers, stored.Demographics);
        }

        [Fact]
        public void SignOut_EndsTheSessionOnTheServiceAndKeepsTheUserName()
        {
            Catalog.Reset();
            string userName = CreateAccount("secret");
            SessionProvider.Login(new LoginDialog(userName, "secret"));
            string sessionId = SessionProvider.GetCurrentSession().SessionID;

            SessionProvider.Logout();

            Assert.False(SessionProvider.GetCurrentSession().HasBeenValidated);
            // The service no longer accepts the old id, so sign-out ended the session there too,
            // not only locally.
            Assert.False(new SessionService().ValidateSession(sessionId).Successful);
            Assert.Equal("", Persisted("LocalSession", "SessionID"));
            Assert.Equal(userName, Persisted("LocalSession", "UserName"));
            Assert.False(SessionProvider.EnsureValidSession());
        }

        [Fact]
        public void Environment_IsTestedPersistedAndSwitched()
        {
            Catalog.Reset();
            var manager = new EnvironmentManager();
            Assert.Equal(EnvironmentTypes.Production, manager.GetPersistedEnvironment());
            Assert.True(SweetsEnvironment.TestConnection(EnvironmentTypes.Local));
            Assert.False(SweetsEnvironment.TestConnection(EnvironmentTypes.Development));

            // Persisting an environment also switches the current one at once: its base URL, the
            // persisted value and the session registry key all follow.
            manager.PersistEnvironment(EnvironmentTypes.Development);

            Assert.Equal(EnvironmentTypes.Development, SweetsEnvironment.CurrentEnvironment);
            Assert.Equal("https://dev-api.catalog-service.example/v1/", SweetsEnvironment.BaseURL);
            Assert.Equal(EnvironmentTypes.Development, new EnvironmentManager().GetPersistedEnvironment());
            // Each environment keeps sessions under its own registry key: DevSession for
            // Development and Session for Production, while the sign-in tests read LocalSession.
            Assert.Equal("DevSession", new SessionManager().getRegistryKey());

            manager.PersistEnvironment(EnvironmentTypes.Production);
            Assert.Equal("https://api.catalog-service.example/v1/", SweetsEnvironment.BaseURL);
            Assert.Equal("Session", new SessionManager().getRegistryKey());
        }

        [Fact]
        public void Environment_KeepsEachEnvironmentsSessionApart()
        {
            Catalog.Reset();
            string userName = CreateAccount("secret");
            SessionProvider.Login(new LoginDialog(userName, "secret"));
            string sessionId = SessionProvider.GetCurrentSession().SessionID;

            new EnvironmentManager().PersistEnvironment(EnvironmentTypes.Production);
            // ResetEnvironment is called after each switch so SessionProvider picks up the session
            // stored for the new environment, which for Production is none.
            SessionProvider.ResetEnvironment();
            Assert.Equal("", SessionProvider.GetCurrentSession().SessionID);

            new EnvironmentManager().PersistEnvironment(EnvironmentTypes.Local);
            SessionProvider.ResetEnvironment();
            Assert.Equal(sessionId, SessionProvider.GetCurrentSession().SessionID);
            Assert.True(SessionProvider.EnsureValidSession());
        }

        [Fact]
        public void RestClient_MarksErrorStatusesAndUnreachableServersUnsuccessful()
        {
            Catalog.Reset();
            // The session-identifier header carries an id the service does not know, so the
            // request is refused.
            var client = new RESTClient { Method = MethodTypes.GET, BaseURL = SweetsEnvironment.BaseURL, EndPoint = "accounts" };
            client.Headers.Add("session-identifier", "unknown");

            // ProcessRequest turns the refusal into a DTO with Successful false and the HTTP
            // status, here 401 Unauthorized. GetStringResultFromRequest lets the same refusal
            // escape as a WebException.
            AccountTO refused = client.ProcessRequest<AccountTO>();
            Assert.False(refused.Successful);
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Throws<WebException>(() => client.GetStringResultFromRequest());

            // A server that cannot be reached gives no HTTP response, so the DTO comes back
            // unsuccessful with StatusCode 0.
            var nowhere = new RESTClient { Method = MethodTypes.GET, BaseURL = "http://localhost:1/", EndPoint = "sessions" };
            AccountTO unreachable = nowhere.ProcessRequest<AccountTO>();
            Assert.False(unreachable.Successful);
            Assert.Equal((HttpStatusCode)0, unreachable.StatusCode);
        }

        [Fact]
        public void RestClient_SendsNeitherStatusNorSuccess()
        {
            // Successful and StatusCode are left out of the JSON even when set, so a request never
            // sends them; the UserName pair appears with no spaces around the colon.
            string json = new RESTClient().SerializeToJSON(new AccountTO { UserName = "a@b.com", Successful = true });

            Assert.Contains("\"UserName\":\"a@b.com\"", json);
            Assert.DoesNotContain("Successful", json);
            Assert.DoesNotContain("StatusCode", json);
        }
    }
}
