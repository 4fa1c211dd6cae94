/*
 * Stores a connection string and runs SQL Server stored procedures through Dapper to insert,
 * update, delete, fetch one and page through user records. Each call opens and disposes its own
 * SqlConnection, so the only state shared between calls is the connection string. Insert and
 * update bind the user object's properties to named parameters from the constant list, and the
 * paged list reports its total row count through an output parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using System.Data.SqlClient;
using System.Data;

namespace Portal.DataAccess
{
    public class UsersDA
    {
                /// <summary>
                /// Connection string set once by the constructor and used to build a new
                /// SqlConnection in every method.
                /// </summary>
                private string _connection;

                /// <summary>
                /// Parameter names bound to the stored procedures; each must match the procedure's
                /// declared parameter name.
                /// </summary>
                private const string USERID_PARAM = "@UserId";
                private const string FIRSTNAME_PARAM = "@FirstName";
                private const string MIDDLENAME_PARAM = "@MiddleName";
                private const string LASTNAME_PARAM = "@LastName";
                private const string NICKNAME_PARAM = "@NickName";
                private const string DISPLAYNAME_PARAM = "@DisplayName";
                private const string MOBILE_PARAM = "@Mobile";
                private const string ISADMIN_PARAM = "@IsAdmin";
                private const string WORKINGLOCATION_PARAM = "@WorkingLocation";
                private const string DOB_PARAM = "@DOB";
                private const string OFFICENUMBER_PARAM = "@OfficeNumber";
                private const string OFFICENUMBEREXT_PARAM = "@OfficeNumberExt";
                private const string DIRECTNUMBER_PARAM = "@DirectNumber";
                private const string EMAIL_PARAM = "@Email";
                private const string EMPID_PARAM = "@EmpId";
                private const string ROLEID_PARAM = "@RoleId";
                private const string GROUPID_PARAM = "@GroupId";
                private const string REPORTINGTOID_PARAM = "@ReportingToId";
                private const string TEAM_PARAM = "@Team";
                private const string DATEOFJOIN_PARAM = "@DateOfJoin";
                private const string ISACTIVE_PARAM = "@IsActive";
                private const string ISBLOCKED_PARAM = "@IsBlocked";
                private const string ISAPPROVED_PARAM = "@IsApproved";
                private const string PASSWORD_PARAM = "@Password";
                private const string CREATEDBY_PARAM = "@CreatedBy";
                private const string CREATEDDATE_PARAM = "@CreatedDate";
                private const string MODIFIEDBY_PARAM = "@ModifiedBy";
                private const string MODIFIEDDATE_PARAM = "@ModifiedDate";
                private const string PAGEINDEX_PARAM = "@PageIndex";
                private const string PAGESIZE_PARAM = "@PageSize";
                private const string SORTFIELD_PARAM = "@SortField";
                private const string ORDER_PARAM = "@Order";
                private const string TOTALRECORDS_PARAM = "@TotalRecords";

                
                public UsersDA(string strConnection)
                {
                    _connection = strConnection;
                }

                /// <summary>
                /// Sends every field of the user except UserId, ModifiedBy and the date fields to
                /// UsersInsert and returns the identifier the procedure writes back.
                /// </summary>
                public int UsersInsert(Portal.Models.Users userObj)

                {
                    var parameters = new DynamicParameters();
                    // Output-only, so no value is sent; the procedure fills it with the new user's
                    // identifier after the insert.
                    parameters.Add(USERID_PARAM, dbType: DbType.Int32, direction: ParameterDirection.Output);
                    parameters.Add(FIRSTNAME_PARAM, userObj.FirstName);
                    parameters.Add(MIDDLENAME_PARAM, userObj.MiddleName);
                    parameters.Add(LASTNAME_PARAM, userObj.LastName);
                    parameters.Add(NICKNAME_PARAM, userObj.NickName);
                    parameters.Add(DISPLAYNAME_PARAM, userObj.DisplayName);
                    parameters.Add(MOBILE_PARAM, userObj.Mobile);
                    parameters.Add(ISADMIN_PARAM, userObj.IsAdmin);
                    parameters.Add(WORKINGLOCATION_PARAM, userObj.WorkingLocation);
                    parameters.Add(DOB_PARAM, userObj.DOB);
                    parameters.Add(OFFICENUMBER_PARAM, userObj.OfficeNumber);
                    parameters.Add(OFFICENUMBEREXT_PARAM, userObj.OfficeNumberExt);
                    parameters.Add(DIRECTNUMBER_PARAM, userObj.DirectNumber);
                    parameters.Add(EMAIL_PARAM, userObj.Email);
                    parameters.Add(EMPID_PARAM, userObj.EmpId);
                    parameters.Add(ROLEID_PARAM, userObj.RoleId);
                    parameters.Add(GROUPID_PARAM, userObj.GroupId);
                    parameters.Add(REPORTINGTOID_PARAM, userObj.ReportingToId);
                    parameters.Add(TEAM_PARAM, userObj.Team);
                    parameters.Add(DATEOFJOIN_PARAM, userObj.DateOfJoin);
                    parameters.Add(ISACTIVE_PARAM, userObj.IsActive);
                    parameters.Add(ISBLOCKED_PARAM, userObj.IsBlocked);
                    parameters.Add(ISAPPROVED_PARAM, userObj.IsApproved);
                    parameters.Add(PASSWORD_PARAM, userObj.Password);
                    parameters.Add(CREATEDBY_PARAM, userObj.CreatedBy);
                    // Dapper opens the closed connection for the call and closes it again, and the
                    // using block disposes it once Execute returns.
                    using (SqlConnection con = new SqlConnection(_connection))
                    con.Execute("UsersInsert", parameters, commandType: CommandType.StoredProcedure);
                    // Output values are only readable after Execute has run, which is why this
                    // read follows the using statement.
                    return parameters.Get<int>(USERID_PARAM);
                }
       
                /// <summary>
                /// Mirrors UsersInsert but sends UserId in and takes ModifiedBy instead of
                /// CreatedBy, returning whatever UserId the procedure leaves in the parameter.
                /// </summary>
                public int UsersUpdate(Portal.Models.Users userObj)

                {
                    var parameters = new DynamicParameters();
                    // InputOutput sends the existing identifier and reads back the value the
                    // procedure holds at the end, which is the same identifier unless the
                    // procedure changes it.
                    parameters.Add(USERID_PARAM, userObj.UserId, dbType: DbType.Int32, direction: ParameterDirection.InputOutput);
                    parameters.Add(FIRSTNAME_PARAM, userObj.FirstName);
                    parameters.Add(MIDDLENAME_PARAM, userObj.MiddleName);
                    parameters.Add(LASTNAME_PARAM, userObj.LastName);
                    parameters.Add(NICKNAME_PARAM, userObj.NickName);
                    parameters.Add(DISPLAYNAME_PARAM, userObj.DisplayName);
                    parameters.Add(MOBILE_PARAM, userObj.Mobile);
                    parameters.Add(ISADMIN_PARAM, userObj.IsAdmin);
                    parameters.Add(WORKINGLOCATION_PARAM, userObj.WorkingLocation);
                    parameters.Add(DOB_PARAM, userObj.DOB);
                    parameters.Add(OFFICENUMBER_PARAM, userObj.OfficeNumber);
                    parameters.Add(OFFICENUMBEREXT_PARAM, userObj.OfficeNumberExt);
                    parameters.Add(DIRECTNUMBER_PARAM, userObj.DirectNumber);
                    parameters.Add(EMAIL_PARAM, userObj.Email);
                    parameters.Add(EMPID_PARAM, userObj.EmpId);
                    parameters.Add(ROLEID_PARAM, userObj.RoleId);
                    parameters.Add(GROUPID_PARAM, userObj.GroupId);
                    parameters.Add(REPORTINGTOID_PARAM, userObj.ReportingToId);
                    parameters.Add(TEAM_PARAM, userObj.Team);
                    parameters.Add(DATEOFJOIN_PARAM, userObj.DateOfJoin);
                    parameters.Add(ISACTIVE_PARAM, userObj.IsActive);
                    parameters.Add(ISBLOCKED_PARAM, userObj.IsBlocked);
                    parameters.Add(ISAPPROVED_PARAM, userObj.IsApproved);
                    parameters.Add(PASSWORD_PARAM, userObj.Password);
                    parameters.Add(MODIFIEDBY_PARAM, userObj.ModifiedBy);
                    using (SqlConnection con = new SqlConnection(_connection))
                    con.Execute("UsersUpdate", parameters, commandType: CommandType.StoredProcedure);
                    return parameters.Get<int>(USERID_PARAM);
                }
       
                /// <summary>
                /// Returns true when UsersDelete runs without an exception, whether or not a
                /// matching row existed, and false on any exception.
                /// </summary>
                public bool UsersDelete(int UserID)
                {
                    try
                    {
                        using (SqlConnection oConnection = new SqlConnection(_connection))
                        oConnection.Execute("UsersDelete", new { UserID = UserID }, commandType: CommandType.StoredProcedure);
                        return true;
                    }
                    catch (Exception)
                    {
                        // Any failure, including a failed connection or a procedure error, is
                        // reported only as false, so the caller cannot tell the causes apart.
                        return false;
                    }
                }
       
                /// <summary>
                /// Maps the UsersGetByID result to a Users object by column name.
                /// </summary>
                public Portal.Models.Users GetUsersDetailByID(int UserID)
                {
                    // SingleOrDefault gives null when no row comes back and throws if the
                    // procedure returns more than one row.
                    using (SqlConnection oConnection = new SqlConnection(_connection))
                    return oConnection.Query<Portal.Models.Users>("UsersGetByID", new { UserId = UserID }, commandType: CommandType.StoredProcedure).SingleOrDefault();
                }

                /// <summary>
                /// Returns one page of users sorted by the given field and direction, and sets
                /// totalRecords from the procedure's output parameter.
                /// </summary>
                public IEnumerable<Portal.Models.Users> GetUsersDisplayList(int pageIndex, int pageSize, string sortField, bool order, out int totalRecords)
                {
                    var parameters = new DynamicParameters();
                    parameters.Add(PAGEINDEX_PARAM, pageIndex);
                    // A page size of zero or less is left out of the call entirely, so the
                    // procedure handles it by its own rules. For example, pageIndex 2 with
                    // pageSize 0 sends only PageIndex, SortField, Order and TotalRecords.
                    if(pageSize>0)
                    {
                        parameters.Add(PAGESIZE_PARAM, pageSize);
                    }
                    parameters.Add(SORTFIELD_PARAM, sortField);
                    // The bool is passed straight through as the sort direction flag; the
                    // procedure decides which value means ascending.
                    parameters.Add(ORDER_PARAM, order);
                    // Output-only; UsersGetDisplayList sets it to the full row count, not just the
                    // rows on this page.
                    parameters.Add(TOTALRECORDS_PARAM, dbType: DbType.Int32, direction: ParameterDirection.Output);
                    IEnumerable<Portal.Models.Users> list;
                    // Dapper's Query buffers by default, so every row is read into the list before
                    // the connection is disposed, and the returned sequence stays usable
                    // afterwards.
                    using (SqlConnection oConnection = new SqlConnection(_connection))
                    list = oConnection.Query<Portal.Models.Users>("UsersGetDisplayList", parameters, commandType: CommandType.StoredProcedure);
                    // Read after the query finishes, because output parameters are only filled
                    // once the procedure's result set has been fully consumed.
                    totalRecords = parameters.Get<int>(TOTALRECORDS_PARAM);
                    return list;
                }
    }
}
