/*
 * Wraps SQL Server access for session and recording rows in static methods that all read one
 * shared connection string. Most public methods build parameters with DbParam and pass them to the
 * private ExecSimpleQuery or ExecStringValueQuery. Each of those opens a fresh connection per call
 * and runs one command. When something goes wrong, they print the exception message and return 0
 * or an empty string instead of throwing. The sp_ methods call stored procedures on their own
 * connection and return true whenever execution raised no exception. ConnectionString must be
 * assigned before any other member is called, because every query reads it at the moment it
 * connects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace QualaTra
{
    public class SolvizaDB
    {
        // Database connection string
        static string m_sConnectionString = "";
        public static string ConnectionString 
        { 
            get
            {
                return m_sConnectionString;
            }
            set
            {
                m_sConnectionString = value;
            }
        }

        // Datetime format in db
        public static string DateTimeFormat 
        {
            get
            {
                return "yyyy-MM-dd HH:mm:ss";
            }
        }

        // Verify Database connection is ok and return internal schema version
        public static bool VerifyDbConnection()
        {
            // For callers that do not need the version text; the value read is discarded.
            string sDbVersion = "";
            return VerifyDbConnection(ref sDbVersion);
        }
        /// <summary>
        /// sDbVersion receives the Value column of the VERSION setting row. It gets an empty string
        /// instead if the row is missing, its value is NULL or not a string, or the query fails,
        /// because ExecStringValueQuery swallows errors. So a failed connection and a missing
        /// version row both return false.
        /// </summary>
        public static bool VerifyDbConnection(ref string sDbVersion)
        {
            string sQuery = "SELECT Value FROM dbo.tblDbSetting where Setting = 'VERSION'";
            sDbVersion = ExecStringValueQuery(sQuery);
            return sDbVersion.Length > 0;
        }

        // Build a query parameter, null values are passed as empty strings
        static SqlParameter DbParam(string sName, object oValue)
        {
            // Null becomes an empty string, so a parameter always carries a value; for example a
            // null sAgentName is stored as an empty string, not as NULL.
            return new SqlParameter(sName, oValue ?? "");
        }

        // Execute a simple insert, update or delete query and return number of rows affected
        public static int ExecSimpleQuery(string sQuery)
        {
            // Forwards an empty parameter array, so the statement text runs exactly as given.
            return ExecSimpleQuery(sQuery, new SqlParameter[0]);
        }

        // Execute a parameterized insert, update or delete query and return number of rows affected
        private static int ExecSimpleQuery(string sQuery, params SqlParameter[] aParams)
        {
            // Stays 0 when anything throws, so callers cannot tell a failure from a statement that
            // matched no rows.
            int nAffectedRows = 0;
            
            // The using block disposes, and so closes, the connection on both the success path and
            // the error path.
            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                try
                {
                    SqlCommand sqlCommand = new SqlCommand(sQuery, sqlConnection);
                    sqlCommand.Parameters.AddRange(aParams);

                    sqlConnection.Open();

                    // Executed the query and get number of rows inserted or updated or deleted
                    nAffectedRows = sqlCommand.ExecuteNonQuery();
                    
                }
                catch (System.Exception err)
                {
                    // Any exception, from Open or from execution, is printed to the console and
                    // turned into a 0 count; nothing is rethrown.
                    nAffectedRows = 0;
                    Console.WriteLine(err.Message);
                }
            }

            return nAffectedRows;
        }

        // Execute a simple query ands return one string value 
        public static string ExecStringValueQuery(string sQuery)
        {
            return ExecStringValueQuery(sQuery, new SqlParameter[0]);
        }

        // Execute a parameterized query and return one string value
        private static string ExecStringValueQuery(string sQuery, params SqlParameter[] aParams)
        {
            // Empty is the result both when no row comes back and when the query fails.
            string sResult = "";

            using (SqlConnection sqlConnection = new SqlConnection(ConnectionString))
            {
                try
                {
                    SqlCommand sqlCommand = new SqlCommand(sQuery, sqlConnection);
                    sqlCommand.Parameters.AddRange(aParams);

                    sqlConnection.Open();

                    // Only the first column of the first row is read. For example, a query that
                    // matches two sessions yields the first SessionId returned and ignores the
                    // rest.
                    SqlDataReader reader = sqlCommand.ExecuteReader();

                    if (reader.Read())
                    {
                        sResult = GetSafeDbString(reader[0]);
                    }
                    reader.Close();
                }
                catch (System.Exception err)
                {
                    // Errors are printed only, and the caller receives sResult as it stands.
                    Console.WriteLine(err.Message);
                }
            }

            return sResult;
        }

        // Get a string from DB
        public static string GetSafeDbString(object o)
        {
            // DBNull maps to an empty string, so callers can test Length without a null check.
            if (o == System.DBNull.Value)
            {
                // We should not return null string as we found this to potentially cause resturned strings to not be displayed in grid
                return "";
            }

            string sValue = "";
            try
            {
                // The cast succeeds only for string values. Any other column type, such as an int
                // or a DateTime, throws; the empty catch swallows it, so such columns read as an
                // empty string.
                sValue = ((string)o);
            }
            catch
            {
            }

            return sValue; 
        }

        // Check if a session exists in db
        public static bool ExistSession(string sSessionId)
        {
            // Any session id?
            return (ExecStringValueQuery("SELECT SessionId FROM dbo.tblSession  WHERE SessionId = @SessionId", DbParam("@SessionId", sSessionId)).Length > 0);
        }

        // Check if a recording exists in db
        public static bool ExistRecording(string sRecordingId)
        {
            // Any sesion id?
            return (ExecStringValueQuery("SELECT SessionId FROM dbo.tblRecording  WHERE RecordingId = @RecordingId", DbParam("@RecordingId", sRecordingId)).Length > 0);
        }

        // Insert a new session in db
        public static bool InsertSession
            (
            string sSessionId,
            string sConfiguratorName,
            string sServerName,
            string sWorkstationName,
            string sWorkstationIP,
            string sWorkstationHWID,
            string sAgentName,
            DateTime tStart,
            DateTime tEnd,
            int nSeatingType,
            string sLocalPath,
            int nFlags,
            bool bLock
            )
        {
            // Returns true when at least one row was inserted; any failure, such as a duplicate
            // SessionId, gives a 0 count and so false. Lock is sent as the text of
            // bLock.ToString(), "True" or "False".
            return (ExecSimpleQuery(
            "INSERT INTO dbo.tblSession (SessionId, ConfiguratorName, ServerName, WorkstationName, WorkstationIP, WorkstationHWID, AgentName, StartTime, EndTime, SeatingType, LocalPath, Flags, Lock) " +
	        "VALUES (@SessionId, @ConfiguratorName, @ServerName, @WorkstationName, @WorkstationIP, @WorkstationHWID, @AgentName, @StartTime, @EndTime, @SeatingType, @LocalPath, @Flags, @Lock)",
            DbParam("@SessionId", sSessionId),
            DbParam("@ConfiguratorName", sConfiguratorName),
            DbParam("@ServerName", sServerName),
            DbParam("@WorkstationName", sWorkstationName),
            DbParam("@WorkstationIP", sWorkstationIP),
            DbParam("@WorkstationHWID", sWorkstationHWID),
            DbParam("@AgentName", sAgentName),
            DbParam("@StartTime", tStart),
            DbParam("@EndTime", tEnd),
            DbParam("@SeatingType", nSeatingType),
            DbParam("@LocalPath", sLocalPath),
            DbParam("@Flags", nFlags),
            DbParam("@Lock", bLock.ToString()))
            > 0
            );
        }

        // Insert a new session in db using stored procedure
        public static bool sp_InsertSession
            (
            string sSessionId,
            string sConfiguratorName,
            string sServerName,
            string sWorkstationName,
            string sWorkstationIP,
            string sWorkstationHWID,
            string sAgentName,
            DateTime tStart,
            DateTime tEnd,
            int nSeatingType,
            string sLocalPath,
            int nFlags,
            bool bLock
            )
        {
            // Stays false unless ExecuteNonQuery completes without throwing.
            bool bStatus = false;

            // Not in a using block; the finally clause is what closes this connection on every
            // path.
            SqlConnection con = new SqlConnection(ConnectionString);
            SqlCommand cmd = new SqlCommand();

            try
            {
                cmd.Connection = con;
                // Open Connection
                con.Open();

                // provide general command properties
                cmd.CommandText = "sp_InsertSession";
                // With CommandType.StoredProcedure, CommandText is read as the procedure name and
                // the parameters below are bound to it by name.
                cmd.CommandType = CommandType.StoredProcedure;

                // pass parameters
                cmd.Parameters.AddWithValue("@SessionId", sSessionId);
                // AddWithValue passes arguments unchanged, so unlike DbParam a null string here is
                // not replaced by an empty string.
                cmd.Parameters.AddWithValue("@ConfiguratorName", sConfiguratorName);
                cmd.Parameters.AddWithValue("@ServerName", sServerName);
                cmd.Parameters.AddWithValue("@WorkstationName", sWorkstationName);
                cmd.Parameters.AddWithValue("@WorkstationIP", sWorkstationIP);
                cmd.Parameters.AddWithValue("@WorkstationHWID", sWorkstationHWID);
                cmd.Parameters.AddWithValue("@AgentName", sAgentName);
                cmd.Parameters.AddWithValue("@StartTime", tStart);
                cmd.Parameters.AddWithValue("@EndTime", tEnd);
                cmd.Parameters.AddWithValue("@SeatingType", nSeatingType);
                cmd.Parameters.AddWithValue("@LocalPath", sLocalPath);
                cmd.Parameters.AddWithValue("@Flags", nFlags);
                // Lock is passed as the bool itself here, not as its ToString text as in
                // InsertSession and UpdateSession.
                cmd.Parameters.AddWithValue("@Lock", bLock);


                // execute the command
                cmd.ExecuteNonQuery();

                // True means only that no exception was raised; the number of affected rows is not
                // checked.
                bStatus = true;
            }
            catch (System.Exception err)
            {
                bStatus = false;
                Console.WriteLine(err.Message);
            }
            finally
            {
                // Close connection
                con.Close();
            }

            return bStatus;
        }

        // Update an existing session in db
        public static bool UpdateSession
            (
            string sSessionId,
            string sConfiguratorName,
            string sServerName,
            string sWorkstationName,
            string sWorkstationIP,
            string sWorkstationHWID,
            string sAgentName,
            DateTime tStart,
            DateTime tEnd,
            int nSeatingType,
            string sLocalPath,
            int nFlags,
            bool bLock
            )
        {
            // Matches on SessionId, which is not in the SET list, so this method never changes a
            // session's id. Returns true only if a row with that id existed and was updated; an
            // unknown id gives false. The parameters are listed in a different order from the SQL
            // text, which works because SqlClient binds them by name.
            return (ExecSimpleQuery(
                "UPDATE dbo.tblSession " +
                "SET " +
                "  ConfiguratorName = @ConfiguratorName, " +
                "ServerName = @ServerName, " +
                "WorkstationName = @WorkstationName, " +
                "WorkstationIP = @WorkstationIP, " +
                "WorkstationHWID = @WorkstationHWID, " +
                "AgentName = @AgentName, " +
                "StartTime = @StartTime, " +
                "EndTime = @EndTime, " +
                "SeatingType = @SeatingType, " +
                "LocalPath = @LocalPath, " +
                "Flags = @Flags, " +
                "Lock = @Lock " +

                "WHERE SessionId = @SessionId",
                DbParam("@ConfiguratorName", sConfiguratorName),
                DbParam("@ServerName", sServerName),
                DbParam("@WorkstationName", sWorkstationName),
                DbParam("@WorkstationIP", sWorkstationIP),
                DbParam("@WorkstationHWID", sWorkstationHWID),
                DbParam("@AgentName", sAgentName),
                DbParam("@StartTime", tStart),
                DbParam("@EndTime", tEnd),
                DbParam("@SeatingType", nSeatingType),
                DbParam("@LocalPath", sLocalPath),
                DbParam("@Flags", nFlags),
                DbParam("@Lock", bLock.ToString()),
                DbParam("@SessionId", sSessionId)
                )
                > 0
            );
        }

        // Insert a new recording in db
        public static bool InsertRecording(string sRecordingId, string sSessionId)
        {
            // True when exactly the new row was inserted. Any SQL error, such as a duplicate
            // RecordingId, is printed by ExecSimpleQuery and reported as false.
            return (ExecSimpleQuery(
            "INSERT INTO dbo.tblRecording (RecordingId, SessionId) " +
            "VALUES (@RecordingId, @SessionId)",
            DbParam("@RecordingId", sRecordingId),
            DbParam("@SessionId", sSessionId))
            > 0
            );
        }

        // Insert a new recording in db using stored procedure
        public static bool sp_InsertRecording
            (
            string sRecordingId,
            string sSessionId
            )
        {
            // Same pattern as sp_InsertSession: false unless the procedure runs without throwing,
            // with the connection closed in finally.
            bool bStatus = false;

            SqlConnection con = new SqlConnection(ConnectionString);
            SqlCommand cmd = new SqlCommand();

            try
            {
                cmd.Connection = con;
                // Open Connection
                con.Open();

                // provide general command properties
                cmd.CommandText = "sp_InsertRecording";
                cmd.CommandType = CommandType.StoredProcedure;

                // pass parameters
                cmd.Parameters.AddWithValue("@RecordingId", sRecordingId);
                cmd.Parameters.AddWithValue("@SessionId", sSessionId);

                // execute the command
                cmd.ExecuteNonQuery();

                // Set only after execution returns, so a procedure that inserts nothing but raises
                // no error still yields true.
                bStatus = true;
            }
            catch (System.Exception err)
            {
                bStatus = false;
                Console.WriteLine(err.Message);
            }
            finally
            {
                // Close connection
                con.Close();
            }

            return bStatus;
        }

        // Delete sessions and recordings based on a specified filter
        public static void DeleteSessionWithRecordings(string sFilter, ref int nNumSessionsDeleted, ref int nNumRecordingsDeleted)
        {
            // Initialize
            nNumSessionsDeleted = 0;
            // Both counts are reset first, so an early return reports 0 for each.
            nNumRecordingsDeleted = 0;

            // Require minimum length
            if( sFilter.Trim().Length < 10 )
            {
                // Filters shorter than 10 characters after trimming delete nothing. For example,
                // "1=1" is 3 characters long and is refused.
                return; 
            }

            // Delete recordings
            string sQuery = "DELETE r FROM tblRecording AS r INNER JOIN tblSession as s ON r.SessionID = s.SessionId WHERE " + sFilter;
            // Recordings are deleted first, through the join to tblSession, so the filter can test
            // session columns through alias s. Running this after the session delete would leave
            // no session rows to join. The filter text is appended as written and must refer to
            // alias s.
            nNumRecordingsDeleted = ExecSimpleQuery(sQuery);

            // Delete sessions
            sQuery = "DELETE s FROM tblSession AS s WHERE " + sFilter;
            // Uses the same filter on tblSession alone, so it may reference only s columns, never
            // r. Each ExecSimpleQuery call has its own connection, which makes the two deletes
            // independent: if this one fails, the recordings stay deleted and nNumSessionsDeleted
            // is 0.
            nNumSessionsDeleted = ExecSimpleQuery(sQuery);

        }
    }
}
