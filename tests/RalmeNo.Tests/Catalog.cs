using System;
using CatalogService;
using MelnoRo;
using MelnoRo.DataAccess;
using MelnoRo.DataAccess.DataTransferObjects;
using MelnoRo.DataAccess.EnvironmentMgt;
using MelnoRo.SessionManagement;
using MelnoRo.Persistence;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalmeNo.Tests
{
    /// <summary>
    /// The catalog stand-in on the Local environment's address, started once for the run, and a
    /// clean registry and Local environment for each test that calls Reset.
    /// </summary>
    internal static class Catalog
    {
        private static CatalogServer _server;
        private static int _users;

        public static CatalogServer Server { get { return _server; } }

        public static void Reset()
        {
            if (_server == null)
            {
                _server = new CatalogServer(8080);
                _server.Start();
            }
            // Mono keeps registry keys cached, so the values are cleared rather than the keys deleted.
            PersistenceFactory.GetWriter(PersistenceType.Registry, "").SetValue("Environment", "");
            foreach (string key in new[] { "Session", "DevSession", "LocalSession" })
            {
                IPersistenceWriter writer = PersistenceFactory.GetWriter(PersistenceType.Registry, key);
                writer.SetValue("SessionID", "");
                writer.SetValue("UserName", "");
            }
            AddinInfo.AddinType = AddinTypes.Revit;
            AddinInfo.Version = "1.0.0.0";
            SweetsEnvironment.SetEnvironment(EnvironmentTypes.Local);
            SessionProvider.ResetEnvironment();
        }

        /// <summary>
        /// Resets, then opens a session for a new user, as a sign-in does.
        /// </summary>
        public static string SignIn()
        {
            Reset();
            string userName = NewUserName();
            new AccountService().SendNewAccountRequest(new AccountTO { UserName = userName, Password = "pw" });
            if (!new SessionManager().Login(userName, "pw"))
                throw new InvalidOperationException("The catalog stand-in refused the sign-in.");
            SessionProvider.ResetEnvironment();
            SessionProvider.EnsureValidSession();
            return userName;
        }

        /// <summary>
        /// A user name no other test has used in this run.
        /// </summary>
        public static string NewUserName()
        {
            return "user" + (++_users) + "." + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com";
        }
    }
}
