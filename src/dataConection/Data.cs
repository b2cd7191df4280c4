/*
 * Static access layer for SQL Server through System.Data.SqlClient. Server, catalog, user and
 * password are cached in static fields and filled from ZhiBanCommon.Program.g_Data on first read.
 * Each query method builds its own connection string, opens a connection for that one call, and
 * closes it in finally. Overloads with params loginInfo can replace those settings by position for
 * a single call. A second group builds INSERT and UPDATE text from shared static buffers, so the
 * calls run in order: InitcomposeStr, then SetTxtValue, SetNumValue or SetValue per field, then
 * ComposetoStr. The class also runs ping.exe, edits the executable's .config appSettings, and
 * hashes text with MD5.
 */
using System;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Collections;
namespace dataConection
{
    public class Data
    {
        /// <summary>
        /// These four cache the connection settings; null means not loaded yet, so the matching
        /// getter tries again on its next read.
        /// </summary>
        private static string server;
        private static string dataBase;
        private static string username;
        private static string password;
        /// <summary>
        /// 0 stands for unset; the Timeout getter turns it into 5.
        /// </summary>
        private static int timeout = 0;
        public static string DataBase
        {
            get
            {
                // Loads the catalog once. It falls back to "dbzhiban" when g_Data gives null or ""
                // or reading it throws. Setting null forces a reload on the next read.
                if (dataBase == null)
                {
                    try
                    {
                        dataBase = ZhiBanCommon.Program.g_Data.Catalog;
                        if (dataBase == null || dataBase == "")
                        {
                            dataBase = "dbzhiban";
                        }
                    }
                    catch (Exception ex)
                    {
                        dataBase = "dbzhiban";
                    }
                }
                return dataBase;
            }
            set
            {
                dataBase = value;
            }
        }


        public static string Server
        {
            get
            {
                // There is no fallback here: if g_Data throws, server stays null, the next read
                // retries, and string concatenation puts an empty Data Source into the connection
                // string. UserName and Password below behave the same way.
                if (server == null)
                {
                    try
                    {
                        server = ZhiBanCommon.Program.g_Data.Server;
                    }
                    catch (Exception ex)
                    {

                    }
                }
                return server;
            }
            set
            {
                server = value;
            }
        }

