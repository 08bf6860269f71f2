using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Bramelia.Utils;
using Xunit;

namespace Bramelia.Tests
{
    public class MsSqlTests
    {
        // test.sh starts the SQL Server stand-in (stubs/) on this port, serving database bramelia_test.
        private const string CnStr = "Data Source=127.0.0.1,14330;Initial Catalog=bramelia_test;User ID=sa;Password=standin";

        private readonly DbUtils db = new DbUtils();

        public MsSqlTests()
        {
            foreach (string sql in MySqlTests.Setup)
            {
                Assert.NotEqual(-99, db.ExeMsSql(sql, Cn()));
            }
        }

        private SqlConnection Cn()
        {
            return db.SqlCon(CnStr);
        }

        [Fact]
        public void ReturnSqlDSGivesTheRows()
        {
            DataTable t = db.ReturnSqlDS("select id, name from t_item order by id", Cn()).Tables[0];
            Assert.Equal(2, t.Rows.Count);
            Assert.Equal(2, t.Rows[1]["id"]);
            Assert.Equal("two", t.Rows[1]["name"]);
            Assert.True(db.OpenSqlCn(Cn()));
        }

        [Fact]
        public void ExeMsSqlGivesTheRowCountOrMinus99()
        {
            Assert.Equal(2, db.ExeMsSql("update t_item set sck='1'", Cn()));
            Assert.Equal(-99, db.ExeMsSql("update no_such_table set x=1", Cn()));
        }

        [Fact]
        public void TransactionCommitsOrRollsBack()
        {
            Assert.True(db.ExeTranByMsSql(new ArrayList { "insert into t_item values (3,'three','0')", "update t_item set name='3' where id=3" }, Cn()));
            Assert.False(db.ExeTranByMsSql(new ArrayList { "insert into t_item values (4,'four','0')", "insert into t_item values (1,'dup','0')" }, Cn()));
            Assert.Equal("3", db.ReturnFieldByMsSql("select name from t_item where id=3", "name", Cn()));
            Assert.False(db.CkeckRdByMsSql("select id from t_item where id=4", Cn()));
        }

        [Fact]
        public void FieldAndCheckGiveTheValueOr0()
        {
            Assert.Equal("one", db.ReturnFieldByMsSql("select name from t_item where id=1", "name", Cn()));
            Assert.Equal("0", db.ReturnFieldByMsSql("select name from t_item where id=9", "name", Cn()));
            SqlConnection cn = Cn();
            Assert.True(db.CkeckRdByMsSql("select id from t_item where id=2", cn));
            Assert.Equal(ConnectionState.Closed, cn.State);
            Assert.False(db.CkeckRdByMsSql("select id from t_item where id=9", Cn()));
        }

        [Fact]
        public void ProceduresGiveRowsAndOutputs()
        {
            SqlParameter billno = new SqlParameter("@returnid", SqlDbType.VarChar, 30);
            billno.Direction = ParameterDirection.Output;
            db.ExeProByMsSql("p_billno", new[] { new SqlParameter("@xtype", "IN"), billno }, Cn());
            Assert.Equal("IN-2", billno.Value);

            SqlParameter total = new SqlParameter("@total", SqlDbType.Int);
            total.Direction = ParameterDirection.Output;
            DataTable t = db.ProcForDtSql("p_items", new[] { new SqlParameter("@minid", 2), total }, Cn());
            Assert.Equal(1, t.Rows.Count);
            Assert.Equal("two", t.Rows[0]["name"]);
            Assert.Equal(2, total.Value);
            Assert.Equal(-99, db.ExeProByMsSql("p_none", null, Cn()));
        }

        [Fact]
        public void GridComboAndLoadProcAreFilled()
        {
            Form form = new Form();
            DataGridView dgv = new DataGridView();
            ComboBox box = new ComboBox();
            form.Controls.Add(dgv);
            form.Controls.Add(box);
            db.DisPlayRdSql("select id, name from t_item order by id", dgv, Cn());
            // A statement with no result set leaves the grid and the combo box as they were.
            db.DisPlayRdSql("update t_item set sck=sck", dgv, Cn());
            Assert.Equal("two", dgv.Rows[1].Cells["name"].Value);

            db.AddComBoxSql("select id, name from t_item order by id", "id", "name", box, Cn());
            db.AddComBoxSql("update t_item set sck=sck", "id", "name", box, Cn());
            Assert.Equal(3, box.Items.Count);
            Assert.Equal("请选择", box.GetItemText(box.Items[0]));

            db.LoadProcSql("A", box, Cn());
            Assert.Equal(2, box.Items.Count);
            Assert.Equal("p_items", ((DataRowView)box.Items[1])["ayproc"]);
        }
    }
}
