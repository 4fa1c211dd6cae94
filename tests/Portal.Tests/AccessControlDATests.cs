/*
 * Runs AccessControlDA against a fresh SqlServerStub: two inserts, a read by id, one update that
 * succeeds and one that matches no row, then the full list.
 */
using System.Linq;
using Portal.DataAccess;
using Portal.Models;
using Stubs;
using Xunit;

namespace Portal.Tests
{
    public class AccessControlDATests
    {
        /// <summary>
        /// ActionClone is left unset, so the read-back expects false for it.
        /// </summary>
        private static AccessControl NewAccess(string module) => new AccessControl
        {
            ModuleName = module,
            RolesId = 3,
            ViewRights = "Y",
            ActionExport = true,
            CreatedBy = 1,
        };

        [Fact]
        public void InsertGetUpdateAndList()
        {
            // Each test starts its own server, so ids count from 1.
            using var server = new SqlServerStub();
            var access = new AccessControlDA(Setting.ConnectionStringFor(server));
            long first = access.AccessControlInsert(NewAccess("Users"));
            long second = access.AccessControlInsert(NewAccess("Reports"));
            Assert.Equal(new long[] { 1, 2 }, new[] { first, second });

            AccessControl users = access.GetAccessControlDetailByID(first);
            Assert.Equal(("Users", 3, true, false), (users.ModuleName, users.RolesId, users.ActionExport, users.ActionClone));

            users.EditRights = "Y";
            users.ModifiedBy = 5;
            Assert.Equal(first, access.AccessControlUpdate(users));
            Assert.Equal(("Y", 5), (access.GetAccessControlDetailByID(first).EditRights, access.GetAccessControlDetailByID(first).ModifiedBy));
            // An AccessId with no stored row makes the update return 0 rather than throw.
            users.AccessId = 99;
            Assert.Equal(0, access.AccessControlUpdate(users));

            // The list holds both rows, ids ascending.
            Assert.Equal(new[] { 1, 2 }, access.GetAccessControlList().Select(a => a.AccessId));
        }
    }
}