        public static string UserName
        {
            get
            {
                if (username == null)
                {
                    try
                    {
                        username = ZhiBanCommon.Program.g_Data.UserName;
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return username;
            }
            set
            {
                username = value;
            }
        }

        public static string Password
        {
            get
            {
                if (password == null)
                {
                    try
                    {
                        password = ZhiBanCommon.Program.g_Data.Password;
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return password;
            }
            set
            {
                password = value;
            }
        }

        public static int Timeout
        {
            get
            {
                // Both 0 and a value set to 0 read back as 5. The result is used as the connection
                // timeout and as the command timeout, in seconds.
                if (timeout == 0)
                {
                    timeout = 5;
                }
                return timeout;
            }
            set
            {
                timeout = value;
            }
        }

        #region 非存储过程类方法
        /// <summary>
        /// 非存储过程方式执行sql语句
        /// </summary>
        public static bool ExecuteNoneQuery(string sql)
        {
            // Runs one statement using only the static settings. It either returns true or
            // rethrows the exception, so it never returns false.
            bool result = false;
            System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection();
            con.ConnectionString = "Persist Security Info=False;Integrated Security=False;User ID=" + UserName + ";Password=" + Password + ";Initial Catalog=" + DataBase + ";Data Source=" + Server + ";Connect Timeout=" + Timeout +";";
            System.Data.SqlClient.SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = Timeout;
            cmd.CommandText = sql;
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();
                result = true;
            }
            catch (Exception ex)
            { 
                throw(ex); 
            }
            finally
            {
                // The connection is closed only when Open succeeded. If Open failed there is
                // nothing to close.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }

            }
            return result;
        }
        /// <summary>
        /// 非存储过程方式执行一组Sql语句
        /// </summary>
        public static bool ExecuteNoneQueryMulti(ArrayList sqlArray)
        {
            // Runs every element's ToString() in list order inside one transaction. Any failure
            // rolls back all of them and rethrows. An empty list commits an empty transaction and
            // returns true.
            bool result = false;
            System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection();
            con.ConnectionString = "Persist Security Info=False;Integrated Security=False;User ID=" + UserName + ";Password=" + Password + ";Initial Catalog=" + DataBase + ";Data Source=" + Server + ";Connect Timeout=" + Timeout +";";
            System.Data.SqlClient.SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = Timeout;

            try
            {
                con.Open();
                cmd.Transaction = con.BeginTransaction();
                int count = sqlArray.Count;
                for (int i = 0; i < count; i++)
                {
                    cmd.CommandText = sqlArray[i].ToString();
                    cmd.ExecuteNonQuery();
                }
                cmd.Transaction.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                // Transaction is still null when Open or BeginTransaction threw before it was
                // assigned, so there is nothing to roll back.
                if (cmd.Transaction != null)
                {
                    cmd.Transaction.Rollback();
                }
                throw(ex);
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            };
            return result;
        }


        /// <summary>
        /// Runs only the values of ht in one transaction; the keys are ignored. Hashtable
        /// enumeration order is not insertion order, so the statements must not depend on running
        /// in a set order.
        /// </summary>
        public static bool ExecuteNoneQueryMulti(Hashtable ht)
        {
            bool result = false;
            System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection();
            con.ConnectionString = "Persist Security Info=False;Integrated Security=False;User ID=" + UserName + ";Password=" + Password + ";Initial Catalog=" + DataBase + ";Data Source=" + Server + ";Connect Timeout=" + Timeout +";";
            System.Data.SqlClient.SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = Timeout;

            try
            {
                con.Open();
                cmd.Transaction = con.BeginTransaction();
               
                foreach (DictionaryEntry di in ht)
                {

                    cmd.CommandText = di.Value + "";
                    cmd.ExecuteNonQuery();
                    
                }
                cmd.Transaction.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                if (cmd.Transaction != null)
                {
                    cmd.Transaction.Rollback();
                }
                throw (ex);
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            };
            return result;
        }

        /// <summary>
        /// 非存储过程方式执行多条sql语句（可变参数，参数为多条sql语句字符串）
        /// </summary>
        public static bool ExecuteNoneQueryMulti(params string[] sqls)
        {
            // The only overload that can return false: with no statements it returns false without
            // opening a connection. Otherwise it works like the ArrayList version.
            bool result = false;
            int count = sqls.Length;
            if(count>0)
            {
                System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection();
                con.ConnectionString = "Persist Security Info=False;Integrated Security=False;User ID=" + UserName + ";Password=" + Password + ";Initial Catalog=" + DataBase + ";Data Source=" + Server + ";Connect Timeout=" + Timeout + ";";
                System.Data.SqlClient.SqlCommand cmd = con.CreateCommand();
                cmd.CommandTimeout = Timeout;
                
                try
                {
                    con.Open();
                    cmd.Transaction = con.BeginTransaction();
                    for (int i = 0; i < count; i++)
                    {
                        cmd.CommandText = sqls[i];
                        cmd.ExecuteNonQuery();
                    }
                    cmd.Transaction.Commit();
                    result = true;
                }
                catch (Exception ex)
                {
                    if (cmd.Transaction != null)
                    {
                        cmd.Transaction.Rollback();
                    }
                    throw(ex);
                }
                finally
                {
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 返回DataSet
        /// </summary>
        public static DataSet GetDataSet(string sql, params string[] loginInfo)
        {
            // loginInfo positions are 0 server, 1 catalog, 2 user, 3 password, 4 timeout. An
            // absent or null position falls back to the static property. Example: {null,
            // "otherdb"} keeps Server but uses catalog otherdb, with the static user, password and
            // timeout.
            DataSet ds = null;
            int loginInfoCount = loginInfo.Length;
            System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection();
            con.ConnectionString = "Persist Security Info=False;Integrated Security=False;Data Source=" + ((loginInfoCount < 1 || loginInfo[0] == null) ? Server : loginInfo[0]) + ";Initial Catalog=" + ((loginInfoCount < 2 || loginInfo[1] == null) ? DataBase : loginInfo[1]) + ";User ID=" + ((loginInfoCount < 3 || loginInfo[2] == null) ? UserName : loginInfo[2]) + ";Password=" + ((loginInfoCount < 4 || loginInfo[3] == null) ? Password : loginInfo[3]) + ";Connect Timeout="+ ((loginInfoCount < 5 || loginInfo[4] == null) ? Timeout.ToString(): loginInfo[4]) + ";";
            System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(sql, con);
            // A given timeout string is used both for Connect Timeout and, through int.Parse, for
            // the command. A non-numeric value throws FormatException here, before any connection
            // is opened.
            da.SelectCommand.CommandTimeout = (loginInfoCount < 5 || loginInfo[4] == null) ? Timeout : int.Parse(loginInfo[4]);

            try
            {
                con.Open();
                ds = new DataSet();
                // Fill adds one table per result set the SQL returns, so a batch of several
                // SELECTs yields several tables.
                da.Fill(ds);
            }
            catch (Exception ex)
            {

                throw(ex);
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }

            }
            return ds;
        }


        /// <summary>
        /// 返回DataTable
        /// </summary>
        public static DataTable GetDataTable(string sql,params string[] loginInfo)
        {

            DataTable dt = null;

            // Returns the first table, or null when the SQL returned no result set.
            DataSet ds = GetDataSet(sql, loginInfo);

            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }

            return dt;
        }


        /// <summary>
        /// 返回第一个值(字符串方式)
        /// </summary>
        public static string GetOneResult(string sql, params string[] loginInfo)
        {

            // Returns the first column of the first row as text. It returns "" when there is no
            // table or no rows, and also for a database NULL, because DBNull.ToString() gives "".
            string result = "";

            DataTable dt = GetDataTable(sql, loginInfo);
            if (dt == null || dt.Rows.Count == 0)
                return "";
            result = dt.Rows[0][0].ToString();
            return result;
        }


        /// <summary>
        /// 执行非存储过程类型的sql语句
        /// </summary>
        public static bool ExecuteNoneQuery(string sql, params string[] loginInfo)
        {
            // Same as the single-argument ExecuteNoneQuery, but with the loginInfo overrides used
            // by GetDataSet. It returns true or rethrows.
            bool result = false;

            System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection();
            int loginInfoCount = loginInfo.Length;
            con.ConnectionString = "Persist Security Info=False;Integrated Security=False;Data Source=" + ((loginInfoCount < 1 || loginInfo[0] == null) ? Server : loginInfo[0]) + ";Initial Catalog=" + ((loginInfoCount < 2 || loginInfo[1] == null) ? DataBase : loginInfo[1]) + ";User ID=" + ((loginInfoCount < 3 || loginInfo[2] == null) ? UserName : loginInfo[2]) + ";Password=" + ((loginInfoCount < 4 || loginInfo[3] == null) ? Password : loginInfo[3]) + ";Connect Timeout=" + ((loginInfoCount < 5 || loginInfo[4] == null) ? Timeout.ToString() : loginInfo[4]) + ";";

            System.Data.SqlClient.SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = (loginInfoCount < 5 || loginInfo[4] == null) ? Timeout : int.Parse(loginInfo[4]);
            cmd.CommandText = sql;

            try
            {
                con.Open();
                cmd.ExecuteNonQuery();
                result = true;
            }
            catch (Exception ex)
            {
                throw(ex);
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }

            }
            return result;
        }

        /// <summary>
        /// 非存储过程方式执行一组sql语句(可变参数，参数为多个sql语句字符串)
        /// </summary>
        public static bool ExecuteNoneQueryMulti(ArrayList sqlArray,params string[] loginInfo)
        {
            // ArrayList batch with per-call settings: one transaction, list order, everything
            // rolled back on any failure.
            bool result = false;
            System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection();
            int loginInfoCount = loginInfo.Length;
            con.ConnectionString = "Persist Security Info=False;Integrated Security=False;Data Source=" + ((loginInfoCount < 1 || loginInfo[0] == null) ? Server : loginInfo[0]) + ";Initial Catalog=" + ((loginInfoCount < 2 || loginInfo[1] == null) ? DataBase : loginInfo[1]) + ";User ID=" + ((loginInfoCount < 3 || loginInfo[2] == null) ? UserName : loginInfo[2]) + ";Password=" + ((loginInfoCount < 4 || loginInfo[3] == null) ? Password : loginInfo[3]) + ";Connect Timeout=" + ((loginInfoCount < 5 || loginInfo[4] == null) ? Timeout.ToString() : loginInfo[4]) + ";";

            System.Data.SqlClient.SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = (loginInfoCount < 5 || loginInfo[4] == null) ? Timeout : int.Parse(loginInfo[4]);
            try
            {
                con.Open();
                cmd.Transaction = con.BeginTransaction();
                int count = sqlArray.Count;
                for (int i = 0; i < count; i++)
                {
                    cmd.CommandText = sqlArray[i].ToString();
                    cmd.ExecuteNonQuery();
                }
                cmd.Transaction.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                if (cmd.Transaction != null)
                {
                    cmd.Transaction.Rollback();
                }
                throw(ex);
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            };
            return result;
        }

        /// <summary>
        /// Hashtable batch with per-call settings. Values run in Hashtable enumeration order and
        /// keys are ignored.
        /// </summary>
        public static bool ExecuteNoneQueryMulti(Hashtable ht, params string[] loginInfo)
        {
            bool result = false;
            System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection();
            int loginInfoCount = loginInfo.Length;
            con.ConnectionString = "Persist Security Info=False;Integrated Security=False;Data Source=" + ((loginInfoCount < 1 || loginInfo[0] == null) ? Server : loginInfo[0]) + ";Initial Catalog=" + ((loginInfoCount < 2 || loginInfo[1] == null) ? DataBase : loginInfo[1]) + ";User ID=" + ((loginInfoCount < 3 || loginInfo[2] == null) ? UserName : loginInfo[2]) + ";Password=" + ((loginInfoCount < 4 || loginInfo[3] == null) ? Password : loginInfo[3]) + ";Connect Timeout=" + ((loginInfoCount < 5 || loginInfo[4] == null) ? Timeout.ToString() : loginInfo[4]) + ";";

            System.Data.SqlClient.SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = (loginInfoCount < 5 || loginInfo[4] == null) ? Timeout : int.Parse(loginInfo[4]);
            try
            {
                con.Open();
                cmd.Transaction = con.BeginTransaction();

                foreach (DictionaryEntry di in ht)
                {
                    cmd.CommandText = di.Value + "";
                    cmd.ExecuteNonQuery();
                }
                cmd.Transaction.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                if (cmd.Transaction != null)
                {
                    cmd.Transaction.Rollback();
                }
                throw (ex);
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            };
            return result;
        }

        #endregion

        #region 数据格式(执行insert,update)

        /// <summary>
        /// Clears all three buffers. Skipping this call carries fields from the previous statement
        /// into the next one, because the Set methods only append.
        /// </summary>
        public static void InitcomposeStr()
        {
            // 初始化操作
            composeStr = "";
            composeStrA = "";
            composeStrB = "";
        }

        /// <summary>
        /// composeStr holds the last statement built. composeStrA holds field names and composeStrB
        /// holds SQL value texts, each joined by '~' and paired by position. They are static, so
        /// every caller shares them.
        /// </summary>
        private static string composeStr = "";
        private static string composeStrA = "";
        private static string composeStrB = "";

        /// <summary>
        /// Adds one field with a text value. null, or "null" in any case, is appended bare as SQL
        /// NULL; any other value is wrapped in single quotes with inner quotes doubled. Example:
        /// ("name", "O'Neil") adds 'O''Neil'. Names and values must not contain '~', since
        /// ComposetoStr splits on it.
        /// </summary>
        public static void SetTxtValue(string value1, string value2)
        {
            // 设置字符值
            // Value1 字段 
            // Value2 字符值
            if (composeStrA != "")
            {
                composeStrA = composeStrA + "~" + value1;
            }
            else
            {
                composeStrA = value1;
            }
            if (value2 == null)
            {
                value2 = "null";
            }
            if(value2.ToLower()=="null")
            {
                if (composeStrB != "")
                {
                    composeStrB = composeStrB + "~" + value2 + " ";
                }
                else
                {
                    composeStrB = value2==null?"":value2;
                }
            }
            else
            {
                if (composeStrB != "")
                {
                    composeStrB = composeStrB + "~'" + value2.Replace("'", "''") + "' ";
                }
                else
                {
                    composeStrB = "'" + value2.Replace("'", "''") + "'";
                }

            }  
        }

        /// <summary>
        /// Adds one field with a number, appended unquoted in the double's default string form,
        /// e.g. 2 becomes "2".
        /// </summary>
        public static void SetNumValue(string value1, double value2)
        {
            // 设置数字值
            // Value1 字段 
            // Value2 数据值
            if (composeStrA != "")
            {
                composeStrA = composeStrA + "~" + value1;
            }
            else
            {
                composeStrA = value1;
            }
            if (composeStrB != "")
            {
                composeStrB = composeStrB + "~" + value2 + " ";
            }
            else
            {
                composeStrB = value2 + "";
            }
        }

        /// <summary>
        /// Adds a value unquoted after lowercasing all of it. "true" and "false" become 1 and 0, so
        /// text values must arrive already quoted, and their letters end up lowercased too.
        /// </summary>
        public static void SetValue(string value1, string value2)
        {
            // 不分类型数据处理,主要为服务连板码部分
            // Value1 字段 
            // Value2 数据值
            value2 = value2.ToLower();
            if (value2 == "false")
            {
                value2 = "0";
            }
            else if(value2 == "true")
            {
                value2 = "1";
            }
            if (composeStrA != "")
            {
                composeStrA = composeStrA + "~" + value1;
            }
            else
            {
                composeStrA = value1;
            }
            if (composeStrB != "")
            {
                composeStrB = composeStrB + "~" + value2 + " ";
            }
            else
            {
                composeStrB = value2;
            }
        }

        /// <summary>
        /// Splits both buffers on '~' and pairs the items by index. lb is matched
        /// case-insensitively. Any lb other than insert or update returns the previous composeStr
        /// unchanged. The buffers are not cleared. composeStrB needs at least as many items as
        /// composeStrA, or indexing strArryB throws.
        /// </summary>
        public static string ComposetoStr(string lb, string tablesName,string tj)
        {
            // 推进字符串
            // lb　类型　insert   update
            // tablesName　表名称
            // tj update 的基本条件
            string[] strArry, strArryB;
            string strUpdate = "";
            string strInsertA = "";
            string strInsertB = "";
            strArry = composeStrA.Split(new char[] { '~' });
            strArryB = composeStrB.Split(new char[] { '~' });
            int j;
            // Example: SetTxtValue("a","x") then SetNumValue("b",2) leave "a~b" and "'x'~2 ",
            // which give "insert into T ( a,b) values( 'x',2 ) ".
            if (lb.ToLower() == "insert")
            {
                for (j = 0; j < strArry.Length ; j++)
                {
                    // composestr 组装
                    if (strInsertA == "")
                    {
                        strInsertA = strArry[j] ;
                    }
                    else
                    {
                        strInsertA = strInsertA + "," + strArry[j] ;
                    }
                    if (strInsertB == "")
                    {
                        strInsertB = strArryB[j];
                    }
                    else
                    {
                        strInsertB = strInsertB + "," + strArryB[j];
                    }
                }
                composeStr = "insert into " + tablesName + " ( " 
                + strInsertA + ") values( " 
                + strInsertB + ") ";
            }
            else if (lb.ToLower() == "update")
            {
                // Builds "field=value" pairs, e.g. "update T set a='x',b=2 ". A where clause is
                // appended only when tj is not "".
                int  i;
                for (i = 0; i < strArry.Length; i++)
                {
                    if (strUpdate == "")
                    {
                        strUpdate = strArry[i] + "=" + strArryB[i];
                    }
                    else
                    {
                        strUpdate = strUpdate + "," + strArry[i] + "=" + strArryB[i];
                    }
                }
                composeStr = "update " + tablesName + " set " + strUpdate;
                if (tj != "")
                {
                    composeStr = composeStr + " where " + tj;
                }
            }
            return composeStr;
        }
        #endregion

        /// <summary>
        /// Runs ping.exe once (-n 1) with no window and reads all of its standard output, which
        /// waits until ping closes that stream. Phrases are checked in the order listed, and the
        /// first match picks a fixed status string. Because the phrases are English ping output,
        /// output in another language falls through and is returned as it came.
        /// </summary>
        public static string CmdPing(string strIp)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();//建立ping进程
            p.StartInfo.FileName = "ping.exe";
            p.StartInfo.Arguments = "-n 1 " + strIp;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();

            string result;
            string output = p.StandardOutput.ReadToEnd();//从输出流里读出ping的结果
            // "(0% loss)" is checked first, so a reply with zero loss wins even if other phrases
            // also appear.
            if (output.IndexOf("(0% loss)") != -1)
            {
                result = "连接";
            }
            else if (output.IndexOf("Destination host unreachable.") != -1)
            {
                result = "无法到达目的主机";
            }
            else if (output.IndexOf("Request timed out.") != -1)
            {
                result = "超时";
            }
            else if (output.IndexOf("Unknown host") != -1)
            {
                result = "无法解析主机";
            }
            else if (output.IndexOf(" request could not find host ") != -1)
            {
                result = "找不到主机" + strIp;
            }

            else
            {
                result = output;//以上条件都不满足则以原样输出
            }

            p.Close();
            return result;
        }

        /// <summary>
        /// 写AppSetting项
        /// </summary>
        /// <param name="key">配置项的键</param>
        /// <param name="val">配置项值</param>
        public static bool SaveAppsetting(string key, string val)
        {
            try
            {
                // Edits the file named after the executable with ".config" added. It updates the
                // value of the add element whose key matches, or appends a new add element under
                // configuration/appSettings, then saves. Any exception, such as a missing file, no
                // appSettings node, or a key with a single quote that breaks the XPath, gives
                // false.
                string assemblyPath = Application.ExecutablePath;
                FileInfo fi = new FileInfo(assemblyPath + ".config");
                XmlDocument doc = new XmlDocument();
                doc.Load(fi.FullName);

                XmlNode xn = doc.SelectSingleNode("configuration/appSettings/add[@key='" + key + "']");
                if (xn != null)
                {
                    xn.Attributes["value"].Value = val;
                }
                else
                {//如果不存在该元素，则创建一个新元素节点。
                    xn = doc.CreateElement("add");
                    XmlAttribute xaKey = doc.CreateAttribute("key");
                    xaKey.Value = key;

                    XmlAttribute xaValue = doc.CreateAttribute("value");
                    xaValue.Value = val;

                    xn.Attributes.Append(xaKey);
                    xn.Attributes.Append(xaValue);

                    doc.SelectSingleNode("configuration/appSettings").AppendChild(xn);
                }
                doc.Save(fi.FullName);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// 删除AppSetting项
        /// </summary>
        /// <param name="key">配置项的键</param>
        public static bool RemoveAppsetting(string key)
        {
            try
            {
                // The file is rewritten even when the key is absent, and true is returned in that
                // case too.
                string assemblyPath = Application.ExecutablePath;
                FileInfo fi = new FileInfo(assemblyPath + ".config");
                XmlDocument doc = new XmlDocument();
                doc.Load(fi.FullName);

                XmlNode xn = doc.SelectSingleNode("configuration/appSettings/add[@key='" + key + "']");
                if (xn != null)
                {
                    doc.SelectSingleNode("configuration/appSettings").RemoveChild(xn);
                }
                doc.Save(fi.FullName);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Hashes the bytes of Encoding.Default, which follows the system code page, so the same
        /// text can hash differently on other systems. It keeps bytes 4 through 11 of the 16-byte
        /// digest, and with the dashes removed the result is 16 uppercase hex characters.
        /// </summary>
        public static string GetMd5Str(string ConvertString)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            string result = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.Default.GetBytes(ConvertString)), 4, 8);
            result = result.Replace("-", "");
            return result;
        }

        /// <summary>
        /// 返回第一个值(字符串方式)
        /// </summary>
        public static string GetOneResult(string sql)
        {

            // Same as the loginInfo overload, using the static settings. A call with only sql
            // binds to this overload, not the params one, because C# prefers a form that needs no
            // params expansion.
            string result = "";

            DataTable dt = GetDataTable(sql);
            if (dt == null || dt.Rows.Count == 0)
                return "";
            result = dt.Rows[0][0].ToString();
            return result;
        }

        /// <summary>
        /// 返回DataTable
        /// </summary>
        public static DataTable GetDataTable(string sql)
        {

            // Returns the first result table, or null when the SQL returned none; CFpg's calls
            // with only sql resolve here.
            DataTable dt = null;

            DataSet ds = GetDataSet(sql);

            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }

            return dt;
        }


        /// <summary>
        /// 返回DataSet
        /// </summary>
        public static DataSet GetDataSet(string sql)
        {
            // Uses only the static settings. The connection is closed in finally whether Fill
            // succeeds or throws.
            DataSet ds = null;
            
            System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection();
            con.ConnectionString = "Persist Security Info=False;Integrated Security=False;User ID=" + UserName + ";Password=" + Password + ";Initial Catalog=" + DataBase + ";Data Source=" + Server + ";Connect Timeout=" + Timeout +";";
            System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(sql, con);
            da.SelectCommand.CommandTimeout = Timeout;

            try
            {
                con.Open();
                ds = new DataSet();
                da.Fill(ds);
            }
            catch (Exception ex)
            {

                throw(ex);
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }

            }
            return ds;
        }

    }
}
