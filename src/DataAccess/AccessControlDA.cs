/*
 * Reads and writes access-control rows through SQL Server stored procedures, using Dapper. Each
 * public method opens its own SqlConnection from the string given to the constructor, runs one
 * procedure and disposes the connection, so no connection or transaction is shared and the methods
 * can be called in any order. Insert and update copy the AccessControl fields into named
 * parameters, and the two reads map result columns onto AccessControl properties by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Portal.Models;

namespace Portal.DataAccess
{
    /// <summary>
    /// Class for AccessControl details
    /// </summary>
    public class AccessControlDA
    {
        /// <summary>
        /// The connection string is kept for the object's lifetime but not opened here, so a bad
        /// string only fails when a method first connects.
        /// </summary>
        private string _connection;

        /// <summary>
        /// Insert and update share these parameter names. Each must match a parameter the stored
        /// procedures declare, including the @ prefix.
        /// </summary>
        private const string ACCESSID_PARAM = "@AccessId";
        private const string MODULENAME_PARAM = "@ModuleName";
        private const string ROLESID_PARAM = "@RolesId";
        private const string VIEWRIGHTS_PARAM = "@ViewRights";
        private const string EDITRIGHTS_PARAM = "@EditRights";
        private const string ADDRIGHTS_PARAM = "@AddRights";
        private const string DELETERIGHTS_PARAM = "@DeleteRights";
        private const string ACTIONCLONE_PARAM = "@ActionClone";
        private const string ACTIONEXPORT_PARAM = "@ActionExport";
        private const string ACTIONARCHIVE_PARAM = "@ActionArchive";
        private const string CREATEDBY_PARAM = "@CreatedBy";
        private const string CREATEDDATE_PARAM = "@CreatedDate";
        private const string MODIFIEDBY_PARAM = "@ModifiedBy";
        private const string MODIFIEDDATE_PARAM = "@ModifiedDate";

        public AccessControlDA(string strConnection)
        {
            _connection = strConnection;
        }

        /// <summary>
        /// Method to insert AccessControl
        /// </summary>
        /// <param name="acObj">To insert AccessControl</param>
        /// <returns>accessId</returns>
        public long AccessControlInsert(AccessControl acObj)
        {
            var parameters = new DynamicParameters();
            // The new id comes back through this Int32 output parameter. Only CreatedBy is sent as
            // audit data: no date parameters and no ModifiedBy.
            parameters.Add(ACCESSID_PARAM, null, DbType.Int32, ParameterDirection.Output);
            parameters.Add(MODULENAME_PARAM, acObj.ModuleName);
            parameters.Add(ROLESID_PARAM, acObj.RolesId);
            parameters.Add(VIEWRIGHTS_PARAM, acObj.ViewRights);
            parameters.Add(EDITRIGHTS_PARAM, acObj.EditRights);
            parameters.Add(ADDRIGHTS_PARAM, acObj.AddRights);
            parameters.Add(DELETERIGHTS_PARAM, acObj.DeleteRights);
            parameters.Add(ACTIONCLONE_PARAM, acObj.ActionClone);
            parameters.Add(ACTIONEXPORT_PARAM, acObj.ActionExport);
            parameters.Add(ACTIONARCHIVE_PARAM, acObj.ActionArchive);
            parameters.Add(CREATEDBY_PARAM, acObj.CreatedBy);
            using (var connection = new SqlConnection(_connection))
            {
                connection.Execute("AccessControlInsert", parameters, commandType: CommandType.StoredProcedure);
            }
            // Output values are filled in only once Execute has run, so this read has to stay
            // after the call. The int widens to the long return type.
            return parameters.Get<int>(ACCESSID_PARAM);
        }

        /// <summary>
        /// Method to update the AccessControlDetails
        /// </summary>
        /// <param name="acObj">To update AccessControlDetails</param>
        /// <returns>accessId</returns>
        public long AccessControlUpdate(AccessControl acObj)
        {
            var parameters = new DynamicParameters();
            // AccessId is the row key sent in and also an Int64 output read back afterwards. If
            // the procedure never assigns it, the call returns the id that was sent.
            parameters.Add(ACCESSID_PARAM, acObj.AccessId, DbType.Int64, ParameterDirection.InputOutput);
            parameters.Add(MODULENAME_PARAM, acObj.ModuleName);
            parameters.Add(ROLESID_PARAM, acObj.RolesId);
            parameters.Add(VIEWRIGHTS_PARAM, acObj.ViewRights);
            parameters.Add(EDITRIGHTS_PARAM, acObj.EditRights);
            parameters.Add(ADDRIGHTS_PARAM, acObj.AddRights);
            parameters.Add(DELETERIGHTS_PARAM, acObj.DeleteRights);
            parameters.Add(ACTIONCLONE_PARAM, acObj.ActionClone);
            parameters.Add(ACTIONEXPORT_PARAM, acObj.ActionExport);
            parameters.Add(ACTIONARCHIVE_PARAM, acObj.ActionArchive);
            parameters.Add(MODIFIEDBY_PARAM, acObj.ModifiedBy);

            using (var connection = new SqlConnection(_connection))
            {
                connection.Execute("AccessControlUpdate", parameters, commandType: CommandType.StoredProcedure);
            }
            return parameters.Get<long>(ACCESSID_PARAM);
        }

        /// <summary>
        /// Get details by ID
        /// </summary>
        /// <param name="acID">Get details by ID</param>
        /// <returns>AccessControl Data</returns>
        public AccessControl GetAccessControlDetailByID(long acID)
        {
            using (var connection = new SqlConnection(_connection))
            {
                // Dapper turns the anonymous object into the parameter @acID. SingleOrDefault
                // returns null when no row matches and throws if more than one row comes back.
                return connection.Query<AccessControl>("AccessControlGetByID", new { acID = acID }, commandType: CommandType.StoredProcedure).SingleOrDefault();
            }
        }

        /// <summary>
        /// Get details to list of AccessControlDetails
        /// </summary>
        /// <returns>AccessControlDetails Data</returns>
        public IEnumerable<AccessControl> GetAccessControlList()
        {
            IEnumerable<AccessControl> acListobj;
            using (var connection = new SqlConnection(_connection))
            {
                // Dapper buffers the rows into a list by default, so the sequence can still be
                // read after the connection is disposed. An empty result gives an empty sequence,
                // not null.
                acListobj = connection.Query<AccessControl>("AccessControlGetList", null, commandType: CommandType.StoredProcedure);
            }
            return acListobj;
        }
    }
}
