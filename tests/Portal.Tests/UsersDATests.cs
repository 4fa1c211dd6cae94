/*
 * Tests UsersDA against a fresh SqlServerStub in each test. The tests cover a full insert, read,
 * update and delete cycle, the paged and sorted display list with its total count, and a delete
 * when no server answers. Each test gets its connection string from Setting.ConnectionStringFor,
 * so the data layer sees the same value the program's DatabaseSettings would hold.
 */
using System;
using System.Linq;
using Portal.DataAccess;
using Portal.Models;
using Stubs;
using Xunit;

namespace Portal.Tests
{
    public class UsersDATests
    {
        /// <summary>
        /// DateOfJoin carries a time of day, so the read-back can show that the time survives the
        /// round trip.
        /// </summary>
        private static Users NewUser(string firstName) => new Users
        {
            FirstName = firstName,
            LastName = "Smith",
            NickName = firstName,
            Email = firstName + "@example.com",
            EmpId = "E-" + firstName,
            RoleId = 2,
            Password = "secret",
            DOB = new DateTime(1990, 5, 17),
            DateOfJoin = new DateTime(2020, 1, 6, 9, 30, 0),
            IsActive = true,
            CreatedBy = 1,
        };

        [Fact]
        public void InsertGetUpdateAndDelete()
        {
            using var server = new SqlServerStub();
            var users = new UsersDA(Setting.ConnectionStringFor(server));
            int first = users.UsersInsert(NewUser("Ann"));
            int second = users.UsersInsert(NewUser("Ben"));
            Assert.Equal(new[] { 1, 2 }, new[] { first, second });

            Users ann = users.GetUsersDetailByID(first);
            Assert.Equal(("Ann", new DateTime(2020, 1, 6, 9, 30, 0), true), (ann.FirstName, ann.DateOfJoin, ann.IsActive));
            // CreatedDate is not set on the model here, so a value within the last minute comes
            // from the insert path.
            Assert.True(ann.CreatedDate > DateTime.Now.AddMinutes(-1));

            ann.FirstName = "Anna";
            ann.ModifiedBy = 7;
            Assert.Equal(first, users.UsersUpdate(ann));
            Users updated = users.GetUsersDetailByID(first);
            Assert.Equal(("Anna", 7), (updated.FirstName, updated.ModifiedBy));
            Assert.True(updated.ModifiedDate > DateTime.Now.AddMinutes(-1));

            Assert.True(users.UsersDelete(first));
            Assert.Null(users.GetUsersDetailByID(first));
            Assert.Equal("Ben", users.GetUsersDetailByID(second).FirstName);
            // After the delete the old id matches no row, so the update returns 0.
            Assert.Equal(0, users.UsersUpdate(ann));
        }

        [Fact]
        public void DisplayListPagesSortsAndCounts()
        {
            using var server = new SqlServerStub();
            var users = new UsersDA(Setting.ConnectionStringFor(server));
            foreach (string name in new[] { "carol", "Alice", "bob" })
            {
                users.UsersInsert(NewUser(name));
            }

            // The total counts all three rows, not just the two on the page, and true sorts
            // ascending.
            var page = users.GetUsersDisplayList(1, 2, "FirstName", true, out int total);
            Assert.Equal(3, total);
            Assert.Equal(new[] { "Alice", "bob" }, page.Select(u => u.FirstName));
            Assert.All(page, u => Assert.Null(u.Password));
            // The second page of size two holds the single remaining row.
            Assert.Equal(new[] { "carol" }, users.GetUsersDisplayList(2, 2, "FirstName", true, out _).Select(u => u.FirstName));
            // No page size: the procedure's default of 10.
            Assert.Equal(new[] { "carol", "bob", "Alice" }, users.GetUsersDisplayList(1, 0, "firstname", false, out _).Select(u => u.FirstName));
            // An unknown column sorts by UserId, here descending because the flag is false.
            Assert.Equal(new[] { 3, 2, 1 }, users.GetUsersDisplayList(1, 10, "NoSuchColumn", false, out _).Select(u => u.UserId));
            // Equal last names fall back on UserId.
            Assert.Equal(new[] { 1, 2, 3 }, users.GetUsersDisplayList(1, 10, "LastName", false, out _).Select(u => u.UserId));
        }

        [Fact]
        public void DeleteGivesFalseWhenTheServerCannotBeReached()
        {
            // The server is disposed before use, so its port no longer answers, and UsersDelete
            // reports this as false rather than throwing.
            var server = new SqlServerStub();
            server.Dispose();
            Assert.False(new UsersDA(Setting.ConnectionStringFor(server)).UsersDelete(1));
        }
    }
}
