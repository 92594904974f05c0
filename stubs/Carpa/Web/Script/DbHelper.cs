// Stand-in for Carpa's DbHelper: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Carpa.Web.Script
{
    /// <summary>
    /// One SQL Server session on the connection string it is made with. Parameters added with
    /// AddParameter/AddOutputParameter belong to the next statement and are cleared after it runs.
    /// </summary>
    public class DbHelper : IDisposable
    {
        private readonly SqlConnection connection;
        private readonly SqlCommand command;
        private SqlTransaction transaction;

        public DbHelper(string connectionString)
        {
            connection = new SqlConnection(connectionString);
            command = connection.CreateCommand();
        }

        public SqlConnection Connection
        {
            get { return connection; }
        }

        public SqlCommand Command
        {
            get { return command; }
        }

        /// <summary>When true, Select and SelectFirstRow give lower-case field names.</summary>
        public bool FieldNameToLower { get; set; }

        public bool HasBegunTransaction
        {
            get { return transaction != null; }
        }

        public void AddParameter(string name, object value)
        {
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        }

        public void AddOutputParameter(string name, object value)
        {
            SqlParameter parameter = command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            parameter.Direction = ParameterDirection.InputOutput;
            if (value == null || value is string)
            {
                parameter.Size = -1;
            }
        }

        public void BeginTransaction()
        {
            Open();
            transaction = connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            transaction.Commit();
            transaction = null;
        }

        public void RollbackTransaction()
        {
            transaction.Rollback();
            transaction = null;
        }

        public DataTable ExecuteSQL(string sql)
        {
            return Run(sql, CommandType.Text, Fill);
        }

        public DataTable[] ExecuteSQLEx(string sql)
        {
            return Run(sql, CommandType.Text, c =>
            {
                var set = new DataSet();
                new SqlDataAdapter(c).Fill(set);
                return set.Tables.Cast<DataTable>().ToArray();
            });
        }

        public int ExecuteNonQuerySQL(string sql)
        {
            return Run(sql, CommandType.Text, c => c.ExecuteNonQuery());
        }

        public object ExecuteScalerSQL(string sql)
        {
            return Run(sql, CommandType.Text, c => c.ExecuteScalar());
        }

        public int ExecuteIntSQL(string sql)
        {
            object value = ExecuteScalerSQL(sql);
            return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
        }

        /// <summary>The first row of the result, or null when there is none.</summary>
        public DataRow ExecuteFirstRowSQL(string sql)
        {
            DataTable table = ExecuteSQL(sql);
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        public DataRow ExecuteSingleRowSQL(string sql)
        {
            return ExecuteFirstRowSQL(sql);
        }

        public IHashObjectList Select(string sql)
        {
            var list = new HashObjectList();
            foreach (DataRow row in ExecuteSQL(sql).Rows)
            {
                list.Add(ToHashObject(row, FieldNameToLower));
            }
            return list;
        }

        /// <summary>The first row as an IHashObject, or null when there is none.</summary>
        public IHashObject SelectFirstRow(string sql)
        {
            DataRow row = ExecuteFirstRowSQL(sql);
            return row == null ? null : ToHashObject(row, FieldNameToLower);
        }

        public DataTable ExecuteProcedure(string procedureName)
        {
            return Run(procedureName, CommandType.StoredProcedure, Fill);
        }

        public void ExecuteNonQueryProcedure(string procedureName, IHashObject parameters)
        {
            IHashObject output;
            RunProcedure(procedureName, parameters, out output);
        }

        /// <summary>Runs the procedure with the added parameters and gives its return value.</summary>
        public int ExecuteReturnValueProcedure(string procedureName)
        {
            IHashObject output;
            return ExecuteOutputParameterProcedureAndReturnValue(procedureName, out output);
        }

        /// <summary>Runs the procedure with the added parameters and gives the output parameters by their added names.</summary>
        public IHashObject ExecuteOutputParameterProcedure(string procedureName)
        {
            IHashObject output;
            ExecuteOutputParameterProcedureAndReturnValue(procedureName, out output);
            return output;
        }

        /// <summary>
        /// Runs the procedure with the values of parameters (keys without "@") and gives its output
        /// parameters under the same keys.
        /// </summary>
        public IHashObject ExecuteOutputParameterProcedure(string procedureName, IHashObject parameters)
        {
            IHashObject output;
            RunProcedure(procedureName, parameters, out output);
            return output;
        }

        public int ExecuteOutputParameterProcedureAndReturnValue(string procedureName, out IHashObject output)
        {
            SqlParameter returnValue = command.Parameters.Add("@RETURN_VALUE", SqlDbType.Int);
            returnValue.Direction = ParameterDirection.ReturnValue;
            IHashObject result = new HashObject();
            Run(procedureName, CommandType.StoredProcedure, c =>
            {
                c.ExecuteNonQuery();
                foreach (SqlParameter p in c.Parameters)
                {
                    if (p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput)
                    {
                        result[p.ParameterName] = p.Value is DBNull ? null : p.Value;
                    }
                }
                return 0;
            });
            output = result;
            return returnValue.Value is int ? (int)returnValue.Value : 0;
        }

        public int ExecuteOutputParameterProcedureAndReturnValue(string procedureName, out IHashObject output, IHashObject parameters)
        {
            return RunProcedure(procedureName, parameters, out output);
        }

        /// <summary>
        /// Puts the values of a row under its column names, with DBNull as null.
        /// </summary>
        public static IHashObject DataRowToObject(DataRow row)
        {
            return ToHashObject(row, false);
        }

        public void Dispose()
        {
            if (transaction != null)
            {
                transaction.Dispose();
                transaction = null;
            }
            command.Dispose();
            connection.Dispose();
        }

        private static IHashObject ToHashObject(DataRow row, bool lowerNames)
        {
            IHashObject item = new HashObject();
            foreach (DataColumn column in row.Table.Columns)
            {
                object value = row[column];
                item[lowerNames ? column.ColumnName.ToLower() : column.ColumnName] = value is DBNull ? null : value;
            }
            return item;
        }

        private static DataTable Fill(SqlCommand c)
        {
            var table = new DataTable();
            new SqlDataAdapter(c).Fill(table);
            return table;
        }

        private void Open()
        {
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
        }

        /// <summary>
        /// Runs one statement with the parameters added so far, inside the open transaction if any,
        /// and clears the parameters afterwards.
        /// </summary>
        private T Run<T>(string text, CommandType type, Func<SqlCommand, T> execute)
        {
            try
            {
                Open();
                command.CommandText = text;
                command.CommandType = type;
                command.Transaction = transaction;
                return execute(command);
            }
            finally
            {
                command.Parameters.Clear();
            }
        }

        /// <summary>
        /// Runs a procedure whose parameters are read from the database; each takes the value of the
        /// key with its name (without "@", any case), inputs without a key keep their defaults.
        /// Output parameters come back under the caller's key, or their own name without "@".
        /// </summary>
        private int RunProcedure(string procedureName, IHashObject parameters, out IHashObject output)
        {
            IHashObject result = new HashObject();
            int returnValue = Run(procedureName, CommandType.StoredProcedure, c =>
            {
                c.Parameters.Clear();
                SqlCommandBuilder.DeriveParameters(c);
                var keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string key in parameters.Keys)
                {
                    keys[key.TrimStart('@')] = key;
                }
                foreach (SqlParameter p in c.Parameters.Cast<SqlParameter>().ToList())
                {
                    string key;
                    if (p.Direction == ParameterDirection.ReturnValue)
                    {
                        continue;
                    }
                    if (keys.TryGetValue(p.ParameterName.TrimStart('@'), out key))
                    {
                        p.Value = parameters[key] ?? DBNull.Value;
                    }
                    else if (p.Direction == ParameterDirection.Input)
                    {
                        c.Parameters.Remove(p);
                    }
                }
                c.ExecuteNonQuery();
                int value = 0;
                foreach (SqlParameter p in c.Parameters)
                {
                    string key;
                    if (p.Direction == ParameterDirection.ReturnValue)
                    {
                        value = p.Value is int ? (int)p.Value : 0;
                    }
                    else if (p.Direction != ParameterDirection.Input)
                    {
                        string name = p.ParameterName.TrimStart('@');
                        result[keys.TryGetValue(name, out key) ? key : name] = p.Value is DBNull ? null : p.Value;
                    }
                }
                return value;
            });
            output = result;
            return returnValue;
        }
    }
}
