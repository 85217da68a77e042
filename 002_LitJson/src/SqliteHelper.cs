/*
 * Wraps one SqliteConnection to a database file whose location depends on the platform, and builds
 * SQL text from string arrays for queries, inserts, updates, deletes and table creation. The
 * constructor opens the connection and closes it again to test it. After that, each public method
 * reopens the connection if it is closed, runs its statement through the shared dbCommand field
 * and closes the connection when done. The row-changing helpers get their SQL from a private
 * Get…CommandText method, send it through ExecuteNonQuery and report success as at least one
 * affected row. ValidTableIntegrity uses the table-existence check, the column listing and ALTER
 * TABLE together to bring a table up to a given set of columns.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System.Data;
using UnityEngine;

public class SqliteHelper : IDisposable
{
    #region Field

    /// <summary>
    /// The only connection, used by every method. It stays closed between calls, and
    /// CloseSqlConnection sets it to null, so every later call that reads its State would throw.
    /// </summary>
    private SqliteConnection dbConnection;
    /// <summary>
    /// Holds the command most recently created by any method. Each call overwrites it, and
    /// CloseSqlConnection disposes only the one held at that moment.
    /// </summary>
    private SqliteCommand dbCommand;

    #endregion Field

    #region Constructor

    /// <summary>
    /// 构造函数
    /// </summary>
    public SqliteHelper()
    {
        // The connection string is chosen from the running platform, and OpenDB then checks that
        // it can be opened.
        OpenDB(GetDBConnectionString());
    }

    #endregion Constructor

    #region Peopertity

    /// <summary>
    /// 数据库连接字符串
    /// </summary>
    public string DBConnectionString { get; private set; }

    #endregion Peopertity

    #region Method

    /// <summary>
    /// 连接数据库
    /// </summary>
    /// <param name="connectionString"></param>
    public void OpenDB(string connectionString)
    {
        // Opening and then closing straight away only tests the connection string. Any exception
        // is logged and not rethrown, so the object is still constructed when the database cannot
        // be opened.
        try
        {
            Log("数据库连接字符串：" + connectionString);
            // The string is stored before the connection is created, so the property holds the
            // attempted value even if opening fails.
            this.DBConnectionString = connectionString;
            dbConnection = new SqliteConnection(connectionString);
            dbConnection.Open();
            Log("数据库连接成功！");
            dbConnection.Close();
        }
        catch (Exception ex)
        {
            Log(ex.ToString());
        }
    }

    /// <summary>
    /// 获取数据库连接字符串
    /// </summary>
    /// <returns></returns>
    private string GetDBConnectionString()
    {
        string dbUri = string.Empty;
        // iOS and Android put the file under persistentDataPath and differ only in the
        // connection-string prefix. Every other platform, the editor included, uses a path
        // relative to the working directory.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            dbUri = "data source=" + Application.persistentDataPath + "/galrinixClient.db";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            dbUri = "URI=file:" + Application.persistentDataPath + "/galrinixClient.db";
        }
        else
        {
            dbUri = @"data source=Database/galrinixClient.db";
        }

        return dbUri;
    }

    /// <summary>
    /// 关闭数据库连接
    /// </summary>
    public void CloseSqlConnection()
    {
        // Each step checks for null first, so a second call only writes the log message again.
        if (dbCommand != null)
        {
            dbCommand.Dispose();
        }

        dbCommand = null;
        if (dbConnection != null && dbConnection.State != ConnectionState.Closed)
        {
            dbConnection.Close();
        }

        dbConnection = null;
        Log("关闭数据库连接!");
    }

    /// <summary>
    /// 执行sql
    /// </summary>
    /// <param name="commandText"></param>
    /// <returns></returns>
    public int ExecuteNonQuery(string commandText)
    {
        // The connection is opened only when it is needed and is closed after the statement. The
        // result is the number of rows the statement affected.
        if (dbConnection.State == ConnectionState.Closed){
            dbConnection.Open();
        }
        
        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = commandText;
        int result = dbCommand.ExecuteNonQuery();

        dbConnection.Close();
        
        return result;
    }

    /// <summary>
    /// 通过事务执行多个语句
    /// </summary>
    /// <param name="commandTexts"></param>
    public void ExecuteNonQueryByTrans(string[] commandTexts)
    {
        // An empty array does nothing at all and does not even open the connection.
        if (commandTexts.Length > 0)
        {
            if (dbConnection.State == ConnectionState.Closed)
            {
                dbConnection.Open();
            }

            // All statements share one transaction and one command. The first statement that fails
            // ends the loop and rolls back the whole batch. Only the message is logged and nothing
            // is returned, so the caller cannot tell whether the batch succeeded.
            SqliteTransaction sqlTrans = dbConnection.BeginTransaction();
            try
            {
                dbCommand = dbConnection.CreateCommand();
                foreach (string command in commandTexts)
                {
                    dbCommand.CommandText = command;
                    dbCommand.ExecuteNonQuery();
                }
                sqlTrans.Commit();
            }
            catch (Exception ex)
            {
                Log(ex.Message);
                sqlTrans.Rollback();
            }
            finally
            {
                // Runs after both the commit and the rollback, so the connection is closed either
                // way.
                dbConnection.Close();
            }
        }
    }

    /// <summary>
    /// 根据SQL读取数据集
    /// </summary>
    /// <param name="commandText"></param>
    /// <returns></returns>
    public SqliteDataReader Query(string commandText)
    {
        // The connection stays open on return because the reader still needs it. QueryDataTable
        // and GetColumnNames close it themselves once they have read what they need.
        if (dbConnection.State == ConnectionState.Closed)
        {
            dbConnection.Open();
        }

        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = commandText;
        SqliteDataReader dataReader = dbCommand.ExecuteReader();

        return dataReader;
    }

    /// <summary>
    /// 根据SQL返回数据集合
    /// </summary>
    /// <param name="commandText"></param>
    /// <returns></returns>
    public DataTable QueryDataTable(string commandText)
    {
        DataTable dataTable = new DataTable();
        SqliteDataReader reader = Query(commandText);

        // When there are no rows, no columns are added either, so an empty result is a DataTable
        // with zero columns.
        if (reader.HasRows)
        {
            // Columns take the reader's field names and CLR types. Values are then copied by
            // position, so column i of the table always holds field i of each row.
            for (int i = 0; i < reader.VisibleFieldCount; i++)
            {
                DataColumn column = new DataColumn(reader.GetName(i), reader.GetFieldType(i));
                dataTable.Columns.Add(column);
            }

            while (reader.Read())
            {
                DataRow dataRow = dataTable.NewRow();
                for (int i = 0; i < reader.VisibleFieldCount; i++)
                {
                    dataRow[i] = reader.GetValue(i);
                }

                dataTable.Rows.Add(dataRow);
            }
        }
        // Closes the connection that Query left open.
        dbConnection.Close();

        return dataTable;
    }

    /// <summary>
    /// 根据SQL返回数据集合
    /// </summary>
    /// <param name="tableName">表名称</param>
    /// <param name="items">要查询的列名称数组</param>
    /// <param name="whereNames">Where条件的列名称数组</param>
    /// <param name="operations">Where条件操作符数组</param>
    /// <param name="whereValues">Where条件的列值数组</param>
    /// <returns></returns>
    public DataTable QueryDataTable(string tableName, string[] items, string[] whereNames, string[] operations, string[] whereValues)
    {
        string commandText = string.Empty;
        string itemText = string.Empty;
        string whereText = string.Empty;

        // A null or empty items array selects every column.
        if (items == null || items.Length == 0)
        {
            itemText = "*";
        }
        else
        {
            itemText = string.Join(", ", items);
        }

        //确保whereNames、operations和whereValues长度相等
        if (whereNames != null && (operations == null || whereValues == null || (whereNames.Length != operations.Length) || (operations.Length != whereValues.Length)))
        {
            Debug.Log("查询语句查询条件错误：col.Length != operation.Length != values.Length 或者查询语句无where部分");
            commandText = string.Format("Select {0} from {1}", itemText, tableName);
        }
        else if (whereNames == null || whereNames.Length == 0)
        {
            commandText = string.Format("Select {0} from {1}", itemText, tableName);
        }
        else
        {
            List<string> whereItems = new List<string>();
            for (int i = 0; i < whereNames.Length; i ++)
            {
                // Each value is put in single quotes with any inner quote doubled, so it's becomes
                // 'it''s', and a null value becomes ''. Names {"level","name"}, operations
                // {">","="} and values {"3","abc"} give where level > '3' and name = 'abc'.
                string whereValue = whereValues[i] == null ? null : whereValues[i].Replace("'", "''");
                whereItems.Add(string.Format("{0} {1} '{2}'", whereNames[i], operations[i], whereValue));
            }

            whereText = string.Join(" and ", whereItems.ToArray());
            commandText = string.Format("Select {0} from {1} where {2}", itemText, tableName, whereText);
        }

        return QueryDataTable(commandText);
    }

    /// <summary>
    /// 数据库插入
    /// </summary>
    /// <param name="commandText"></param>
    /// <returns></returns>
    public bool InsertInfoToDB(string commandText)
    {
        // Returns true only when at least one row was affected. SQL errors from ExecuteNonQuery
        // are not caught here.
        int rows = ExecuteNonQuery(commandText);

        return rows >= 1;
    }

    /// <summary>
    /// 数据库插入
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="names"></param>
    /// <param name="values"></param>
    public bool Insert(string tableName, string[] names, string[] values)
    {
        return InsertInfoToDB(GetInsertCommandText(tableName, names, values));
    }

    private string GetInsertCommandText(string tableName, string[] names, string[] values)
    {
        string commandText = string.Empty;
        // On null or mismatched arrays only a log line is written, and the empty command text is
        // still passed on to InsertInfoToDB.
        if (names == null || values == null || names.Length != values.Length)
        {
            Log("插入表【" + tableName + "】语句存在问题请检查【字段/值为空 或者 字段长度不等于值长度】");
        }
        else
        {
            // Values are joined exactly as given, without quotes, so text values must carry their
            // own SQL quotes. For example, names {"id","name"} and values {"1","'abc'"} give
            // INSERT INTO t (id,name) values (1,'abc').
            commandText = string.Format("INSERT INTO {0} ({1}) values ({2})", tableName, string.Join(",", names), string.Join(",", values));
        }
        return commandText;
    }

    /// <summary>
    /// 更新数据
    /// </summary>
    /// <param name="commandText"></param>
    /// <returns></returns>
    public bool Update(string commandText)
    {
        // Success means at least one row matched and changed. An UPDATE that matches no row
        // returns false.
        int rows = ExecuteNonQuery(commandText);

        return rows >= 1;
    }

    /// <summary>
    /// 更新数据
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="names"></param>
    /// <param name="values"></param>
    /// <param name="whereNames"></param>
    /// <param name="whereValues"></param>
    /// <returns></returns>
    public bool Update(string tableName, string[] names, string[] values, string[] whereNames, string[] whereValues)
    {
        return Update(GetUpdateCommandText(tableName, names, values, whereNames, whereValues));
    }

    /// <summary>
    /// The value arrays and the WHERE arrays are checked separately. Either failure only logs a
    /// message and returns the empty string.
    /// </summary>
    private string GetUpdateCommandText(string tableName, string[] names, string[] values, string[] whereNames, string[] whereValues)
    {
        string commandText = string.Empty;
        if (names == null || values == null || names.Length != values.Length)
        {
            Log("更新表【" + tableName + "】语句存在问题请检查【字段/值为空 或者 字段长度不等于值长度】");
        }
        else if (whereNames == null || whereValues == null || whereNames.Length != whereValues.Length)
        {
            Log("更新表【" + tableName + "】语句存在问题请检查【Where字段/Where值为空 或者 Where字段长度不等于Where值长度】");
        } else
        {
            // SET items are separated by ", " and WHERE items by " and ". Neither part quotes its
            // values, unlike the WHERE values in QueryDataTable.
            string setQueleText = GetEquleText(", ", names, values);

            string whereQueleText = GetEquleText(" and ", whereNames, whereValues);

            commandText = string.Format("UPDATE {0} SET {1} where {2}", tableName, setQueleText, whereQueleText);
        }
        return commandText;
    }

    /// <summary>
    /// Pairs names[i] with values[i] by index, so callers must first check that both arrays are
    /// non-null and of equal length. Names {"a","b"}, values {"1","2"} and the separator " and "
    /// give "a = 1 and b = 2".
    /// </summary>
    private string GetEquleText(string separator, string[] names, string[] values)
    {
        List<string> equles = new List<string>();
        for (int i = 0; i < names.Length; i ++)
        {
            equles.Add(string.Format("{0} = {1}", names[i], values[i]));
        }

        return string.Join(separator, equles.ToArray());
    }

    /// <summary>
    /// 删除数据
    /// </summary>
    /// <param name="commandText"></param>
    /// <returns></returns>
    public bool Delete(string commandText)
    {
        int rows = ExecuteNonQuery(commandText);

        return rows >= 1;
    }

    /// <summary>
    /// 删除数据
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="whereNames"></param>
    /// <param name="whereValues"></param>
    /// <returns></returns>
    public bool Delete(string tableName, string[] whereNames, string[] whereValues)
    {
        // Runs whatever GetDeleteCommandText returns, including the empty string when the WHERE
        // arrays fail the check.
        return Delete(GetDeleteCommandText(tableName, whereNames, whereValues));
    }

    private string GetDeleteCommandText(string tableName, string[] whereNames, string[] whereValues)
    {
        string commandText = string.Empty;
        if (whereNames == null || whereValues == null || whereNames.Length != whereValues.Length)
        {
            Log("删除表内容【" + tableName + "】语句存在问题请检查【Where字段/Where值为空 或者 Where字段长度不等于Where值长度】");
        }
        else
        {
            // The WHERE pairs come from GetEquleText, so values are inserted exactly as given,
            // without quotes.
            commandText = string.Format("DELETE FROM {0} WHERE {1}", tableName, GetEquleText(" and ", whereNames, whereValues));
        }

        return commandText;
    }

    /// <summary>
    /// 获取表中最大ID
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="keyName"></param>
    /// <returns></returns>
    public object GetMaxID(string tableName, string keyName)
    {
        // The scalar is returned as it comes back, so an empty table, where MAX is NULL, yields
        // DBNull rather than a number.
        string commandText = string.Format("Select Max({0}) From {1}", keyName, tableName);

        // Opens the connection unless it is already Open, where the other methods test only for
        // Closed.
        if (dbConnection.State != ConnectionState.Open)
        {
            dbConnection.Open();
        }

        dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = commandText;
        object obj = dbCommand.ExecuteScalar();
        dbConnection.Close();

        return obj;
    }

    /// <summary>
    /// 创建表，可直接调用完成创建表语句
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="columnNames"></param>
    /// <param name="columnTypes"></param>
    /// <returns></returns>
    public int CreateTable(string tableName, string[] columnNames, string[] columnTypes)
    {
        // The first column is written without a leading comma and the rest with one, so
        // columnNames must hold at least one entry. Names {"id","name"} and types
        // {"INTEGER","TEXT"} give CREATE TABLE IF NOT EXISTS t (id INTEGER, name TEXT).
        if (columnNames.Length != columnTypes.Length)
        {
            throw new SqliteException("columns.Length != colType.Length");
        }

        string commandText = "CREATE TABLE IF NOT EXISTS " + tableName + " (" + columnNames[0] + " " + columnTypes[0];

        for (int i = 1; i < columnNames.Length; i++)
        {
            commandText += ", " + columnNames[i] + " " + columnTypes[i];
        }
        commandText += ")";

        return ExecuteNonQuery(commandText);
    }

    /// <summary>
    /// 创建带有唯一键约束的表
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="keyColumnNames"></param>
    /// <param name="columnNames"></param>
    /// <returns></returns>
    public int CreateTableWithKey(string tableName, string[] keyColumnNames, string[] columnNames)
    {
        // Only the case where both arrays are empty is rejected; either one may be empty on its
        // own.
        if (columnNames.Length == 0 && keyColumnNames.Length == 0)
        {
            throw new SqliteException(string.Format("校验表：{0} 无数据列和主键列", tableName));
        }

        List<string> columns = new List<string>();

        // Every column is TEXT. Key columns are also NOT NULL and together form one UNIQUE
        // constraint named pk_ plus the table name; keys {"a","b"} on table t give CONSTRAINT
        // 'pk_t' UNIQUE ('a' , 'b').
        foreach(string keyCol in keyColumnNames)
        {
            columns.Add(string.Format("'{0}' TEXT NOT NULL", keyCol));
        }

        foreach (string col in columnNames)
        {
            columns.Add(string.Format("'{0}' TEXT", col));
        }

        if (keyColumnNames.Length > 0)
        {
            columns.Add(string.Format("CONSTRAINT 'pk_{0}' UNIQUE ('{1}')", tableName, string.Join("' , '", keyColumnNames)));
        }

        // Because of IF NOT EXISTS, a table that already exists is left as it is, even if its
        // columns differ.
        string commandText = string.Format("CREATE TABLE IF NOT EXISTS {0} ({1})", tableName, string.Join(", ", columns.ToArray()));

        return ExecuteNonQuery(commandText);
    }

    /// <summary>
    /// 创建表，直接传入SQL创建表的完整语句
    /// </summary>
    /// <param name="commandText"></param>
    /// <returns></returns>
    public int CreateTable(string commandText)
    {
        return ExecuteNonQuery(commandText);
    }

    /// <summary>
    /// 删除指定表
    /// </summary>
    /// <param name="tableName">delete table name</param>
    /// <returns></returns>
    public int DeleteTableByName(string tableName)
    {
        string commandText = string.Format("DROP TABLE IF EXISTS {0}", tableName);
        return ExecuteNonQuery(commandText);
    }

    /// <summary>
    /// Creates the table when it is missing. Otherwise it adds each missing key or data column as
    /// TEXT and never removes or retypes an existing column. A key column added here gets neither
    /// NOT NULL nor the UNIQUE constraint that CreateTableWithKey would give it.
    /// </summary>
    public void ValidTableIntegrity(string tableName, string keyColumnName, string[] columnNames)
    {
        if (columnNames.Length == 0 && string.IsNullOrEmpty(keyColumnName))
        {
            throw new SqliteException(string.Format("校验表：{0} 无数据列和主键列", tableName));
        }

        if (!CheckTableIsExsits(tableName))
        {
            CreateTableWithKey(tableName, new string[] { keyColumnName }, columnNames);
        }
        else
        {
            // The column list is read once, before any ALTER, so a name that appears twice in
            // columnNames is added twice.
            List<string> currentCloumnNames = GetColumnNames(tableName);
            if (!currentCloumnNames.Contains(keyColumnName))
            {
                //数据库的表中没有该列时添加该列
                string comnadText = string.Format("ALTER TABLE {0} Add '{1}' TEXT", tableName, keyColumnName);
                ExecuteNonQuery(comnadText);
            }

            for (int i = 0; i < columnNames.Length; i ++)
            {
                if (currentCloumnNames.Contains(columnNames[i]))
                {
                    continue;
                }

                //数据库的表中没有该列时添加该列
                string comnadText = string.Format("ALTER TABLE {0} Add '{1}' TEXT", tableName, columnNames[i]);
                ExecuteNonQuery(comnadText);
            }
        }
    }

    /// <summary>
    /// 验证表是否存在，存在返回true，不存在则返回false
    /// </summary>
    /// <param name="tableName"></param>
    /// <returns></returns>
    private bool CheckTableIsExsits(string tableName)
    {
        if (dbConnection.State == ConnectionState.Closed)
        {
            dbConnection.Open();
        }

        dbCommand = dbConnection.CreateCommand();
        // Here the table name is bound as a parameter, while the other methods write names
        // straight into the SQL text. SQLite keeps at most one table of a given name, so the count
        // is either 0 or 1.
        dbCommand.CommandText = "SELECT COUNT(*) FROM sqlite_master where type='table' and name=@tableName";
        dbCommand.Parameters.Add(new SqliteParameter("@tableName", tableName));
        object obj = dbCommand.ExecuteScalar();

        dbConnection.Close();

        return Convert.ToInt32(obj) == 1;
    }

    /// <summary>
    /// 获取表的所有列字段
    /// </summary>
    /// <param name="tableName"></param>
    /// <returns></returns>
    private List<string> GetColumnNames(string tableName)
    {
        // Takes the names from the reader's schema without reading any row, so this works for an
        // empty table too.
        string commandText = string.Format("select * from {0}", tableName);
        SqliteDataReader reader = Query(commandText);

        List<string> columnNames = new List<string>();

        for (int i = 0; i < reader.FieldCount; i++)
        {
            columnNames.Add(reader.GetName(i));
        }

        dbConnection.Close();

        return columnNames;
    }

    /// <summary>
    /// 日志输出
    /// </summary>
    /// <param name="message"></param>
    private void Log(string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// Disposing goes through CloseSqlConnection, so the end of a using block leaves the command
    /// disposed and the connection set to null.
    /// </summary>
    public void Dispose()
    {
        CloseSqlConnection();
    }

    #endregion Method
}
