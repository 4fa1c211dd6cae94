/*
 * Stores and loads the password policy record through three SQL Server stored procedures, using
 * Dapper. Each method opens and disposes its own connection from the constructor's string, so
 * calls share nothing beyond that string. Insert and update send the same six policy fields plus
 * CreatedBy or ModifiedBy and return the procedure's boolean @OutResult. The read maps the
 * returned row onto PasswordConfiguration by column name.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Portal.Models;

namespace Portal.DataAccess
{
    /// <summary>
    /// Class for Password configuration details
    /// </summary>
    public class PasswordConfigurationDA
    {
        /// <summary>
        /// Each method opens a fresh SqlConnection with this string. Nothing checks the string
        /// here.
        /// </summary>
        private string _connection;
        /// <summary>
        /// These names must match the stored procedures' parameter names exactly. Insert and update
        /// use the same constants.
        /// </summary>
        private const string PASSWORDLENGTH_PARAM = "@PasswordLength";
        private const string FIRSTLETTER_PARAM = "@FirstLetter";
        private const string PASSWORDCONTAIN_PARAM = "@PasswordContain";
        private const string MAXATTEMPT_PARAM = "@MaxAttempt";
        private const string PASSWORDAGEDAYS_PARAM = "@PasswordAgeDays";
        private const string EXPIRYNOTIFYDAYS_PARAM = "@ExpiryNotifyDays";
        private const string OUTRESULT_PARAM = "@OutResult";
        private const string CREATEDBY_PARAM = "@CreatedBy";
        private const string CREATEDDATE_PARAM = "@CreatedDate";
        private const string MODIFIEDBY_PARAM = "@ModifiedBy";
        private const string MODIFIEDDATE_PARAM = "@ModifiedDate";

        public PasswordConfigurationDA(string strConnection)
        {
            _connection = strConnection;
        }

        /// <summary>
        /// Method to insert password configuration
        /// </summary>
        /// <param name="pconfigObj">To insert Password Configuration</param>
        /// <returns>output</returns>
        public bool PasswordConfigurationInsert(PasswordConfiguration pconfigObj)
        {
            var parameters = new DynamicParameters();
            // The procedure sets this boolean output. If it leaves the value NULL, Dapper's
            // Get<bool> below throws instead of returning false.
            parameters.Add(OUTRESULT_PARAM, null, DbType.Boolean, ParameterDirection.Output);
            parameters.Add(PASSWORDLENGTH_PARAM, pconfigObj.PasswordLength);
            parameters.Add(FIRSTLETTER_PARAM, pconfigObj.FirstLetter);
            parameters.Add(PASSWORDCONTAIN_PARAM, pconfigObj.PasswordContain);
            parameters.Add(MAXATTEMPT_PARAM, pconfigObj.MaxAttempt);
            parameters.Add(PASSWORDAGEDAYS_PARAM, pconfigObj.PasswordAgeDays);
            parameters.Add(EXPIRYNOTIFYDAYS_PARAM, pconfigObj.ExpiryNotifyDays);
            parameters.Add(CREATEDBY_PARAM, pconfigObj.CreatedBy);
            using (var connection = new SqlConnection(_connection))
            {
                connection.Execute("PasswordConfigurationInsert", parameters, commandType: CommandType.StoredProcedure);
            }
            // Output values are copied back only when the command completes, so this read must
            // come after Execute.
            return parameters.Get<bool>(OUTRESULT_PARAM);
        }

        /// <summary>
        /// Method to update the password configuration
        /// </summary>
        /// <param name="pconfigObj">To update Password Configuration</param>
        /// <returns>output</returns>
        public bool PasswordConfigurationUpdate(PasswordConfiguration pconfigObj)
        {
            var parameters = new DynamicParameters();

            // No id parameter is sent. The call carries only the policy fields and ModifiedBy,
            // where the insert sends CreatedBy.
            parameters.Add(OUTRESULT_PARAM, null, DbType.Boolean, ParameterDirection.Output);
            parameters.Add(PASSWORDLENGTH_PARAM, pconfigObj.PasswordLength);
            parameters.Add(FIRSTLETTER_PARAM, pconfigObj.FirstLetter);
            parameters.Add(PASSWORDCONTAIN_PARAM, pconfigObj.PasswordContain);
            parameters.Add(MAXATTEMPT_PARAM, pconfigObj.MaxAttempt);
            parameters.Add(PASSWORDAGEDAYS_PARAM, pconfigObj.PasswordAgeDays);
            parameters.Add(EXPIRYNOTIFYDAYS_PARAM, pconfigObj.ExpiryNotifyDays);
            parameters.Add(MODIFIEDBY_PARAM, pconfigObj.ModifiedBy);

            using (var connection = new SqlConnection(_connection))
            {
                connection.Execute("PasswordConfigurationUpdate", parameters, commandType: CommandType.StoredProcedure);
            }
            return parameters.Get<bool>(OUTRESULT_PARAM);
        }

        /// <summary>
        /// Get details to get password configuration
        /// </summary>
        /// <returns>PasswordConfiguration Data</returns>
        public PasswordConfiguration GetPasswordConfigurationDetail()
        {
            using (var connection = new SqlConnection(_connection))
            {
                // No parameters are passed. SingleOrDefault returns null for an empty result and
                // throws InvalidOperationException when more than one row comes back.
                return connection.Query<PasswordConfiguration>("PasswordConfigurationGetDetails", null, commandType: CommandType.StoredProcedure).SingleOrDefault();
            }
        }
    }
}
