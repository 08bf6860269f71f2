using System.Windows.Forms;
using Bramelia.Utils;
using Xunit;

namespace Bramelia.Tests
{
    public class HelperTests
    {
        private readonly DbUtils db = new DbUtils();

        [Fact]
        public void Smd5GivesTheSixteenHashBytesAsAsciiText()
        {
            // MD5("abc") = 90 01 50 98 3c d2 4f b0 d6 96 3f 7d 28 e1 7f 72; bytes past 0x7F become '?'.
            Assert.Equal("?\u0001P?<?O????}(?\u007Fr", db.Smd5("abc"));
        }

        [Fact]
        public void IsNumericFollowsItsRule()
        {
            foreach (string s in new[] { "42", "-3.14", "5.", "0" })
            {
                Assert.True(db.IsNumeric(s), s);
            }
            foreach (string s in new[] { ".5", "+1", "1.2.3", "", "-", "1e5", "12a" })
            {
                Assert.False(db.IsNumeric(s), s);
            }
        }

        [Fact]
        public void ChsmkMarksStatusColumn()
        {
            DataGridView dgv = new DataGridView();
            dgv.Columns.Add("sck", "sck");
            dgv.AllowUserToAddRows = false;
            dgv.Rows.Add("0");
            dgv.Rows.Add("1");
            dgv.Rows.Add("2");
            db.Chsmk("sck", dgv);
            Assert.Equal("未", dgv.Rows[0].Cells["sck"].Value);
            Assert.Equal("审", dgv.Rows[1].Cells["sck"].Value);
            Assert.Equal("2", dgv.Rows[2].Cells["sck"].Value);
        }
    }
}
