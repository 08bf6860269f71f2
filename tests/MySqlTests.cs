using System.Collections;
using System.Data;
using System.Windows.Forms;
using Bramelia.Utils;
using MySql.Data.MySqlClient;
using Xunit;

namespace Bramelia.Tests
{
    public class MySqlTests
    {
        // test.sh creates this database and user, and table ayreport from src/ayreport.sql.
        private const string CnStr = "Server=127.0.0.1;Database=bramelia_test;Uid=bramelia;Pwd=bramelia;SslMode=Disabled";

        // Run through ExeMySql here, and through ExeMsSql by the SQL Server tests.
        public static readonly string[] Setup = {
            "drop table if exists t_item",
            "create table t_item (id int primary key, name varchar(20), sck char(1))",
            "insert into t_item values (1,'one','0'),(2,'two','1')",
            "delete from ayreport",
            "insert into ayreport values (hex('p_items'),'Items','1','A'),(hex('p_old'),'Old','0','A'),(hex('p_billno'),'Bills','1','B')",
            "drop procedure if exists p_billno",
            "create procedure p_billno(in xtype varchar(30), out returnid varchar(30)) select concat(xtype, '-', count(*)) into returnid from t_item",
            "drop procedure if exists p_items",
            "create procedure p_items(in minid int, out total int) begin select id, name from t_item where id >= minid order by id; select count(*) into total from t_item; end"
        };

        private readonly DbUtils db = new DbUtils();

        public MySqlTests()
        {
            foreach (string sql in Setup)
            {
                Assert.NotEqual(-99, db.ExeMySql(sql, Cn()));
            }
        }

        private MySqlConnection Cn()
        {
            return db.Con(CnStr);
        }

        [Fact]
        public void ReturnDSGivesTheRows()
        {
            DataTable t = db.ReturnDS("select id, name from t_item order by id", Cn()).Tables[0];
            Assert.Equal(2, t.Rows.Count);
            Assert.Equal("two", t.Rows[1]["name"]);
            Assert.True(db.OpenMysqlCn(Cn()));
            Assert.False(db.OpenMysqlCn(db.Con(CnStr.Replace("Pwd=bramelia", "Pwd=wrong"))));
        }

        [Fact]
        public void ExeMySqlGivesTheRowCountOrMinus99()
        {
            Assert.Equal(2, db.ExeMySql("update t_item set sck='1'", Cn()));
            Assert.Equal(-99, db.ExeMySql("update no_such_table set x=1", Cn()));
        }

        [Fact]
        public void TransactionCommitsOrRollsBack()
        {
            Assert.True(db.ExeTranByMysql(new ArrayList { "insert into t_item values (3,'three','0')", "", "update t_item set name='3' where id=3" }, Cn()));
            Assert.False(db.ExeTranByMysql(new ArrayList { "insert into t_item values (4,'four','0')", "insert into t_item values (1,'dup','0')" }, Cn()));
            Assert.Equal("3", db.ReturnFieldByMySql("select name from t_item where id=3", "name", Cn()));
            Assert.False(db.CkeckRdByMySql("select id from t_item where id=4", Cn()));
        }

        [Fact]
        public void FieldAndCheckGiveTheValueOr0()
        {
            Assert.Equal("one", db.ReturnFieldByMySql("select name from t_item where id=1", "name", Cn()));
            Assert.Equal("0", db.ReturnFieldByMySql("select name from t_item where id=9", "name", Cn()));
            MySqlConnection cn = Cn();
            Assert.True(db.CkeckRdByMySql("select id from t_item where id=2", cn));
            Assert.Equal(ConnectionState.Closed, cn.State);
            Assert.False(db.CkeckRdByMySql("select id from t_item where id=9", Cn()));
        }

        [Fact]
        public void ProceduresGiveRowsAndOutputs()
        {
            MySqlConnection cn = Cn();
            Assert.Equal("IN-2", db.ReturnBillNoByMySql("p_billno", "IN", cn));
            Assert.Equal(ConnectionState.Closed, cn.State);

            MySqlParameter total = new MySqlParameter("@total", MySqlDbType.Int32);
            total.Direction = ParameterDirection.Output;
            db.ExeProByMySQL("p_items", new[] { new MySqlParameter("@minid", 1), total }, Cn());
            Assert.Equal(2, total.Value);

            DataTable t = db.ProcForDt("p_items", new[] { new MySqlParameter("@minid", 2), new MySqlParameter("@total", MySqlDbType.Int32) { Direction = ParameterDirection.Output } }, Cn());
            Assert.Equal(1, t.Rows.Count);
            Assert.Equal("two", t.Rows[0]["name"]);
            Assert.Equal(-99, db.ExeProByMySQL("p_none", null, Cn()));
        }

        [Fact]
        public void GridComboAndLoadProcAreFilled()
        {
            Form form = new Form();
            DataGridView dgv = new DataGridView();
            ComboBox box = new ComboBox();
            form.Controls.Add(dgv);
            form.Controls.Add(box);
            db.DisPlayRd("select id, name from t_item order by id", dgv, Cn());
            Assert.Equal("two", dgv.Rows[1].Cells["name"].Value);

            // A failing query, or one with no result set, leaves the grid and the combo box as they were.
            db.DisPlayRd("select id from no_such_table", dgv, Cn());
            Assert.Equal("two", dgv.Rows[1].Cells["name"].Value);
            db.AddComBox("select id, name from t_item order by id", "id", "name", box, Cn());
            db.AddComBox("select id from no_such_table", "id", "name", box, Cn());
            db.AddComBox("update t_item set sck=sck", "id", "name", box, Cn());
            Assert.Equal(3, box.Items.Count);
            Assert.Equal("请选择", box.GetItemText(box.Items[0]));
            Assert.Equal("0", ((DataRowView)box.Items[0])["id"].ToString());

            db.LoadProc("A", box, Cn());
            Assert.Equal(2, box.Items.Count);
            Assert.Equal("p_items", ((DataRowView)box.Items[1])["ayproc"]);
            Assert.Equal("Items", box.GetItemText(box.Items[1]));
        }
    }
}
