/*
 * Wraps ADO.NET access to MySQL and SQL Server in paired methods that take a connection from the
 * caller, plus a few WinForms helpers that bind query results to grids and combo boxes. Most
 * methods open the connection if it is not already open, run one query, command, transaction or
 * stored procedure, then dispose the command or adapter and close the connection in a finally
 * block, so the same connection object can be passed to call after call. Most failures become
 * sentinel results rather than exceptions: null for data sets and tables, -99 for commands, "0"
 * for single fields and false for checks and transactions, and some paths also show the error
 * through ShowMsg. The grid and combo box helpers sit on top of ReturnDS and ReturnSqlDS, and
 * LoadProc and LoadProcSql feed AddComBox and AddComBoxSql.
 */
using System;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Bramelia.Utils
{
    /// <summary>
    /// Holds no state of its own; connections belong to the caller, and most methods close them
    /// before returning even if they were open on entry.
    /// </summary>
    public class DbUtils
    {
        /// <summary>
        /// 返回DataSet
        /// </summary>
        /// <param name="_sql"></param>
        /// <returns></returns>
        public DataSet ReturnDS(string _sql, MySqlConnection tcon)
        {
            DataSet ds = null;
            MySqlDataAdapter _ad = null;

            // Opens the caller's connection if needed; a failed open is reported only by the
            // boolean, which is not used here, and any error that follows from Fill is caught
            // below and gives null.
            OpenMysqlCn(tcon);

            try
            {
                _ad = new MySqlDataAdapter(_sql, tcon);
                ds = new DataSet();
                // Fill adds one DataTable for each result set the SQL returns, so a batch of
                // several SELECTs yields several tables, while DisPlayRd and AddComBox use only
                // Tables[0].
                _ad.Fill(ds);
                if (ds.Tables.Count == 0)
                {
                    // No result set and a caught exception both return null.
                    return null;
                }
            }
            catch (Exception)
            {
                // Errors are swallowed without a message, unlike ReturnSqlDS, so the caller sees
                // only null and cannot tell a failed query from an empty one.
                ds = null;
                _ad.Dispose();
                tcon.Close();
            }
            finally
            {
                // Runs on every exit, including the early null return above, so the connection is
                // closed even when it was already open on entry.
                _ad.Dispose();
                tcon.Close();
            }
            return ds;
        }

        /// <summary>
        /// Errors are shown in a message box and null is returned, as it is when no tables are
        /// filled.
        /// </summary>
        public DataSet ReturnSqlDS(string _sql, SqlConnection tcon)
        {
            DataSet ds = null;
            SqlDataAdapter _ad = null;
            // Same flow as ReturnDS but for SQL Server; the boolean from OpenSqlCn is not used, so
            // a connection that fails to open shows up as an error from Fill.
            OpenSqlCn(tcon);
            try
            {
                _ad = new SqlDataAdapter(_sql, tcon);
                ds = new DataSet();
                _ad.Fill(ds);
                if (ds.Tables.Count == 0)
                {
                    return null;
                }
            }
            catch(Exception e)
            {
                // e.ToString() gives the exception type and stack trace as well as the message.
                ShowMsg("异常信息为："+e.ToString());
                ds = null;
            }
            finally
            {
                _ad.Dispose();
                tcon.Close();
            }
            return ds;
        }

        /// <summary>   MYSQL 数据库连接
        /// 
        /// </summary>
        public bool OpenMysqlCn(MySqlConnection tcon)
        {
            // Any state other than Open, including Closed and Broken, leads to an open attempt; a
            // connection that is already open is left as it is and reported as true.
            if (tcon.State != ConnectionState.Open)
            {
                try
                {
                    tcon.Open();
                }
                catch
                {
                    // The connection is closed after a failed open so that a later call starts
                    // from the Closed state; the exception itself is discarded.
                    tcon.Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// SQL 数据库连接
        /// </summary>
        /// <param name="tcon"></param>
        /// <returns></returns>
        public bool OpenSqlCn(SqlConnection tcon)
        {
            // Mirror of OpenMysqlCn for SqlConnection: true when the connection is open or was
            // opened, false after a failed open, with the connection closed.
            if (tcon.State != ConnectionState.Open)
            {
                try
                {
                    tcon.Open();
                }
                catch
                {
                    tcon.Close();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取数据库连接对象
        /// </summary>
        /// <param name="strCon"></param>
        /// <returns></returns>
        public MySqlConnection Con(string strCon)
        {
            // Only constructs the connection; it is not opened here, and the methods that take it
            // open it when needed.
            return new MySqlConnection(strCon);
        }

        /// <summary>
        /// sqlserver连接方式
        /// </summary>
        /// <param name="strCon"></param>
        /// <returns></returns>
        public SqlConnection SqlCon(string strCon)
        {
            return new SqlConnection(strCon);
        }

        /// <summary>
        /// 执行MYSQL事务
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="tcon"></param>
        /// <returns></returns>
        public bool ExeTranByMysql(System.Collections.ArrayList _sql, MySqlConnection tcon)
        {
            bool flag = true;
            // Unlike most methods, the open happens outside any try, so a failure to open, or to
            // begin the transaction below, is thrown to the caller instead of producing false.
            if (tcon.State != ConnectionState.Open)
            {
                tcon.Open();
            }
            MySqlCommand cmd = new MySqlCommand();
            // A CommandTimeout of 0 means no time limit, so a long batch is not cut off by the
            // client.
            cmd.CommandTimeout = 0;
            // One transaction covers every statement in the list; the single command object is
            // reused, and only its text changes for each statement.
            MySqlTransaction tx = tcon.BeginTransaction();
            cmd.Connection = tcon;
            cmd.Transaction = tx;
            try
            {
                // Each element is cast to string as it is read; an element that is not a string
                // throws inside the try and rolls back like a failing statement.
                foreach (string str in _sql)
                {
                    // Empty strings are skipped, so a list of "UPDATE a ...", "" and "DELETE b
                    // ..." runs two statements.
                    if (str != "" || !string.IsNullOrEmpty(str))
                    {
                        cmd.CommandText = str;
                        cmd.ExecuteNonQuery();
                    }
                }
                // Commit is reached only when every statement succeeded; an exception from any
                // statement lands in the catch, which rolls back the whole list and returns false.
                tx.Commit();
            }
            catch
            {
                flag = false;
                tx.Rollback();
            }
            finally
            {
                cmd.Dispose();
                // The connection is closed after commit or rollback, whatever its state on entry.
                tcon.Close();
            }

            return flag;
        }

        /// <summary>
        /// sqlserver事务
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="tcon"></param>
        /// <returns></returns>
        public bool ExeTranByMsSql(System.Collections.ArrayList _sql, SqlConnection tcon)
        {
            // Same transaction flow as ExeTranByMysql for SQL Server: all non-empty statements
            // commit together or none do, and the result is false after a rollback.
            bool flag = true;
            if (tcon.State != ConnectionState.Open)
            {
                tcon.Open();
            }
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = 0;
            SqlTransaction tx = tcon.BeginTransaction();
            cmd.Connection = tcon;
            cmd.Transaction = tx;
            try
            {
                foreach (string str in _sql)
                {
                    if (str != "" || !string.IsNullOrEmpty(str))
                    {
                        cmd.CommandText = str;
                        cmd.ExecuteNonQuery();
                    }
                }
                tx.Commit();
            }
            catch
            {
                flag = false;
                tx.Rollback();
            }
            finally
            {
                cmd.Dispose();
                tcon.Close();
            }

            return flag;
        }

        /// <summary>
        /// 执行MYSQL 命令
        /// </summary>
        /// <param name="_sql"></param>
        /// <returns></returns>
        public int ExeMySql(string _sql, MySqlConnection tcon)
        {
            // Returns the affected-row count from ExecuteNonQuery, or -99 on any error; here the
            // open sits inside the try, so a connection that will not open also gives -99.
            int ret = -1;
            MySqlCommand _cmd = null;
            try
            {
                if (tcon.State != ConnectionState.Open)
                {
                    tcon.Open();
                }
                _cmd = new MySqlCommand(_sql, tcon);
                ret = _cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                ret = -99;
            }
            finally
            {
                // _cmd is still null when the open fails, so it is checked before being disposed.
                if (_cmd != null)
                {
                    _cmd.Dispose();
                }
                tcon.Close();
            }
            return ret;
        }


        /// <summary>
        /// 执行MSSQL SERVER 命令
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="tcon"></param>
        /// <returns></returns>
        public int ExeMsSql(string _sql, SqlConnection tcon)
        {
            // Same contract as ExeMySql: the count from ExecuteNonQuery, or -99 when opening or
            // executing throws.
            int ret = -1;
            SqlCommand _cmd = null;
            try
            {
                _cmd = new SqlCommand(_sql, tcon);
                if (tcon.State != ConnectionState.Open)
                {
                    tcon.Open();
                }
                ret = _cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                ret = -99;
            }
            finally
            {
                _cmd.Dispose();
                tcon.Close();
            }
            return ret;
        }
        /// <summary>
        /// md5--16位加密
        /// </summary>
        /// <param name="smd5"></param>
        /// <returns></returns>
        public String Smd5(string smd5)
        {
            // Hashes the ASCII bytes of the input with MD5 and turns the 16 hash bytes back into
            // text by ASCII decoding, one character per byte, so the result is 16 characters long
            // and not a hex string.
            var md5 = new MD5CryptoServiceProvider();
            return Encoding.ASCII.GetString(md5.ComputeHash(Encoding.ASCII.GetBytes(smd5)));
        }


        /// <summary>
        /// 返回某个字段 - mysql
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="rField"></param>
        /// <param name="tcon"></param>
        /// <returns></returns>
        public string ReturnFieldByMySql(string _sql, string rField, MySqlConnection tcon)
        {
            // Reads the named column of the first row only; "0" stands for no row and for any
            // error, so a field whose value is "0" cannot be told apart from those cases.
            string str = "0";
            MySqlDataReader rd = null;
            MySqlCommand _cmd = null;
            // The open is outside the try, so a failure to open reaches the caller instead of
            // returning "0".
            if (tcon.State != ConnectionState.Open)
            {
                tcon.Open();
            }
            try
            {
                _cmd = new MySqlCommand(_sql, tcon);
                rd = _cmd.ExecuteReader();
                if (rd.Read() && rd != null)
                {
                    // A database NULL comes back as an empty string, because DBNull.ToString gives
                    // ""; a column name that is not in the result throws and is caught below.
                    str = rd[rField].ToString();
                }
                else
                    str = "0";
            }
            catch (Exception ex)
            {
                // The error is shown before the finally block closes the reader and the
                // connection, so both stay open until the box is dismissed.
                this.ShowMsg(ex.ToString());
                return "0";
            }
            finally
            {
                if (rd != null)
                {
                    rd.Close();
                }
                _cmd.Dispose();
                tcon.Close();
            }
            return str;
        }


        /// <summary>
        /// 返回某个字段 - mssql server
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="rField"></param>
        /// <param name="tcon"></param>
        /// <returns></returns>
        public string ReturnFieldByMsSql(string _sql, string rField, SqlConnection tcon)
        {
            // Same lookup as ReturnFieldByMySql for SQL Server, except that errors return "0"
            // without any message.
            string str = "0";
            SqlDataReader rd = null;
            SqlCommand _cmd = null;
            if (tcon.State != ConnectionState.Open)
            {
                tcon.Open();
            }
            try
            {
                _cmd = new SqlCommand(_sql, tcon);
                rd = _cmd.ExecuteReader();
                if (rd.Read() && rd != null)
                {
                    str = rd[rField].ToString();
                }
                else
                    str = "0";
            }
            catch (Exception)
            {
                return "0";
            }
            finally
            {
                if (rd != null)
                {
                    rd.Close();
                }
                _cmd.Dispose();
                tcon.Close();
            }
            return str;
        }

        /// <summary>
        /// 消息对话框
        /// </summary>
        /// <param name="vStr"></param>
        /// <returns></returns>
        public void ShowMsg(string vStr)
        {
            // MessageBox.Show blocks the calling thread until the user dismisses the box, so every
            // catch block that calls this waits here before its finally block runs.
            MessageBox.Show(vStr);
        }


        /// <summary>
        /// 返回单号
        /// </summary>
        /// <param name="vIO"></param>
        /// <returns></returns>
        public string ReturnBillNoByMySql(string procedurename, string vIO, MySqlConnection tcon)
        {
            // Returned when the output parameter comes back null.
            String vbillno = "000";
            OpenMysqlCn(tcon);
            // procedurename runs as a stored procedure with one input, @xtype set to vIO, and one
            // output, @returnid; both are declared as VarChar of size 30.
            MySqlCommand _cmd = new MySqlCommand(procedurename, tcon);
            _cmd.CommandType = CommandType.StoredProcedure;
            MySqlParameter xtype = new MySqlParameter("@xtype", MySqlDbType.VarChar, 30);
            xtype.Value = vIO;
            _cmd.Parameters.Add(xtype);
            MySqlParameter _billno = new MySqlParameter("@returnid", MySqlDbType.VarChar, 30);
            // The output value is read after the command is disposed and the connection closed;
            // the parameter object keeps the value that ExecuteNonQuery set.
            _billno.Direction = ParameterDirection.Output;
            _cmd.Parameters.Add(_billno);
            try
            {
                _cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                this.ShowMsg(ex.ToString());
            }
            finally
            {
                _cmd.Dispose();
                tcon.Close();
            }
            // After an execution error the output value is unset, and "000" is returned.
            if (_billno.Value != null)
            {
                vbillno = _billno.Value.ToString();
            }
            return vbillno;
        }



        /// <summary>  执行MYSQL存储过程
        /// 
        /// </summary>
        /// <param name="p_name">存储过程名</param>
        /// <param name="prams">存储过程参数</param>
        /// <param name="tcon">连接</param>
        /// <returns></returns>
        public int ExeProByMySQL(string p_name, MySqlParameter[] prams, MySqlConnection tcon)
        {
            // Returns what ExecuteNonQuery reports for the procedure, or -99 when building or
            // running the command throws; the timeout is removed as in the transaction methods.
            int iRow = -1;
            OpenMysqlCn(tcon);
            MySqlCommand cmd = null;
            try
            {
                cmd = new MySqlCommand(p_name, tcon);
            }
            catch (Exception)
            {
                return -99;
            }
            cmd.CommandTimeout = 0;
            cmd.CommandType = CommandType.StoredProcedure;
            if (prams != null)
            {
                foreach (MySqlParameter parameter in prams)
                {
                    // Null entries are ignored, and only the first parameter with a given name is
                    // added, so an array with two "@id" entries passes the first one.
                    if ((parameter != null) && !cmd.Parameters.Contains(parameter.ParameterName))
                    {
                        cmd.Parameters.Add(parameter);
                    }
                }
            }
            try
            {
                iRow = cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // The finally block still disposes the command and closes the connection after
                // this return.
                return -99;
            }
            finally
            {
                cmd.Dispose();
                tcon.Close();
            }
            return iRow;
        }

        /// <summary>
        /// 执行sqlserver存储过程
        /// </summary>
        /// <param name="p_name"></param>
        /// <param name="prams"></param>
        /// <param name="tcon"></param>
        /// <returns></returns>
        public int ExeProByMsSql(string p_name, SqlParameter[] prams, SqlConnection tcon)
        {
            // SQL Server version of ExeProByMySQL, with the same -99 result and the same filtering
            // of null and duplicate-name parameters; its error paths close the connection in
            // addition to the finally block.
            int iRow = -1;
            OpenSqlCn(tcon);
            SqlCommand cmd = null;
            try
            {
                cmd = new SqlCommand(p_name, tcon);
            }
            catch (Exception)
            {
                tcon.Close();
                return -99;
            }
            cmd.CommandTimeout = 0;
            cmd.CommandType = CommandType.StoredProcedure;
            if (prams != null)
            {
                foreach (SqlParameter parameter in prams)
                {
                    if ((parameter != null) && !cmd.Parameters.Contains(parameter.ParameterName))
                    {
                        cmd.Parameters.Add(parameter);
                    }
                }
            }
            try
            {
                iRow = cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                cmd.Dispose();
                tcon.Close();
                return -99;
            }
            finally
            {
                cmd.Dispose();
                tcon.Close();
            }
            return iRow;
        }

        /// <summary>  MYSQL判断是否存在
        /// 
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="tcon"></param>
        /// <returns></returns>
        public bool CkeckRdByMySql(string _sql, MySqlConnection tcon)
        {
            // True when the query yields at least one row; the row's content is never read, so a
            // query like SELECT 1 FROM t WHERE id=5 works as an existence test. Errors also give
            // false.
            MySqlCommand _cmd;
            MySqlDataReader rd = null;
            bool isTheRd = false;
            OpenMysqlCn(tcon);
            _cmd = new MySqlCommand(_sql, tcon);
            try
            {
                rd = _cmd.ExecuteReader();
                if (rd.Read())
                {
                    isTheRd = true;
                }
                else
                {
                    isTheRd = false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (rd != null)
                {
                    rd.Close();
                }
                _cmd.Dispose();
                tcon.Close();
            }
            return isTheRd;
        }


        /// <summary>
        /// sqlserver判断是否存在
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="tcon"></param>
        /// <returns></returns>
        public bool CkeckRdByMsSql(string _sql, SqlConnection tcon)
        {
            // Same row-existence test for SQL Server; false covers both an empty result and any
            // error.
            SqlCommand _cmd;
            SqlDataReader rd = null;
            bool isTheRd = false;
            OpenSqlCn(tcon);
            _cmd = new SqlCommand(_sql, tcon);
            try
            {
                rd = _cmd.ExecuteReader();
                if (rd.Read())
                {
                    isTheRd = true;
                }
                else
                {
                    isTheRd = false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (rd != null)
                {
                    rd.Close();
                }
                _cmd.Dispose();
                tcon.Close();
            }
            return isTheRd;
        }


        /// <summary>
        /// 判断是否数字
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool IsNumeric(string str)
        {
            // An optional leading minus, one or more digits, then an optional dot and more digits:
            // "-12.5", "7" and "12." match, while ".5", "+3", "1e5" and "1,000" do not. A null
            // argument makes IsMatch throw.
            Regex _reg = new Regex(@"^[-]?\d+[.]?\d*$");
            return _reg.IsMatch(str);
        }
        private bool IsInt(string str)
        {
            // Accepts only a non-empty string whose every char is numeric, so a sign or a decimal
            // point gives false ("-5" and "1.0" both fail); Char.IsNumber also accepts numeric
            // characters other than 0-9.
            if (string.IsNullOrEmpty(str) || str.Length == 0)
                return false;
            else
            {
                for (int i = 0; i < str.Length; i++)
                {
                    char ch = str[i];
                    if (!Char.IsNumber(ch))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// 显示数据集----mysql
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="dv"></param>
        /// <param name="tcon"></param>
        public void DisPlayRd(string _sql, DataGridView dv, MySqlConnection tcon)
        {
            // Binds the first table of the query result to the grid; when ReturnDS gives null, the
            // grid keeps whatever it showed before.
            DataSet _ds = this.ReturnDS(_sql, tcon);
            if (_ds != null)
            {
                dv.DataSource = _ds.Tables[0];
            }
        }
        /// <summary>
        /// 显示数据集----mssql server
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="dv"></param>
        /// <param name="tcon"></param>
        public void DisPlayRdSql(string _sql, DataGridView dv, SqlConnection tcon)
        {
            // SQL Server counterpart; on an error ReturnSqlDS has already shown the message, and
            // the grid is left unchanged.
            DataSet _ds = this.ReturnSqlDS(_sql, tcon);
            if (_ds != null)
            {
                dv.DataSource = _ds.Tables[0];
            }
        }
        /// <summary>  
        /// 装载控件  --mysql
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="vValue"></param>
        /// <param name="vTxt"></param>
        /// <param name="CBox"></param>
        /// <param name="tcon"></param>
        public void AddComBox(string _sql, string vValue, string vTxt, ComboBox CBox, MySqlConnection tcon)
        {
            // The display and value members are set before the data source, and both names must be
            // columns of the query result, or the row assignments below throw.
            CBox.DisplayMember = vTxt;
            CBox.ValueMember = vValue;
            DataSet _ds = ReturnDS(_sql, tcon);
            // The combo box is left unchanged when the query returns no tables or fails.
            if (_ds == null)
            {
                return;
            }
            // A placeholder row with fixed prompt text and value "0" is inserted at index 0, so
            // the box starts on it and a SelectedValue of "0" means no real item is chosen.
            DataRow dr = _ds.Tables[0].NewRow();
            dr[vTxt] = "请选择";
            dr[vValue] = "0";
            _ds.Tables[0].Rows.InsertAt(dr, 0);
            CBox.DataSource = _ds.Tables[0];
        }
        /// <summary>
        /// 装载控件---mssql server
        /// </summary>
        /// <param name="_sql"></param>
        /// <param name="vValue"></param>
        /// <param name="vTxt"></param>
        /// <param name="CBox"></param>
        /// <param name="tcon"></param>
        public void AddComBoxSql(string _sql, string vValue, string vTxt, ComboBox CBox, SqlConnection tcon)
        {
            // SQL Server counterpart with the same placeholder row; a failed query here also shows
            // a message, raised inside ReturnSqlDS.
            CBox.DisplayMember = vTxt;
            CBox.ValueMember = vValue;
            DataSet _ds = ReturnSqlDS(_sql, tcon);
            if (_ds == null)
            {
                return;
            }
            DataRow dr = _ds.Tables[0].NewRow();
            dr[vTxt] = "请选择";
            dr[vValue] = "0";
            _ds.Tables[0].Rows.InsertAt(dr, 0);
            CBox.DataSource = _ds.Tables[0];
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="p_name"></param>
        /// <param name="prams"></param>
        /// <returns></returns>
        public DataTable ProcForDt(string p_name, MySqlParameter[] prams, MySqlConnection tcon)
        {
            // Runs a stored procedure and returns its first result set as a DataTable, or null on
            // error; the connection is not opened here, because the adapter's Fill opens a closed
            // connection itself for the length of the fill.
            DataTable dt = null;
            MySqlCommand cmd = null;
            try
            {
                cmd = new MySqlCommand(p_name, tcon);
            }
            catch (Exception)
            {
                cmd.Dispose();
                tcon.Close();
                return null;
            }
            cmd.CommandTimeout = 0;
            cmd.CommandType = CommandType.StoredProcedure;
            if (prams != null)
            {
                foreach (MySqlParameter parameter in prams)
                {
                    if ((parameter != null) && !cmd.Parameters.Contains(parameter.ParameterName))
                    {
                        cmd.Parameters.Add(parameter);
                    }
                }
            }
            try
            {
                MySqlDataAdapter sda = new MySqlDataAdapter(cmd);
                dt = new DataTable();
                // Fill loads only the first result set into this single table.
                sda.Fill(dt);
            }
            catch (Exception)
            {
                cmd.Dispose();
                tcon.Close();
                return null;
            }
            finally
            {
                cmd.Dispose();
                tcon.Close();
            }
            return dt;
        }

        /// <summary>
        /// 执行sqlserver存储过程
        /// </summary>
        /// <param name="p_name"></param>
        /// <param name="prams"></param>
        /// <param name="tcon"></param>
        /// <returns></returns>
        public DataTable ProcForDtSql(string p_name, SqlParameter[] prams, SqlConnection tcon)
        {
            DataTable dt = null;
            // Unlike ProcForDt, the command is built outside any try and the connection is not
            // closed here; Fill opens a closed connection and closes it again on its own.
            SqlCommand cmd = new SqlCommand(p_name, tcon);
            cmd.CommandTimeout = 0;
            cmd.CommandType = CommandType.StoredProcedure;
            if (prams != null)
            {
                foreach (SqlParameter parameter in prams)
                {
                    if ((parameter != null) && !cmd.Parameters.Contains(parameter.ParameterName))
                    {
                        cmd.Parameters.Add(parameter);
                    }
                }
            }
            try
            {
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                dt = new DataTable();
                sda.Fill(dt);
            }
            catch (Exception ex)
            {
                // After a Fill error, the table created above is still returned, empty or partly
                // filled, instead of null, so callers cannot use null to detect failure here.
                this.ShowMsg("执行存储过程失败,错误信息:" + ex.ToString());
            }
            return dt;
        }

        /// <summary>
        /// 审核标记
        /// </summary>
        /// <param name="sField"></param>
        /// <param name="dgv"></param>
        public void Chsmk(string sField, DataGridView dgv)
        {
            // Rewrites the named column in place for display: a cell holding "0" or "1" gets one
            // of two fixed labels, other values are left as they are, and null cells are skipped;
            // sField must be a column of the grid.
            foreach (DataGridViewRow dvr in dgv.Rows)
            {
                if (dvr.Cells[sField].Value != null)
                {
                    if (dvr.Cells[sField].Value.ToString() == "0") dvr.Cells[sField].Value = "未";
                    // This second test reads the value just written, so a cell already changed
                    // from "0" is not matched again.
                    if (dvr.Cells[sField].Value.ToString() == "1") dvr.Cells[sField].Value = "审";
                }
            }
        }

        /// <summary>
        /// 装载存储过程
        /// </summary>
        /// <param name="vsty"></param>
        /// <param name="CBox"></param>
        /// <param name="tcon"></param>
        public void LoadProc(string vsty, ComboBox CBox, MySqlConnection tcon)
        {
            // Lists the ayreport rows with sck '1' and the given sty, and converts the hex-stored
            // ayproc column back to text with unhex; vsty is escaped, and null becomes an empty
            // string, before it goes into the quoted literal.
            String sql = "select cast(unhex(ayproc) as char) as ayproc,smen from ayreport where sck='1' and sty='" + MySqlHelper.EscapeString(vsty ?? "") + "'";
            // ayproc becomes the value and smen the displayed text of each combo item, below the
            // placeholder row that AddComBox adds.
            AddComBox(sql, "ayproc", "smen", CBox, tcon);
        }

        public void LoadProcSql(string vsty, ComboBox CBox, SqlConnection tcon)
        {
            // Same query text on the SQL Server path; single quotes in vsty are doubled so the
            // value stays inside its quoted literal.
            String sql = "select cast(unhex(ayproc) as char) as ayproc,smen from ayreport where sck='1' and sty='" + (vsty ?? "").Replace("'", "''") + "'";
            AddComBoxSql(sql, "ayproc", "smen", CBox, tcon);
        }
    }
}
